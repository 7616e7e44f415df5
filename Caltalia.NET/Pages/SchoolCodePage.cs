/*
 * Shows a school-code sign-in form bound to an ISchoolCodePageModel, with a header holding the
 * logo and bound title, an offline notice, and an entry section whose visibility follows the
 * model's NetworkAvailable flag. The constructor makes the model the binding context, gives it the
 * page's Navigation, builds the view tree, and on Android starts a one-second polling loop. Both
 * that loop and OnAppearing call Refresh on the model, then focus the code entry when the network
 * is available or unfocus it otherwise. Submission goes through ValidateAndFetch, bound to both
 * the entry's return key and the NEXT button.
 */
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Xamarin.Forms;
using System.Threading.Tasks;
using Caltalia.XF.Extensions;

namespace Caltalia.NET.Pages
{
    /// <summary>
    /// Implements ISchoolCodePage on top of CaltaliaPage, whose constructor receives the messaging
    /// helper.
    /// </summary>
    public class SchoolCodePage : CaltaliaPage, ISchoolCodePage
    {
        /// <summary>
        /// Set once in the constructor and also used as the binding context; the polling loop and
        /// OnAppearing read its flags directly.
        /// </summary>
        private ISchoolCodePageModel _model;
        /// <summary>
        /// Assigned inside Body during Build, so it stays null until Build has run.
        /// </summary>
        private Entry _schoolCodeEntry;

        public SchoolCodePage(
            ISchoolCodePageModel model,
            IMessagingHelper messagingHelper)
            : base(messagingHelper)
        {
            // Every string and nameof binding in Body resolves against this context, so the model
            // must expose those property names, including "Invalid".
            BindingContext = _model = model;
            model.Navigation = Navigation;

            this.BackgroundColorBinding();

            // Must come before SetupNetworkCheck and any appearing, since both dereference
            // _schoolCodeEntry, which only Build assigns.
            Build();

            SetupNetworkCheck();


        }

