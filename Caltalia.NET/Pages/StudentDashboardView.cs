/*
 * Builds the student dashboard screen in code: a scroll view whose vertical stack holds branding,
 * resubmission notices, overdue and unread counts, today's status, upcoming task counts and a
 * website link card, all bound to the student dashboard view model. The constructor wires up the
 * model, runs Build, and then files the views that Build registered as dockable under position
 * keys. Resubmission rows are rebuilt on the main thread whenever the model raises its update
 * event. While the view has a parent, it listens for "GotoPage" and "TasksUpdated" messages. Each
 * page switch pushes a freshly resolved page and trims the navigation stack to the root plus that
 * page.
 */
using AutoMapper;
using Autofac;
using Caltalia.Core.Builders;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Caltalia.XF;
using Caltalia.NET.Resx;
using Caltalia.XF.Builders;
using Caltalia.XF.Extensions;
using Caltalia.Core.Helpers;
using Caltalia.XF.Helpers;
using Caltalia.NET.ViewModels;
using Caltalia.NET.Managers;
using Caltalia.NET.Pages.Bookmarks;
using Caltalia.NET.Pages.Messages;
using Caltalia.NET.Pages.Settings;
using Caltalia.NET.Pages.Timetable;
using System.Threading.Tasks;
using NodaTime.Text;
using NodaTime;
using System.Linq;
using AutoMapper.Configuration.Conventions;
using NodaTime.Extensions;
using Caltalia.NET.Helpers;

namespace Caltalia.NET.Pages
{
    /// <summary>
    /// Dashboard for the student role; the view model is its binding context, so the string and
    /// nameof bindings below resolve against the model's properties.
    /// </summary>
    public class StudentDashboardView : BaseDashboardView, IDashboardView
    {
        private ILog _log;
        private IStudentDashboardViewModel _model;
        private ISiteConfigManager _siteConfigManager;
        private IContainerHelper _containerHelper;
        private IMessagingHelper _messagingHelper;
        private IWebViewHelper _webViewHelper;
        /// <summary>
        /// Outer stack of all sections, exposed as ContainerView; it is assigned inside Build, so
        /// it is null until Build has run.
        /// </summary>
        private StackLayout _stack;
        /// <summary>
        /// Holder for the resubmission notice; it starts empty and is only filled by
        /// LoadResubmissionRequests.
        /// </summary>
        private StackLayout _resubmissionStack;

        /// <summary>
        /// Dockable views keyed by their position in ContainerView, filled once at the end of the
        /// constructor.
        /// </summary>
        public Dictionary<int, View> DockableViews { get; }
        public Layout<View> ContainerView => _stack;

        public StudentDashboardView(
            ILog log,
            IStudentDashboardViewModel studentDashboardViewModel,
            ISiteConfigManager siteConfigManager,
            IContainerHelper containerHelper,
            IMessagingHelper messagingHelper,
            IWebViewHelper webViewHelper,
            IResourceHelper resourceHelper
        ) : base(resourceHelper)
        {
            DockableViews = new Dictionary<int, View>();

            _log = log;

            BindingContext = _model = studentDashboardViewModel;
            _siteConfigManager = siteConfigManager;
            _containerHelper = containerHelper;
            _messagingHelper = messagingHelper;
            _webViewHelper = webViewHelper;

            // Handing the page's navigation to the model lets model actions such as
            // GotoOverdueTasks and GotoMessages push pages.
            _model.Navigation = Navigation;
            // The rebuild touches view children, so it is marshalled to the main thread in case
            // the event is raised from a background task; nothing fills the notice until this
            // event fires.
            _model.ResubmissionRequestsUpdated += () => Device.BeginInvokeOnMainThread(LoadResubmissionRequests);

            // Build must run before the loop below, because the loop reads _stack and the
            // _dockableViews entries that the Get...Section methods add while building.
            Build();

            // If the three views added here are the only entries, the keys work out as follows.
            // Branding: -1 becomes 0, plus 0, gives 0. Top stack: 0 plus 1 gives 1. Web card:
            // index 4 in _stack plus 2 gives 6.
            foreach(var d in _dockableViews)
            {
                // The key is the view's place in _stack once the views before it are put back
                // there. The branding stack and the top stack sit inside the first child (IndexOf
                // gives -1), so they go back just before it, in order.
                DockableViews[Math.Max(_stack.Children.IndexOf(d), 0) + DockableViews.Count] = d;
            }
        }

