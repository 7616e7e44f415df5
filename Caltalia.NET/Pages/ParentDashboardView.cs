/*
 * Builds the parent dashboard in code and keeps it in step with an IParentDashboardViewModel. The
 * constructor makes the model the binding context and gives it the page's Navigation and a
 * ChildrenLoaded callback. It then builds the fixed layout and records the dockable sections by
 * their position. LoadAsync only starts the model's load; when the model invokes ChildrenLoaded,
 * the child cards are rebuilt on the main thread, and each card refills its own notices whenever
 * its child reports new ones. Taps go back to the model, to the web view helper, or to settings
 * navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caltalia.Core.Helpers;
using Caltalia.NET.Helpers;
using Caltalia.NET.Pages.Settings;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels;
using Caltalia.XF.Builders;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
    /// <summary>
    /// The parent's dashboard: school branding, the bookmark and message counts, a card per child
    /// with its resubmission notices and task counts, the school website and settings.
    /// </summary>
    public class ParentDashboardView : BaseDashboardView, IDashboardView
    {
        private ILog _log;
        /// <summary>
        /// Also the page's BindingContext, which the branding section and the link cards copy onto
        /// their own stacks.
        /// </summary>
        private IParentDashboardViewModel _model;
        /// <summary>
        /// Used only to open the settings page.
        /// </summary>
        private IContainerHelper _containerHelper;
        /// <summary>
        /// Opens the school website, both from the branding tap and from the website card.
        /// </summary>
        private IWebViewHelper _webViewHelper;
        /// <summary>
        /// Root of the scroll view's content; the DockableViews keys are indices into its Children.
        /// </summary>
        private StackLayout _stack;
        /// <summary>
        /// Holds only the child cards, so LoadChildren can clear and refill it without touching the
        /// other sections.
        /// </summary>
        private StackLayout _childrenStack;

        /// <summary>
        /// Filled once, in the constructor. Child cards never appear here, because GetChildSection
        /// does not add them to _dockableViews.
        /// </summary>
        public Dictionary<int, View> DockableViews { get; }
        public Layout<View> ContainerView => _stack;

        public ParentDashboardView(
            ILog log,
            IParentDashboardViewModel parentDashboardViewModel,
            IContainerHelper containerHelper,
            IWebViewHelper webViewHelper,
            IResourceHelper resourceHelper
        ) : base(resourceHelper)
        {
            DockableViews = new Dictionary<int, View>();

            _log = log;

            // Must be set before Build, because GetBrandingLogoSection and GetLinkSection copy
            // this BindingContext onto their stacks at build time.
            BindingContext = _model = parentDashboardViewModel;
            _containerHelper = containerHelper;
            _webViewHelper = webViewHelper;

            // The model navigates on this page's navigation stack.
            _model.Navigation = Navigation;
            // The children load off the UI thread, so the cards are rebuilt on the main thread.
            _model.ChildrenLoaded = () => Device.BeginInvokeOnMainThread(LoadChildren);

            // Build fills _dockableViews and _stack, so the loop below has to run after it.
            Build();

            // Every dockable view is a direct child of _stack, so its key is its place there and
            // the navigator page can put it back in order.
            foreach (var d in _dockableViews)
            {
                // With the order Build uses, the branding section gets key 0, the website card key
                // 4 and the settings card key 5, since _childrenStack sits at index 3 as a single
                // entry however many cards it holds.
                DockableViews[_stack.Children.IndexOf(d)] = d;
            }
        }

        /// <summary>
        /// The order of the AddChild calls fixes the top-to-bottom layout and therefore the
        /// DockableViews keys. _childrenStack starts empty and gets its cards only through
        /// ChildrenLoaded.
        /// </summary>
        private void Build()
        {
            Content = new ScrollView()
                .Content(_stack = new StackLayout()
                    .Spacing(20)
                    .Padding(10, 20)
                    .BackgroundColor(Color.FromRgb(226, 229, 234))
                    .AddChild(GetBrandingLogoSection())
                    .AddChild(GetCountSection(nameof(_model.UnreadBookmarkCount), nameof(_model.BookmarkTitle), _model.BookmarksTapped))
                    .AddChild(GetCountSection(nameof(_model.UnreadMessageCount), nameof(_model.MessageTitle), _model.MessagesTapped))
                    .AddChild(_childrenStack = new StackLayout().Spacing(20))
                    .AddChild(GetCaltaliaWebpageSection())
                    .AddChild(GetSettingsSection())
                );
        }

        /// <summary>
        /// Awaits only the model's load. The child cards are not built here but through the
        /// ChildrenLoaded callback.
        /// </summary>
        public async Task LoadAsync()
        {
            await _model.LoadAsync();
        }

        /// <summary>
        /// The view model holds the dashboard's message subscriptions, so disposing it stops them.
        /// </summary>
        public void Unsubscribe()
        {
            (_model as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Clears before adding, so a second call after a reload leaves one card per child and no
        /// duplicates. The loop walks a ToList snapshot of Children.
        /// </summary>
        private void LoadChildren()
        {
            _childrenStack.Children.Clear();

            foreach (var child in _model.Children.ToList())
            {
                _childrenStack.AddChild(GetChildSection(child));
            }
        }

        /// <summary>
        /// The card binds to the child, so its counts follow the child's reloads; the notices are
        /// rebuilt whenever the child reports new ones.
        /// </summary>
        private View GetChildSection(ChildModel child)
        {
            // Created outside the card so the callback below can refill this same stack later.
            var resubmissionStack = new StackLayout().Spacing(1);
            // Assignment replaces any callback that an earlier card for this child set. After
            // LoadChildren runs again, only the newest card's stack is refilled.
            child.ResubmissionRequestsUpdated = () => Device.BeginInvokeOnMainThread(() => LoadResubmissionRequests(child, resubmissionStack));
            // Fills the stack once now with the notices the child already holds.
            LoadResubmissionRequests(child, resubmissionStack);

            // The inner StackLayout takes the child as its BindingContext, so Name, ProfileText
            // and both counts bind to the child, not to the page's model. The profile image is set
            // once, without a binding, so a change to it shows only when the card is rebuilt.
            return new CardBuilder()
                .Padding(10)
                .Content(new StackLayout()
                    .BindingContext(child)
                    .Spacing(10)
                    .AddChild(new StackLayout()
                        .Orientation(StackOrientation.Horizontal)
                        .Spacing(10)
                        .AddTapGestureRecognizer(async () => await _model.ChildTapped(child))
                        .AddChild(new Image()
                            .WidthRequest(50)
                            .HeightRequest(50)
                            .Aspect(Aspect.AspectFill)
                            .Source(child.ProfileImage))
                        .AddChild(new StackLayout()
                            .Spacing(0)
                            .VerticalOptions(LayoutOptions.Center)
                            .AddChild(new Label().SetStyle(CaltaliaStyle.CaptionBold).TextBinding(nameof(child.Name)))
                            .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Primary).TextBinding(nameof(child.ProfileText)))))
                    .AddChild(resubmissionStack)
                    .AddChild(GetTaskCountSection(nameof(child.OverdueTaskCount), "Tasks overdue".T(), "No overdue tasks".T(), async () => await child.ViewTasksOverdueAsync()))
                    .AddChild(GetTaskCountSection(nameof(child.DueTaskCount), "Tasks due".T(), "No due tasks".T(), async () => await child.ViewTasksDueAsync()))
                    .AddChild(new Label()
                        .SetStyle(CaltaliaStyleModifier.Primary)
                        .Text("View all tasks".T())
                        .AddTapGestureRecognizer(() => _model.ViewAllTasksTapped(child.Guid))))
                .Build();
        }

        /// <summary>
        /// One row per notice; a tap opens that task's history.
        /// </summary>
        private void LoadResubmissionRequests(IChildModel child, StackLayout stack)
        {
            // Cleared first, so each update replaces the rows instead of appending to them.
            stack.Children.Clear();

            // Each entry's Key goes to ViewTask together with the child's Guid, and its Value is
            // the row's text.
            foreach (var request in child.ResubmissionRequests.ToList())
            {
                stack.AddChild(new StackLayout()
                    .Orientation(StackOrientation.Horizontal)
                    .Padding(10, 5)
                    .BackgroundColor(Color.FromRgb(221, 239, 252))
                    .AddTapGestureRecognizer(async () => await _model.ViewTask(child.Guid, request.Key))
                    .AddChild(new Image()
                        .Source("Information.png")
                        .WidthRequest(20)
                        .HeightRequest(20)
                        .VerticalOptions(LayoutOptions.Center))
                    .AddChild(new Label()
                        .SetStyle(CaltaliaStyleModifier.Primary)
                        .VerticalOptions(LayoutOptions.CenterAndExpand)
                        .Text(request.Value)));
            }
        }

        /// <summary>
        /// The count cards' row, tappable, with the text for some tasks or for none.
        /// </summary>
        private View GetTaskCountSection(string countProperty, string text, string noneText, Action tapped)
        {
            // The converter maps the count to the label's text: 0 gives noneText, e.g. "No overdue
            // tasks", and any other value, negative ones included, gives text, e.g. "Tasks
            // overdue".
            return GetCountRow(countProperty, countProperty, new PropertyConverter<int, string>(i => i == 0 ? noneText : text))
                .AddTapGestureRecognizer(tapped);
        }

        /// <summary>
        /// The two inner views bind IsVisible to ShowSchoolLogo, one directly and one through a
        /// negating converter. Exactly one is shown: the logo, or the school name in a 130-high
        /// box. The whole section hides when BrandingEnabled is false.
        /// </summary>
        private View GetBrandingLogoSection()
        {
            // Tapping the branding opens the school website, as in the student dashboard.
            var stack = new StackLayout()
                .BindingContext(BindingContext)
                .BackgroundColorBinding(nameof(_model.BackgroundColor))
                .AddTapGestureRecognizer(() => _webViewHelper.OpenCaltaliaWebpage(Navigation, _model.WebsiteLinkTitle, _model.WebsiteLinkUrl))
                .AddChild(new Image()
                    .Margin(20)
                    .HeightRequest(130)
                    .Aspect(Aspect.AspectFit)
                    .HorizontalOptions(LayoutOptions.Center)
                    .VerticalOptions(LayoutOptions.Center)
                    .SourceBinding(nameof(_model.SchoolLogoLocalPath))
                    .IsVisibleBinding(nameof(_model.ShowSchoolLogo))
                )
                .AddChild(new StackLayout()
                    .HeightRequest(130)
                    .AddChild(new Label()
                        .HorizontalOptions(LayoutOptions.Center)
                        .HorizontalTextAlignment(TextAlignment.Center)
                        .VerticalOptions(LayoutOptions.CenterAndExpand)
                        .TextBinding(nameof(_model.SchoolName))
                        .TextColorBinding(nameof(_model.SchoolNameTextColor))
                    )
                    .IsVisibleBinding(nameof(_model.ShowSchoolLogo), new PropertyConverter<bool, bool>(s => !s))
                )
                .IsVisibleBinding(nameof(_model.BrandingEnabled));

            // Registered as dockable so the constructor's loop can give it a key once Build has
            // placed it in _stack.
            _dockableViews.Add(stack);

            return stack;
        }

        /// <summary>
        /// Passes a title property and no fixed text, so the label follows WebsiteLinkTitle. The
        /// tap reads the model's title and URL at the moment of the tap, not at build time.
        /// </summary>
        private View GetCaltaliaWebpageSection()
        {
            return GetLinkSection("WebsiteLink.png", nameof(_model.WebsiteLinkTitle), null,
                () => _webViewHelper.OpenCaltaliaWebpage(Navigation, _model.WebsiteLinkTitle, _model.WebsiteLinkUrl));
        }

        /// <summary>
        /// Passes a fixed translated text and no title property, so GetLinkSection takes its Text
        /// branch.
        /// </summary>
        private View GetSettingsSection()
        {
            return GetLinkSection("Settings.png", null, "Settings".T(), async () => await GotoSettings());
        }

        /// <summary>
        /// A card with an icon and a link-styled label, bound to titleProperty or showing a fixed
        /// text.
        /// </summary>
        private View GetLinkSection(string icon, string titleProperty, string text, Action tapped)
        {
            // Created before the card so that one of two setups can be applied below: a binding
            // when titleProperty is set, otherwise the fixed text.
            var label = new Label()
                .SetStyle(CaltaliaStyleModifier.Primary)
                .TranslationY(-2)
                .VerticalOptions(LayoutOptions.Center);

            // The stack copies the page's BindingContext, so a titleProperty binds against the
            // dashboard model.
            var card = new CardBuilder()
                .Padding(10, 8, 5, 8)
                .AddTapGestureRecognizer(tapped)
                .Content(new StackLayout()
                    .BindingContext(BindingContext)
                    .Orientation(StackOrientation.Horizontal)
                    .Spacing(10)
                    .AddChild(new Image()
                        .HeightRequest(40)
                        .WidthRequest(40)
                        .RotationY(_imageRotation)
                        .Source(icon)
                    )
                    .AddChild(titleProperty != null ? label.TextBinding(titleProperty) : label.Text(text))
                )
                .Build();

            // Each link card is dockable, so both the website card and the settings card get
            // DockableViews entries.
            _dockableViews.Add(card);

            return card;
        }

        private async Task GotoSettings()
        {
            _log.I();

            await ParentToolbarModel.OpenAsync<ISettingsPage>(Navigation, _containerHelper);
        }
    }
}