        private void SetupNetworkCheck()
        {
            // Dumb network check for Android
            if (Device.RuntimePlatform != Device.Android)
                return;

            // Runs on a pool thread: Refresh raises its change on the main thread, and Focus and
            // Unfocus below are marshalled there, as anything that touches views must be.
            Task.Run(async () =>
            {
                // Leaves only through the two breaks below; each pass waits, checks, refreshes,
                // then queues a focus change.
                while (true)
                {
                    await Task.Delay(1000);
                    // Checked after each wait, including the first, so a page that has no parent
                    // at that moment stops polling for good.
                    if (Parent == null)
                        break;
                    // The model can end polling by clearing CheckNetwork; nothing here restarts
                    // the loop afterwards.
                    if (!_model.CheckNetwork)
                        break;
                    
                    _model.Refresh();
                    // NetworkAvailable is read inside the callback, so focus follows the value
                    // current when the main thread runs it, not the value right after Refresh.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (_model.NetworkAvailable)
                            _schoolCodeEntry.Focus();
                        else
                            _schoolCodeEntry.Unfocus();
                    });
                }
            });
        }

        private void Build()
        {
            // The outer Frame, black at 10% alpha with padding 1, shows as a faint one-unit border
            // around the inner rounded, clipped Frame.
            Content = new ScrollView
            {
                Content = new Grid().CenteredContent (
                    new Frame { BackgroundColor = Color.FromRgba(0d, 0d, 0d, 0.1f), Padding = 1}.Content(
                        new Frame {CornerRadius = 5, IsClippedToBounds = true}.Content(
                            Body()
                        )
                    )
                )
            };
        }

        /// <summary>
        /// Inverting converters make the two offline labels show when NetworkAvailable is false,
        /// while the entry section hides, and the reverse when it is true. Entry colors follow
        /// Invalid: true gives black text, red at alpha 0.2 behind it and a black placeholder;
        /// false gives gray text, a white background and a silver placeholder. NEXT is hidden while
        /// Busy, and the activity indicator runs and shows in its place.
        /// </summary>
        View Body() => new StackLayout() { Spacing = 0 }
            .AddChild(
                new StackLayout()
                    .BackgroundColorBinding(nameof(_model.TitleBackgroundColor))
                    .Padding(10)
                    .AddChild(
                        new Image()    
                            .Source("CaltaliaLogo.png")
                            .HorizontalOptions(LayoutOptions.Center)
                            .Aspect(Aspect.AspectFit)
                            .WidthRequest(50)
                    )
                    .AddChild(
                        new Label().TextBinding(nameof(_model.Title))
                        .HorizontalOptions(LayoutOptions.Center)
                        .TextColor(Color.White)
                    )
            )
            .AddChild(
                new StackLayout()
                    .BackgroundColor(Color.White)
                    .Padding(20)
                    .AddChild(
                        new Label()
                            .Text("You're Offline")
                            .HorizontalOptions(LayoutOptions.CenterAndExpand)
                            .HorizontalTextAlignment(TextAlignment.Center)
                            .FontAttributes(FontAttributes.Bold)
                            .IsVisibleBinding(nameof(_model.NetworkAvailable), converter:new PropertyConverter<bool,bool>(b=> !b))
                    )
                    .AddChild(
                        new Label()
                            .Text(("You need to be connected to the internet to sign in for the first time,"
                                + " so that we can find your info.").T())
                            .IsVisibleBinding(nameof(_model.NetworkAvailable), converter:new PropertyConverter<bool,bool>(b=> !b))
                    )
                    .AddChild(
                        new StackLayout()
                            .AddChild(
                                _schoolCodeEntry = new Entry()
                                    .Placeholder("School Code".T())
                                    .Keyboard(KeyboardFlags.CapitalizeCharacter)
                                    .TextBinding(nameof(_model.SchoolCode))
                                    .TextColorBinding("Invalid", converter:new PropertyConverter<bool, Color>(
                                        b => b ? Color.Black : Color.Gray))
                                    .BackgroundColorBinding("Invalid", converter:new PropertyConverter<bool,Color>(
                                        b => b ? Color.Red.MultiplyAlpha(0.2f) : Color.White))
                                    .PlaceholderColorBinding("Invalid", converter:new PropertyConverter<bool, Color>(
                                        b => b ? Color.Black : Color.Silver))
                                    .ReturnCommandBinding(nameof(_model.ValidateAndFetch))
                            )
                            .AddChild(
                                new Label()
                                    .Text("Check your school code".T())
                                    .FontSize(NamedSize.Small)
                                    .TextColor(Color.Red)
                                    .IsVisibleBinding(nameof(_model.Invalid))
                            )
                            .AddChild(
                                new Label()
                                    .Text("\n" + "To find your school code, go to Caltalia on the web and look in the Apps section under Account Settings.".T())
                                    .TextColor(Color.Gray)
                            )
                            .AddChild(
                                new Button()
                                    .Text("NEXT".T())
                                    .HorizontalOptions(LayoutOptions.EndAndExpand)
                                    .TextColor(StyleExtensions.LinkTextColor)
                                    .BackgroundColor(Color.White)
                                    .CommandBinding(nameof(_model.ValidateAndFetch))
                                    .IsVisibleBinding(nameof(_model.Busy), converter: new PropertyConverter<bool,bool>(b => !b))
                            )
                            .AddChild(
                                new ActivityIndicator()
                                    .IsRunningBinding(nameof(_model.Busy))
                                    .IsVisibleBinding(nameof(_model.Busy))
                                    .WidthRequest(30)
                            )
                            .IsVisibleBinding(nameof(_model.NetworkAvailable))
                    )
            )
            ;

        /// <summary>
        /// Performs the same refresh-then-focus step as the polling loop, but on every appearance
        /// and on all platforms.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _model.Refresh();
            if(_model.NetworkAvailable)
                _schoolCodeEntry.Focus();
            else
                _schoolCodeEntry.Unfocus();
        }
    }
}