        /// <summary>
        /// Section builders run in argument order, so the branding stack, then the top stack, then
        /// the web card are added to _dockableViews in that order.
        /// </summary>
        private void Build()
        {
            Content = new ScrollView()
                .Content(_stack = new StackLayout()
                    .AddChild(new StackLayout()
                        .Spacing(20)
                        .Padding(10, 20)
                        .BackgroundColor(Color.FromRgb(226, 229, 234))
                        .AddChild(GetBrandingLogoSection())

                        .AddChild(_resubmissionStack = new StackLayout())
                        .AddChild(GetTopStack())
                    )
                    .AddChild(new StackLayout()
                        .Spacing(5)
                        .AddChild(new Label().SetStyle(CaltaliaStyle.DescriptionHeading).Text("Today".T()))
                        .AddChild(GetTodaySection())
                    )
                    .AddChild(new StackLayout()
                        .Spacing(5)
                        .AddChild(new Label().SetStyle(CaltaliaStyle.DescriptionHeading).Text("Tomorrow".T()))
                        .AddChild(GetCountSection("TasksDueTmwCount", "TasksDueTmwText", () => { _log.I(); }, false))
                    )
                    .AddChild(new StackLayout()
                        .Spacing(5)
                        .AddChild(new Label().SetStyle(CaltaliaStyle.DescriptionHeading).Text("Next 7 Days".T()))
                        .AddChild(GetCountSection("TasksDue7DaysCount", "TasksDue7DaysText", () => { _log.I(); }, false))
                    )
                    .AddChild(GetCaltaliaWebpageSection())
                );
        }

        /// <summary>
        /// Throws away the previous notice and builds a new frame each time, so repeated events
        /// never stack up duplicate notices.
        /// </summary>
        private void LoadResubmissionRequests()
        {
            _resubmissionStack.Children.Clear();

            Grid g; 

            // The frame is visible only while the model reports unread resubmission requests. Its
            // darker blue shows through the grid's 1-unit margin and row spacing, which draws
            // lines around and between the lighter rows.
            var p = new Frame()
                .BackgroundColor(Color.FromRgb(181, 206, 223))
                .CornerRadius(0)
                .IsVisibleBinding(nameof(_model.HasUnreadResubmissionRequests))
                .Content(g = new Grid()
                    .BackgroundColor(Color.Transparent)
                    .AddColumn(GridLength.Auto)
                    .AddColumn(GridLength.Star)
                    .AddColumn(GridLength.Auto)
                    .AddRow(GridLength.Auto)
                    .ColumnSpacing(0)
                    .RowSpacing(1)
                    .Margin(1)
                );

            // Rows are filled before the frame is added to the holder.
            UpdateResubmitRequests(g);

            _resubmissionStack.AddChild(p);
        }

        /// <summary>
        /// Lays out one grid row per request, with i as the row index. For each request, the key is
        /// passed to OpenTaskAsync and the value is shown as the label text.
        /// </summary>
        private void UpdateResubmitRequests(Grid grid)
        {
            var i = 0;

            grid.Children.Clear();

            // Each loop pass gets its own r, so each row's tap handlers open that row's own task
            // and not the last one.
            foreach (var r in _model.ResubmissionRequests)
            {
                // The background box is added first so the icon and label added after it draw on
                // top. Giving all three elements the same tap handler makes the whole row open the
                // task.
                grid.AddChild(
                    new BoxView()
                        .BackgroundColor(Color.FromRgb(221, 239, 252))
                        .VerticalOptions(LayoutOptions.Fill)
                        .HorizontalOptions(LayoutOptions.Fill)
                        .HeightRequest(50)
                        .AddTapGestureRecognizer(() => _model.OpenTaskAsync(r.Key))
                        , 0, i, 3);

                grid.AddChild(
                    new Image()
                        .Source("Information.png")
                        .WidthRequest(20)
                        .HeightRequest(20)
                        .Margin(10, 0, 5, 0)
                        .VerticalOptions(LayoutOptions.Center)
                        .HorizontalOptions(LayoutOptions.Center)
                        .AddTapGestureRecognizer(() => _model.OpenTaskAsync(r.Key))
                    , 0, i);

                grid.AddChild(new Label()
                    .SetStyle(CaltaliaStyleModifier.Primary)
                    .VerticalOptions(LayoutOptions.CenterAndExpand)
                    .AddTapGestureRecognizer(() => _model.OpenTaskAsync(r.Key))
                    .Text(r.Value)
                    , 1, i);


                // With three requests, rows 0, 1 and 2 are used.
                i += 1;
            }
        }

