// Stand-in for the Xamarin.Forms Android ListView renderer's row duty: ItemAppearing when a row's view is shown, ItemDisappearing when it goes.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace AndroidDevice
{
    /// <summary>
    /// Nothing is laid out here, so every row of a ListView on a page shown is on screen: a row
    /// appears when its page is shown or when it is added there, and disappears when it is
    /// removed or its page goes. Each change is raised once, on the main thread.
    /// </summary>
    internal static class ListRows
    {
        private static readonly ConditionalWeakTable<ListView, List<Cell>> s_onScreen = new ConditionalWeakTable<ListView, List<Cell>>();
        private static readonly ConditionalWeakTable<Cell, object> s_shownItem = new ConditionalWeakTable<Cell, object>();

        public static void Watch(ListView list)
        {
            if (s_onScreen.TryGetValue(list, out _))
            {
                return;
            }
            s_onScreen.Add(list, new List<Cell>());
            ((INotifyCollectionChanged)((ITemplatedItemsView<Cell>)list).TemplatedItems).CollectionChanged += (s, e) => Activities.Post(() => Update(list));
            Activities.Post(() => Update(list));
        }

        public static void Update(ListView list)
        {
            if (!s_onScreen.TryGetValue(list, out var onScreen))
            {
                return;
            }
            Element page = list.Parent;
            while (page != null && !(page is Page))
            {
                page = page.Parent;
            }
            var shown = page != null && Screen.ShownPages(Screen.Shown).Contains(page);
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var now = shown ? Enumerable.Range(0, cells.Count).Select(i => cells[i]).ToList() : new List<Cell>();
            var gone = onScreen.Where(c => !now.Contains(c)).ToList();
            var come = now.Where(c => !onScreen.Contains(c)).ToList();
            onScreen.Clear();
            onScreen.AddRange(now);
            IListViewController controller = list;
            foreach (var cell in gone)
            {
                // A row removed from the list has lost its item; its view still shows it as it goes.
                if (cell.BindingContext == null && s_shownItem.TryGetValue(cell, out var item))
                {
                    cell.BindingContext = item;
                }
                controller.SendCellDisappearing(cell);
            }
            foreach (var cell in come)
            {
                s_shownItem.AddOrUpdate(cell, cell.BindingContext);
                controller.SendCellAppearing(cell);
            }
        }
    }
}
