using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caltalia.Core.Helpers;
using Caltalia.NET.Pages.Settings;
using Caltalia.NET.Pages.Timetable;
using Caltalia.NET.Resx;
using Caltalia.XF.Helpers;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    /// <summary>
    /// The parent app's toolbar: Dashboard, Bookmarks, Messages, Planner and Settings. One set of
    /// items serves every page's toolbar, so the unread counters show on all of them.
    /// </summary>
    public class ParentToolbarModel : IToolbarModel
    {
        private IContainerHelper _containerHelper;
        private INavigationHelper _navigationHelper;
        private IMessagingHelper _messagingHelper;
        private IParentDashboardViewModel _dashboardViewModel;

        private ToolbarItemModel _bookmarks;
        private ToolbarItemModel _messages;
        private List<ToolbarItemModel> _items;

        public ParentToolbarModel(
            IContainerHelper containerHelper,
            INavigationHelper navigationHelper,
            IMessagingHelper messagingHelper,
            IParentDashboardViewModel dashboardViewModel)
        {
            _containerHelper = containerHelper;
            _navigationHelper = navigationHelper;
            _messagingHelper = messagingHelper;
            _dashboardViewModel = dashboardViewModel;

            // Bookmarks and messages open the way the dashboard's own cards do.
            _items = new List<ToolbarItemModel>
            {
                new ToolbarItemModel(async () => await _navigationHelper.CurrentNavigation.PopToRootAsync(false))
                {
                    Title = "Dashboard".T(), Icon = "Dashboard.png"
                },
                (_bookmarks = new ToolbarItemModel(() => _dashboardViewModel.BookmarksTapped())
                {
                    Title = "Bookmarks".T(), Icon = "Bookmarks.png"
                }),
                (_messages = new ToolbarItemModel(() => _dashboardViewModel.MessagesTapped())
                {
                    Title = "Messages".T(), Icon = "Messages.png"
                }),
                new ToolbarItemModel(async () => await OpenAsync<ITimetablePage>(_navigationHelper.CurrentNavigation, _containerHelper))
                {
                    Title = "Planner".T(), Icon = "Planner.png"
                },
                new ToolbarItemModel(async () => await OpenAsync<ISettingsPage>(_navigationHelper.CurrentNavigation, _containerHelper))
                {
                    Title = "Settings".T(), Icon = "Settings.png"
                }
            };
        }

        public Task<List<ToolbarItemModel>> GetToolbarItemModels()
        {
            return Task.FromResult(_items);
        }

        /// <summary>
        /// The dashboard sends its unread counts on every change, often from a pool thread; they
        /// become the badges on the main thread.
        /// </summary>
        public void Subscribe()
        {
            _messagingHelper.Subscribe<int>(this, "UnreadBookmarks", count => Device.BeginInvokeOnMainThread(() => _bookmarks.Counter = count));
            _messagingHelper.Subscribe<int>(this, "UnreadMessages", count => Device.BeginInvokeOnMainThread(() => _messages.Counter = count));
        }

        public void Unsubscribe()
        {
            _messagingHelper.Unsubscribe<int>(this, "UnreadBookmarks");
            _messagingHelper.Unsubscribe<int>(this, "UnreadMessages");
        }

        /// <summary>
        /// Nothing happens if the page is already on top. Otherwise it is pushed and the stack is
        /// trimmed to the root plus the new page, as the dashboard does for its sections.
        /// </summary>
        internal static async Task OpenAsync<T>(INavigation navigation, IContainerHelper containerHelper)
        {
            if (navigation.NavigationStack.Last() is T)
                return;

            var page = containerHelper.Resolve<T>();
            await navigation.PushAsync((Page)(object)page, false);

            while (navigation.NavigationStack.Count > 2)
            {
                navigation.RemovePage(navigation.NavigationStack[1]);
            }
        }
    }
}