        /// <summary>
        /// Card with the Now and Next texts, a divider, and a circle plus text for tasks due today.
        /// Tapping the card only writes a log entry.
        /// </summary>
        private View GetTodaySection()
        {
            return new CardBuilder()
                .Padding(10, 8, 5, 8)
                .AddTapGestureRecognizer(() => _log.I() )
                .Content(new StackLayout()
                    .Spacing(10)
                    .AddChild(new Grid()
                        .RowSpacing(5)
                        .AddColumn(GridLength.Auto)
                        .AddColumn(new GridLength(20))
                        .AddColumn(GridLength.Star)
                        .AddChild(new Label().Row(0).Column(0).SetStyle(CaltaliaStyle.SubHeading).Text("Now".T()))
                        .AddChild(new Label().Row(0).Column(2).TextBinding(nameof(_model.NowText)))
                        .AddChild(new Label().Row(1).Column(0).SetStyle(CaltaliaStyle.SubHeading).Text("Next".T()))
                        .AddChild(new Label().Row(1).Column(2).TextBinding(nameof(_model.NextText)))
                    )
                    .AddChild(new BoxView()
                        .BackgroundColor(Color.Gray)
                        .HeightRequest(1)
                        .HorizontalOptions(LayoutOptions.FillAndExpand)
                    )
                    .AddChild(new StackLayout()
                        .Orientation(StackOrientation.Horizontal)
                        .Spacing(10)
                        .BindingContext(BindingContext)
                        .AddChild(new CircleBuilder(40)
                            .BackgroundColorBinding(nameof(_model.TasksDueTodayCount),
                                new PropertyConverter<int, Color>(
                                    i => i == 0 ? Color.LightGray : Color.FromRgb(53, 152, 219)))
                            .Content(new StackLayout()
                                .VerticalOptions(LayoutOptions.Center)
                                .Spacing(0)
                                .AddChild(new Label()
                                    .VerticalOptions(LayoutOptions.Center)
                                    .HorizontalOptions(LayoutOptions.Center)
                                    .TextBinding(nameof(_model.TasksDueTodayCount))
                                    .IsVisibleBinding(nameof(_model.TasksDueTodayCount), new PropertyConverter<int, bool>(i => i != 0))
                                    .TranslationY(LabelTranslateY())
                                    .SetStyle(CaltaliaStyle.Normal, CaltaliaStyleModifier.Heading, CaltaliaStyleModifier.Bold)
                                )
                                .AddChild(new Image()
                                    .WidthRequest(20)
                                    .HeightRequest(20)
                                    .Source("Tick.png")
                                    .IsVisibleBinding(nameof(_model.TasksDueTodayCount), new PropertyConverter<int, bool>(i => i == 0))
                                )
                            )
                            .Build()
                        )
                        .AddChild(new Label()
                            .VerticalOptions(LayoutOptions.Center)
                            .TextBinding(nameof(_model.TasksDueTodayText))
                            .SetStyle(CaltaliaStyle.DescriptionText, null,
                                new StyleModifierBinding<int>(CaltaliaStyleModifier.Heading, nameof(_model.TasksDueTodayCount), i => i > 0),
                                new StyleModifierBinding<int>(CaltaliaStyleModifier.Primary, nameof(_model.TasksDueTodayCount), i => i > 0))
                        )
                    )
                )
                .Build();
        }

        /// <summary>
        /// Overdue tasks and unread messages, each routed to a model navigation action on tap; the
        /// stack is registered as dockable.
        /// </summary>
        private View GetTopStack()
        {
            var stack = new StackLayout()
                .Spacing(8)
                .AddChild(GetCountSection("OverdueTaskCount", "OverdueTaskText", () => { _model.GotoOverdueTasks(); }, false))
                .AddChild(GetCountSection("UnreadMessageCount", "UnreadMessageText", () => { _model.GotoMessages(); }, false));

            _dockableViews.Add(stack);

            return stack;
        }

