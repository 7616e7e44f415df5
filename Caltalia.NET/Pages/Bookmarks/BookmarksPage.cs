/*
 * Shows a bookmarks page with two filter tabs, a list bound to the model's Bookmarks and a toolbar
 * strip at the bottom. The constructor binds the model, gives it this page's Navigation and
 * subscribes to its ShowBookmark event, then Build lays out the content. Each time the page gains
 * a parent the model reloads, and the toolbar is fetched the first time only. Tapping a row or
 * calling SelectBookmark hands the choice to the model, and this page pushes the web view only
 * from the ShowBookmark handler.
 */
using Caltalia.Core.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.ViewModels.Bookmarks;
using Caltalia.XF.Cells;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Caltalia.XF.Pages.CaltaliaWebView;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Caltalia.NET.Resx.StringExtensions;

namespace Caltalia.NET.Pages.Bookmarks
{
    public class BookmarksPage : CaltaliaPage, IBookmarksPage
    {
        IContainerHelper _containerHelper;
        /// <summary>
        /// The model is read through BindingContext, so it stays whatever was bound in the
        /// constructor.
        /// </summary>
        IBookmarksPageModel _model => BindingContext as IBookmarksPageModel;
        /// <summary>
        /// Empty placeholder that Build places at the bottom of the layout; it is filled later in
        /// OnParentSet because GetToolbar is asynchronous.
        /// </summary>
        StackLayout _toolbar = new StackLayout();
        IToolbarManager _toolbarManager;

        public BookmarksPage(IBookmarksPageModel model, IContainerHelper containerHelper, IToolbarManager toolbarManager, IMessagingHelper messagingHelper) : base (messagingHelper)
        {
            _containerHelper = containerHelper;
            _toolbarManager = toolbarManager;
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);

            // BindingContext must be set before Build, because Build reads _model for the tab
            // filters and _model reads BindingContext, which would still be null otherwise.
            BindingContext = model;
            model.Navigation = Navigation;
            // The web view is resolved and pushed on the main thread because ShowBookmark may be
            // raised from a background task.
            model.ShowBookmark += () => {
                Device.BeginInvokeOnMainThread(() => {
                    // The resolved page is cast to Page for pushing, so the type registered for
                    // ICaltaliaWebViewPage must derive from Page or the cast throws.
                    var page = _containerHelper.Resolve<ICaltaliaWebViewPage>();
                    page.OpenExternalBrowserOnNavigation = true;
                    ((Page)page).Parent = null;
                    Navigation.PushAsync((Page)page);
                });
            };
            Title = "Bookmarks".T();
            Build();
        }

        /// <summary>
        /// Lets callers pick a bookmark by its guid string instead of by a list row; the model's
        /// string overload does the lookup.
        /// </summary>
        public async Task SelectBookmark(string guid)
        {
            await _model.SelectBookmark(guid);
        }

        /// <summary>
        /// An override of OnParentSet cannot return a Task, so a failure in GetToolbar cannot be
        /// caught by whoever set the parent.
        /// </summary>
        protected override async void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
            {
                // Loading is queued on the main thread so it does not hold up the parent change
                // itself.
                Device.BeginInvokeOnMainThread(async () => { await _model.LoadAsync(); });

                // OnParentSet runs on every re-attach; the toolbar is added only once.
                if (!_toolbar.Children.Any())
                    _toolbar.AddChild(await _toolbarManager.GetToolbar("Bookmarks".T()));
            }
        }

        void Build()
        {
            // Rows in the list show title, breadcrumb and source, and all three labels are bold
            // while the bookmark's Read flag is false.
            Content = new StackLayout()
                .AddChild(GetSegmentedControlBar(new[]
                {
                    GetTab("Recommended".T(), _model.FilterOnRecommended),
                    GetTab("Personal".T(), _model.FilterOnPersonal),
                }))
                .AddChild(new ListView { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Fill, HasUnevenRows = true, Footer = new StackLayout() }.ItemsSourceBinding("Bookmarks")
                    .AddItemSelected(async (sender, args) =>
                    {
                        (sender as ListView).SelectedItem = null;
                        // Selection is cleared first so tapping the same bookmark again still
                        // raises ItemSelected.
                        await _model.SelectBookmark(args.SelectedItem as Bookmark);
                    })
                    .ItemTemplate(() => new CaltaliaViewCell { View = new StackLayout { Spacing = 4, Margin = new Thickness(20, 10) }
                        .AddChild(new Label().LineHeight(1.2f).SetStyle(CaltaliaStyle.PrimaryText, null, new IStyleModifierBinding[] { new StyleModifierBinding<bool>(CaltaliaStyleModifier.Bold, "Read", b => !b) }).TextBinding("Title"))
                        .AddChild(new Label().LineHeight(1.2f).SetStyle(CaltaliaStyle.SecondaryText, null, new IStyleModifierBinding[] { new StyleModifierBinding<bool>(CaltaliaStyleModifier.Bold, "Read", b => !b) }).TextBinding("Breadcrumb"))
                        .AddChild(new Label().LineHeight(1.2f).SetStyle(CaltaliaStyle.SecondaryText, null, new IStyleModifierBinding[] { new StyleModifierBinding<bool>(CaltaliaStyleModifier.Bold, "Read", b => !b) }).TextBinding("FromDescription")) }))
                .AddChild(_toolbar);
            // Runs only after Content has been assigned, so the tab bar already exists when it is
            // called.
            UpdateSelectedFrame();
        }
    }
}
