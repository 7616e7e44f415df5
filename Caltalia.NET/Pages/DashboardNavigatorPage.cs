/*
 * Hosts the dashboard page: a two-column grid with a sidebar of dockable cards on the left, the
 * dashboard view on the right and a toolbar row below, with a dimmed sync overlay layered on top.
 * The constructor resolves the dashboard view, builds the layout and then subscribes to style
 * updates. While the page has a parent, sync and toolbar messages stay subscribed; they are
 * dropped when the parent is cleared. OnAppearing starts the dashboard and style loads on
 * background tasks, and every UI change is posted to the main thread. Size changes across a width
 * threshold move the dockable cards between the sidebar and the dashboard's own container.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Caltalia.Core.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.Repositories;
using Caltalia.NET.Resx;
using Caltalia.XF.Builders;
using Caltalia.XF.Cells;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using NodaTime;
using NodaTime.Extensions;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
    public class DashboardNavigatorPage : CaltaliaPage, IDashboardNavigatorPage
    {
        private IContainerHelper _containerHelper;
        private IMessagingHelper _messagingHelper;
        /// <summary>
        /// Its content is replaced by the toolbar manager's view when the page is attached and
        /// again after each sync finishes.
        /// </summary>
        private Frame _toolbar = new Frame { BackgroundColor = Color.Transparent };
        private IAppStylesRepository _appStylesRepository;
        private ITokenRepository _tokenRepository;
        private IDashboardView _dashboardView;
        private IToolbarManager _toolbarManager;
        /// <summary>
        /// Starts true because Build places every dockable view in the sidebar.
        /// </summary>
        private bool _docked = true;
        private int _snapWidth = 680;
        private Grid _grid;
        private StackLayout _dockedViewStack;
        private StackLayout _dockableViewSidebar;
        private View _syncView;
        private Label _syncProgress;

        public DashboardNavigatorPage(IContainerHelper containerHelper, IAppStylesRepository appStylesRepository, 
            ITokenRepository tokenRepository, IMessagingHelper messagingHelper, IToolbarManager toolbarManager) : base(messagingHelper)
        {
            _containerHelper = containerHelper;
            _appStylesRepository = appStylesRepository;
            _tokenRepository = tokenRepository;
            _messagingHelper = messagingHelper;
            // Resolved before Build, which reads its DockableViews and casts it to ContentView, so
            // the resolved type must be a ContentView.
            _dashboardView = _containerHelper.Resolve<IDashboardView>();
            _toolbarManager = toolbarManager;
            Title = "Dashboard".T();
            NavigationPage.SetHasNavigationBar(this, true);
            // Build must run before SetupMessageListeners, because a style update writes to the
            // sidebar that Build creates.
            Build();
            SetupMessageListeners();
        }

        protected override async void OnParentSet()
        {
            base.OnParentSet();

            // A non-null Parent means the page was attached, and a null one means it was removed,
            // so subscriptions follow the page's time in the visual tree.
            if (Parent != null)
            {
                Subscribe();
                _toolbar.Content = await _toolbarManager.GetToolbar("Dashboard".T());

                // The stored token shows the overlay when an initial sync was already running
                // before the SyncStarted subscription existed.
                var token = await _tokenRepository.FetchAsync();

                if (token.InitialSyncRunning)
                {
                    _syncView.IsVisible = true;
                }
            }
            else
            {
                Unsubscribe();
            }
        }

        private void Subscribe()
        {
            // Handlers post their UI changes to the main thread so they work no matter which
            // thread sent the message.
            _messagingHelper.Subscribe(this, "SyncStarted", new Action(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _syncView.IsVisible = true;
                });
            }));
            
            // The async lambda becomes an async void Action, so the messaging helper does not wait
            // for SyncFinished to complete.
            _messagingHelper.Subscribe(this, "SyncFinished", new Action(async () =>
            {
                await SyncFinished();
            }));
            
            _messagingHelper.Subscribe(this, "SyncProgress", new Action<string>(caption =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _syncProgress.Text = caption;
                });
            }));
            
            _toolbarManager.Subscribe();
        }
        
        /// <summary>
        /// Hides the overlay, clears the stored InitialSyncRunning flag so the overlay is not shown
        /// again on the next attach, and then rebuilds the toolbar. The token is saved only when
        /// the flag was set.
        /// </summary>
        private async Task SyncFinished()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _syncView.IsVisible = false;
            });
            
            var token = await _tokenRepository.FetchAsync();
                
            if (token.InitialSyncRunning)
            {
                token.InitialSyncRunning = false;
                await _tokenRepository.SaveAsync(token);
            }
            
            // The toolbar is fetched and assigned inside the main-thread callback because the
            // result goes straight into a view.
            Device.BeginInvokeOnMainThread(async () =>
            {
                _toolbar.Content = await _toolbarManager.GetToolbar("Dashboard".T());
            });
        }

        /// <summary>
        /// Mirrors Subscribe; the AppStylesUpdated subscription from the constructor is left in
        /// place.
        /// </summary>
        private void Unsubscribe()
        {
            _messagingHelper.Unsubscribe(this, "SyncStarted");
            _messagingHelper.Unsubscribe(this, "SyncFinished");
            _messagingHelper.Unsubscribe(this, "SyncProgress");
            _toolbarManager.Unsubscribe();
        }

        void SetupMessageListeners()
        {
            // The payload values are ignored; the whole style record is fetched again.
            _messagingHelper.Subscribe<string[]>(this, "AppStylesUpdated", async values =>
            {
                await LoadAppStyles();
            });
        }

        async Task LoadAppStyles()
        {
            var appStyles = await _appStylesRepository.FetchAsync();
            // Brand colour applies only when styles exist, branding is enabled and a secondary
            // colour is set; otherwise the fixed grey is used.
            var useBrandColor = appStyles != null && appStyles.BrandingEnabled && appStyles.SecondaryColor != null;
            
            // The colour choice is made before posting, so the main thread only assigns it.
            Device.BeginInvokeOnMainThread(() =>
            {
                _dockableViewSidebar.BackgroundColor = useBrandColor 
                    ? Color.FromHex(appStyles.SecondaryColor) 
                    : Color.FromHex("ccd1da");
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Both loads start in parallel off the UI thread and neither is awaited, so
            // OnAppearing returns at once.
            Task.Run(async () => await _dashboardView.LoadAsync());
            Task.Run(async () => await LoadAppStyles());
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            
            // Below 680 units wide, dockable cards move into the main view and the sidebar column
            // collapses to zero width. The _docked flag is set as the transition is queued, so each
            // transition runs once per crossing.
            if (width < _snapWidth && _docked)
            {
                _docked = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Inserting in ascending key order lets each key serve as a final index. With
                    // container [A, B] and dockables {0: X, 2: Y}, X goes to 0 to give [X, A, B],
                    // then Y goes to 2 to give [X, A, Y, B]. The Contains check skips views
                    // already in the container.
                    foreach (var item in _dashboardView.DockableViews.OrderBy(p => p.Key))
                    {
                        if (!_dashboardView.ContainerView.Children.Contains(item.Value))
                        {
                            _dashboardView.ContainerView.Children.Insert(item.Key, item.Value);
                        }
                    }

                    // A zero-width first column hides both the sidebar and its divider line.
                    _grid.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(0) };
                });
            }
            else if (width >= _snapWidth && !_docked)
            {
                _docked = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Views are re-added in the collection's enumeration order, not sorted by key.
                    foreach (var item in _dashboardView.DockableViews)
                    {
                        _dockedViewStack.AddChild(item.Value);
                    }

                    // Auto width lets the column take the sidebar's requested 300 units again.
                    _grid.ColumnDefinitions[0] = new ColumnDefinition
                    {
                        Width = GridLength.Auto
                    };
                });
            }
        }

        void Build()
        {
            _dockedViewStack = new StackLayout().Spacing(20).Padding(10, 20);
            _dockableViewSidebar = new StackLayout().VerticalOptions(LayoutOptions.FillAndExpand).HorizontalOptions(LayoutOptions.Start).WidthRequest(300)
                        .AddChild(_dockedViewStack);

            // Column 0 sizes to the sidebar plus its 1-unit divider, column 1 takes the remaining
            // width for the dashboard, and the Auto row holds the toolbar.
            _grid = new Grid().ColumnSpacing().RowSpacing()
                .AddColumn(GridLength.Auto).AddColumn(GridLength.Star)
                .AddRow(GridLength.Star).AddRow(GridLength.Auto)
                .AddChild(new StackLayout().Orientation(StackOrientation.Horizontal).Spacing()
                    .AddChild(_dockableViewSidebar)
                    .AddChild(new BoxView().VerticalOptions(LayoutOptions.FillAndExpand).WidthRequest(1).BackgroundColor(Color.FromHex("a6afc1"))), 0, 0)
                .AddChild((ContentView)_dashboardView, 1, 0)
                .AddChild(_toolbar, 0, 1, 2);
            
            // The inner grid and the overlay share the outer grid's single cell, so the overlay,
            // added later, covers the page when it is visible.
            Content = new Grid()
                .AddRow(GridLength.Star)
                .AddColumn(GridLength.Star)
                .AddChild(_grid)
                .AddChild(SyncProgressView());

            foreach (var item in _dashboardView.DockableViews)
            {
                _dockedViewStack.AddChild(item.Value);
            }
        }
        
        /// <summary>
        /// Assigns _syncProgress and _syncView, which the sync handlers and OnParentSet use. It
        /// runs from Build inside the constructor, before any subscription exists. The overlay
        /// starts hidden as a half-transparent black layer around a white card 300 units wide.
        /// </summary>
        View SyncProgressView()
        {
            _syncProgress = new Label().HorizontalOptions(LayoutOptions.CenterAndExpand).Text("Starting sync".T()).SetStyle(CaltaliaStyle.CaptionBold);
            _syncView = new Frame()
                .CornerRadius(0)
                .IsVisible(false)
                .BackgroundColor(Color.Black.MultiplyAlpha(0.5))
                .VerticalOptions(LayoutOptions.FillAndExpand)
                .HorizontalOptions(LayoutOptions.FillAndExpand)
                .Content(new Frame()
                    .WidthRequest(300)
                    .Padding(20)
                    .BackgroundColor(Color.White)
                    .VerticalOptions(LayoutOptions.CenterAndExpand)
                    .HorizontalOptions(LayoutOptions.CenterAndExpand)
                    .Content(new StackLayout()
                        .Spacing(10)
                        .AddChild(new Label()
                            .SetStyle(CaltaliaStyle.Caption)
                            .HorizontalOptions(LayoutOptions.CenterAndExpand)
                            .Text("Setting up your app".T()))
                        .AddChild(_syncProgress)
                        .AddChild(new ActivityIndicator().WidthRequest(30).IsRunning(true))));

            return _syncView;
        }
    }
}