        /// <summary>
        /// Message handlers are live only while the view is attached. Attaching subscribes, and
        /// detaching (a null parent) unsubscribes, so a removed dashboard stops reacting to
        /// navigation and task messages.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent != null)
            {
                Subscribe();
                return;
            }

            Unsubscribe();
        }

        /// <summary>
        /// Branding block shown only when BrandingEnabled. Inside it, the logo shows when
        /// ShowSchoolLogo is true, and otherwise the school name shows in a fixed 130-high box
        /// through the inverted converter. Tapping anywhere opens the website link.
        /// </summary>
        private View GetBrandingLogoSection()
        {
            var stack = new StackLayout()
                .BindingContext(BindingContext)
                .BackgroundColorBinding("BackgroundColor")
                .AddTapGestureRecognizer(() => _webViewHelper.OpenCaltaliaWebpage(Navigation, _model.WebsiteLinkTitle, _model.WebsiteLinkUrl))
                .AddChild(new Image()
                    .Margin(20)
                    .HeightRequest(130)
                    .Aspect(Aspect.AspectFit)
                    .HorizontalOptions(LayoutOptions.Center)
                    .VerticalOptions(LayoutOptions.Center)
                    .SourceBinding("SchoolLogoLocalPath")
                    .IsVisibleBinding("ShowSchoolLogo")
                )
                .AddChild(new StackLayout()
                    .HeightRequest(130)
                    .AddChild(new Label()
                        .HorizontalOptions(LayoutOptions.Center)
                        .HorizontalTextAlignment(TextAlignment.Center)
                        .VerticalOptions(LayoutOptions.CenterAndExpand)
                        .TextBinding("SchoolName")
                        .TextColorBinding("SchoolNameTextColor")
                    )
                    .IsVisibleBinding("ShowSchoolLogo", new PropertyConverter<bool, bool>(s => !s))
                )
                .IsVisibleBinding("BrandingEnabled");

            _dockableViews.Add(stack);

            return stack;
        }

        /// <summary>
        /// "GotoPage" carries a page name that is routed to GotoPage, and "TasksUpdated" reloads
        /// the model so counts and texts refresh.
        /// </summary>
        private void Subscribe()
        {
            _messagingHelper.Subscribe<string>(this, "GotoPage", async page => await GotoPage(page));
            _messagingHelper.Subscribe(this, "TasksUpdated", async () => await _model.LoadAsync());
        }

        /// <summary>
        /// Public so a caller can detach the handlers directly; it uses the same message names as
        /// Subscribe.
        /// </summary>
        public void Unsubscribe()
        {
            _messagingHelper.Unsubscribe<string>(this, "GotoPage");
            _messagingHelper.Unsubscribe(this, "TasksUpdated");
        }

        /// <summary>
        /// Names not listed here are ignored. "Dashboard" pops back to the root without animation.
        /// </summary>
        private async Task GotoPage(string page)
        {
            switch (page)
            {
                case "Dashboard":
                    await Navigation.PopToRootAsync(false);
                    break;
                case "Timetable":
                    await GotoTimetable();
                    break;
                case "Tasks":
                    await GotoTasks();
                    break;
                case "Bookmarks":
                    await GotoBookmarks();
                    break;
                case "Messages":
                    await GotoMessages();
                    break;
                case "Settings":
                    await GotoSettings();
                    break;
            }
        }

        /// <summary>
        /// Returns early if the timetable is already on top, so repeat requests don't stack copies.
        /// </summary>
        private async Task GotoTimetable()
        {
            _log.I();

            if (Navigation.NavigationStack.Last() is ITimetablePage)
            {
                return;
            }

            var page = _containerHelper.Resolve<ITimetablePage>();

            // The push happens first and the trim second, so every removed page is below the new
            // top page.
            await Navigation.PushAsync((Page)page, false);

            // Removes index 1 until only the root and the new page remain. For example, root,
            // Bookmarks, X plus the pushed Timetable gives four pages; two removals leave the root
            // and Timetable.
            while (Navigation.NavigationStack.Count > 2)
            {
                Navigation.RemovePage(Navigation.NavigationStack[1]);
            }
        }

