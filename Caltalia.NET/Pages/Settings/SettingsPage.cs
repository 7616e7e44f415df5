/*
 * Shows the settings menu as a list of labelled rows, each holding a factory that resolves its
 * page from the container only when the row is selected. Selecting a row builds that page, clears
 * the selection and pushes the page. Below the list sits a toolbar holder that is filled
 * asynchronously from the toolbar manager the first time the page gains a parent.
 */
using System;
using System.Linq;

using Caltalia.Core.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.Pages.Settings.ItemPages;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels.Settings;
using Caltalia.XF.Cells;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Caltalia.XF.Views;

using Xamarin.Forms;
using Autofac;

namespace Caltalia.NET.Pages.Settings
{
    public class SettingsPage : CaltaliaPage, ISettingsPage
    {
        private IToolbarManager _toolbarManager;
        /// <summary>
        /// Fixed at construction; array order is the on-screen row order.
        /// </summary>
        private SettingsItem[] Items { get; }

        /// <summary>
        /// EndAndExpand keeps the toolbar holder at the bottom of the page below the list; it
        /// starts empty and OnParentSet fills it.
        /// </summary>
        private StackLayout _toolbar = new StackLayout().VerticalOptions(LayoutOptions.EndAndExpand);

        internal class SettingsItem
        {
            public string     Label   { get; set; }
            /// <summary>
            /// Called only on selection, so no settings page is resolved until its row is tapped;
            /// the "as Page" cast gives null if the resolved object is not a Page.
            /// </summary>
            public Func<Page> GetPage { get; set; }
        }
            
        public SettingsPage (IContainerHelper containerHelper, IMessagingHelper messagingHelper, IToolbarManager toolbarManager) : base(messagingHelper)
        {
            _toolbarManager = toolbarManager; 

            NavigationPage .SetHasNavigationBar (this, true);
            // The menu is shown without a back button.
            NavigationPage.SetHasBackButton(this, false);
            Title = "Settings".T();

            // Each lambda captures containerHelper and resolves its page by interface type when
            // called, so the container's registrations decide which object each row opens.
            Items = new[] {
                new SettingsItem { Label = "Help"          .T(), GetPage = () => containerHelper.Resolve<IHelpPage>         () as Page },
                new SettingsItem { Label = "Send Feedback" .T(), GetPage = () => containerHelper.Resolve<IFeedbackPage>     () as Page },
                new SettingsItem { Label = "Legal and Privacy".T(), GetPage = () => containerHelper.Resolve<ILegalPage>        () as Page },
                new SettingsItem { Label = "App Version"   .T(), GetPage = () => containerHelper.Resolve<IVersionPage>      () as Page },
                new SettingsItem { Label = "Language"      .T(), GetPage = () => containerHelper.Resolve<ILanguagePage>      () as Page },
                new SettingsItem { Label = "Log Out"       .T(), GetPage = () => containerHelper.Resolve<ILogoutPage>       () as Page },
            };

            Build();
        }

        /// <summary>
        /// Async void override, so the toolbar is added after the method has already returned to
        /// the framework.
        /// </summary>
        protected override async void OnParentSet()
        {
            base.OnParentSet();

            // Runs on every attach, and the toolbar is built only on the first one. It is checked
            // again after the await, as another attach may have added one meanwhile.
            if (Parent != null && !_toolbar.Children.Any())
            {
                var toolbar = await _toolbarManager.GetToolbar("Settings".T());
                if (!_toolbar.Children.Any())
                    _toolbar.AddChild(toolbar);
            }
        }

        private void Build()
        {
            Content =
                new StackLayout()
                {
                    Children =
                    {
                        new ListView()
                        {
                            SeparatorVisibility = SeparatorVisibility.None,
                            Footer              = new StackLayout(),

                            ItemsSource  = Items
                        }
                        .ItemTemplate(() => new CaltaliaViewCell()
                        {
                            View = new StackLayout()
                            {
                                Spacing = 0,
                                Children =
                                {
                                    new StackLayout()
                                    {
                                        // Per-row padding around the label; the BoxView below
                                        // draws a 0.5-unit divider under each row.
                                        Spacing = 2,
                                        Margin = new Thickness (20, 10),
                                        Children =
                                        {
                                            new Label() .TextBinding(nameof(SettingsItem.Label))
                                        }
                                    },
                                    new BoxView ()
                                    {
                                        HeightRequest     = 0.5,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        BackgroundColor   = Color.FromHex ("#ccd1da"),
                                        Margin            = new Thickness (8, 0)
                                    }
                                }
                            }
                        })
                        .AddItemSelected (async (sender, args) =>
                        {
                            // Setting SelectedItem to null below raises ItemSelected again with a
                            // null item; this check makes that second call do nothing.
                            if (args.SelectedItem != null)
                            {
                                // The target page is built before the selection is cleared, and
                                // clearing it lets the same row be tapped again after coming back.
                                var page = (args.SelectedItem as SettingsItem).GetPage();
                                (sender as ListView).SelectedItem = null;
                                // Pushes onto this page's own navigation stack, so the settings
                                // page needs a NavigationPage parent for this to work.
                                await Navigation.PushAsync (page);
                            }
                        })
                        .VerticalOptions(LayoutOptions.Fill)
                        .HorizontalOptions(LayoutOptions.Fill),

                        _toolbar
                    }
                };
        }
    }
}
