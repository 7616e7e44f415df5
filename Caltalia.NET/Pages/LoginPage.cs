/*
 * Shows a login page whose web view loads the model's LoginUrl, with a dimmed "connecting" overlay
 * drawn on top while the model's Loading is true. The constructor passes the fsl flag and
 * navigation to the model and sets it as binding context before building the layout. Each web view
 * navigation goes first to the model's Navigated handler and then to CheckFSL. The model's cookies
 * are cleared whenever the binding context changes.
 */
using Autofac;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Caltalia.XF.Views;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
    public class LoginPage : CaltaliaPage, ILoginPage
    {
        /// <summary>
        /// Set only inside Build, which the constructor always calls, so the null-forgiving uses
        /// later hold.
        /// </summary>
        private CaltaliaWebView? _webView;
        private bool _fsl;

        public LoginPage(ILoginPageModel model, bool fsl, IMessagingHelper messagingHelper) : base(messagingHelper)
		{
            NavigationPage.SetHasNavigationBar(this, true);
            model.FSL = fsl;
            // Assigning the binding context raises OnBindingContextChanged, so the model's cookies
            // are cleared here.
            BindingContext = model;
            _fsl = fsl;
            if (_fsl)
            {
                ToolbarItems.Add(new ToolbarItem().Text("Get Token".T()).CommandBinding(nameof(model.GetTokenCommand)));
            }
            model.Navigation = this.Navigation;
            // Must come after BindingContext is set, because Build casts BindingContext to
            // ILoginPageModel to hook up Navigated.
            Build();
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            (BindingContext as ILoginPageModel)!.ClearCookies();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Turns off the user agent override that Build enabled, once the page leaves the
            // screen.
            _webView!.OverrideUserAgent = false;
        }

        private void Build()
        {
            // Both children share the single row and column, so the overlay grid covers the web
            // view.
            Content = new Grid()
                .AddColumn()
                .AddRow()
                .AddChild(_webView = new CaltaliaWebView()
                    .OverrideUserAgent()
                    .AddNavigated((BindingContext as ILoginPageModel)!.Navigated)
                    .AddNavigated(CheckFSL)
                    .SourceBinding(nameof(ILoginPageModel.LoginUrl))
                )
                .AddChild(new Grid()
                    .IsVisibleBinding(nameof(ILoginPageModel.Loading))
                    .BackgroundColor(Color.FromRgba(0, 0, 0, .25))
                    .CenteredContent(
                        new Frame()
                            .BackgroundColor(Color.FromRgba(0, 0, 0, .1))
                            .Padding(1)
                            .Content(
                                new Frame()
                                    .BackgroundColor(Color.White)
                                    .CornerRadius(5)
                                    .IsClippedToBounds(true)
                                    .Content(Body())
                            )
                    )
                );
        }

        private void CheckFSL()
        {
            if (_fsl)
            {
                // Runs after every navigation, so the script is re-applied on each page the web
                // view loads.
                _webView!.Eval("ff.login.enablePrivateLoginMethods();");
            }
        }

        private View Body()
        {
            return new StackLayout()
                .Padding(20)
                .Spacing(10)
                .AddChild(new Label().Text("Connecting to your school...".T()))
                .AddChild(new ActivityIndicator()
                    .WidthRequest(30)
                    .IsRunning()
                );
        }
    }
}