        /// <summary>
        /// Like GotoTimetable, except the page loads its data before it is shown.
        /// </summary>
        private async Task GotoTasks()
        {
            _log.I();

            if (Navigation.NavigationStack.Last() is IStudentTaskListPage)
            {
                return;
            }

            var page = _containerHelper.Resolve<IStudentTaskListPage>();

            // The model's Guid is passed with a null second argument, and loading is awaited
            // before the push, so the list is populated when it appears.
            await page.LoadAsync(_model.Guid, null);

            await Navigation.PushAsync((Page)page, false);

            while (Navigation.NavigationStack.Count > 2)
            {
                Navigation.RemovePage(Navigation.NavigationStack[1]);
            }
        }

        private async Task GotoBookmarks()
        {
            _log.I();

            if (Navigation.NavigationStack.Last() is IBookmarksPage)
            {
                return;
            }

            var page = _containerHelper.Resolve<IBookmarksPage>();

            await Navigation.PushAsync((Page)page, false);

            while (Navigation.NavigationStack.Count > 2)
            {
                Navigation.RemovePage(Navigation.NavigationStack[1]);
            }
        }

        /// <summary>
        /// Either messages page type counts as "already there", because the type pushed depends on
        /// site configuration.
        /// </summary>
        private async Task GotoMessages()
        {
            _log.I();

            if (Navigation.NavigationStack.Last() is ISchoolPostMessagesPage || Navigation.NavigationStack.Last() is IMessagesPage)
            {
                return;
            }

            Page page = null;

            // The awaited "schoolpost-messaging" setting chooses the school post messages page;
            // otherwise the standard messages page is used.
            if (await _siteConfigManager.Enabled("schoolpost-messaging"))
            {
                page = (Page)_containerHelper.Resolve<ISchoolPostMessagesPage>();
            }
            else
            {
                page = (Page)_containerHelper.Resolve<IMessagesPage>();
            }

            await Navigation.PushAsync(page, false);

            while (Navigation.NavigationStack.Count > 2)
            {
                Navigation.RemovePage(Navigation.NavigationStack[1]);
            }
        }

        /// <summary>
        /// Same resolve, push and trim sequence as the other page switches, without a log entry.
        /// </summary>
        private async Task GotoSettings()
        {
            if (Navigation.NavigationStack.Last() is ISettingsPage)
            {
                return;
            }

            var page = _containerHelper.Resolve<ISettingsPage>();

            await Navigation.PushAsync((Page)page, false);

            while (Navigation.NavigationStack.Count > 2)
            {
                Navigation.RemovePage(Navigation.NavigationStack[1]);
            }
        }

        /// <summary>
        /// Public entry point for refreshing the dashboard; it awaits the model's load, and the
        /// bindings pick up the new values.
        /// </summary>
        public async Task LoadAsync()
        {
            await _model.LoadAsync();
        }

        /// <summary>
        /// Website link card whose tap opens the same page as the branding tap. The icon is rotated
        /// by the base class's _imageRotation, and the card is registered as the last dockable
        /// view.
        /// </summary>
        private View GetCaltaliaWebpageSection()
        {
            var card = new CardBuilder()
                .Padding(10, 8, 5, 8)
                .AddTapGestureRecognizer(() => _webViewHelper.OpenCaltaliaWebpage(Navigation, _model.WebsiteLinkTitle, _model.WebsiteLinkUrl))
                .Content(new StackLayout()
                    .BindingContext(BindingContext)
                    .Orientation(StackOrientation.Horizontal)
                    .Spacing(10)
                    .AddChild(new Image()
                        .HeightRequest(40)
                        .WidthRequest(40)
                        .RotationY(_imageRotation)
                        .Source("WebsiteLink.png")
                    )
                    .AddChild(new Label()
                        .SetStyle(CaltaliaStyleModifier.Primary)
                        .TranslationY(-2)
                        .VerticalOptions(LayoutOptions.Center)
                        .TextBinding("WebsiteLinkTitle")
                    )
                )
                .Build();

            _dockableViews.Add(card);

            return card;
        }
    }
}
