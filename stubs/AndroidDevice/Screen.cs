// Stand-in for the Xamarin.Forms Android renderers' duties: platform-enabled elements, Appearing/Disappearing and layout of the shown pages, WebView renderers, ListView rows (ListRows).
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace AndroidDevice
{
    /// <summary>
    /// Shows one Application at a time. Every element in it is platform-enabled (pages queue
    /// their alerts until then), each WebView gets a browser, and when the pages shown change
    /// (MainPage, a NavigationPage or TabbedPage's CurrentPage, a FlyoutPage's Detail, a modal
    /// push or pop) those that went get SendDisappearing and those that came SendAppearing,
    /// once per change, on the main thread; then the pages shown are laid out at the screen's size.
    /// </summary>
    internal static class Screen
    {
        private static Application s_app;
        private static List<Page> s_shown = new List<Page>();
        private static bool s_updatePosted;

        public static Application Shown => s_app;

        public static void Show(Application app)
        {
            if (s_app == app)
            {
                return;
            }
            if (s_app != null)
            {
                s_app.DescendantAdded -= OnDescendantAdded;
                s_app.PropertyChanged -= OnPropertyChanged;
                s_app.ModalPushing -= OnModalPushing;
                s_app.ModalPushed -= OnModalChanged;
                s_app.ModalPopped -= OnModalChanged;
            }
            s_app = app;
            foreach (var page in Enumerable.Reverse(s_shown))
            {
                page.SendDisappearing();
            }
            s_shown = new List<Page>();
            if (app == null)
            {
                return;
            }
            app.DescendantAdded += OnDescendantAdded;
            app.PropertyChanged += OnPropertyChanged;
            app.ModalPushing += OnModalPushing;
            app.ModalPushed += OnModalChanged;
            app.ModalPopped += OnModalChanged;
            foreach (var element in app.Descendants())
            {
                Enable(element);
            }
            foreach (var modal in app.NavigationProxy.ModalStack)
            {
                EnableTree(modal);
            }
            PostUpdate();
        }

        /// <summary>
        /// The process ended: nothing is shown, and no page hears of it.
        /// </summary>
        public static void Clear()
        {
            s_shown = new List<Page>();
            s_updatePosted = false;
            Show(null);
        }

        /// <summary>
        /// The page on top of the modal stack, else the MainPage, followed into its containers.
        /// </summary>
        public static List<Page> ShownPages(Application app)
        {
            var pages = new List<Page>();
            var page = app == null ? null : app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;
            while (page != null)
            {
                pages.Add(page);
                switch (page)
                {
                    case NavigationPage navigationPage:
                        page = navigationPage.CurrentPage;
                        break;
                    case TabbedPage tabbedPage:
                        page = tabbedPage.CurrentPage;
                        break;
                    case FlyoutPage flyoutPage:
                        page = flyoutPage.Detail;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
            return pages;
        }

        private static void Update()
        {
            s_updatePosted = false;
            var pages = ShownPages(s_app);
            var gone = s_shown.Where(p => !pages.Contains(p)).Reverse().ToList();
            var come = pages.Where(p => !s_shown.Contains(p)).ToList();
            s_shown = pages;
            foreach (var page in gone)
            {
                page.SendDisappearing();
            }
            foreach (var page in come)
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
            // The pages shown fill the screen; Xamarin.Forms lays out what is inside them.
            foreach (var page in pages)
            {
                page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            }
            foreach (var list in gone.Concat(come).SelectMany(p => p.Descendants()).OfType<ListView>())
            {
                ListRows.Update(list);
            }
        }

        private static void PostUpdate()
        {
            if (s_updatePosted)
            {
                return;
            }
            s_updatePosted = true;
            Activities.Post(Update);
        }

        private static void Enable(Element element)
        {
            if (element is VisualElement visualElement)
            {
                visualElement.IsPlatformEnabled = true;
            }
            if (element is Page page)
            {
                page.PropertyChanged -= OnPropertyChanged;
                page.PropertyChanged += OnPropertyChanged;
            }
            if (element is WebView webView)
            {
                Browser.For(webView);
            }
            if (element is ListView listView)
            {
                ListRows.Watch(listView);
            }
        }

        private static void EnableTree(Element element)
        {
            Enable(element);
            foreach (var descendant in element.Descendants())
            {
                Enable(descendant);
            }
        }

        private static void OnDescendantAdded(object sender, ElementEventArgs e) => Enable(e.Element);

        private static void OnModalPushing(object sender, ModalPushingEventArgs e) => EnableTree(e.Modal);

        private static void OnModalChanged(object sender, ModalEventArgs e) => PostUpdate();

        private static void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new MainPage is not announced as a descendant: its tree is enabled here.
            if (e.PropertyName == "MainPage" && ((Application)sender).MainPage != null)
            {
                EnableTree(((Application)sender).MainPage);
            }
            if (e.PropertyName == "MainPage" || e.PropertyName == "CurrentPage" || e.PropertyName == "Detail")
            {
                PostUpdate();
            }
        }
    }
}
