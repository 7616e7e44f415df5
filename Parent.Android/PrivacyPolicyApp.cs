/*
 * Shows a consent screen before the main app: a card with a header, a notice containing a tappable
 * policy link, disagree and agree buttons, and a tappable terms link. The constructor builds the
 * card from Body() and roots it in a NavigationPage, which the policy and terms handlers need to
 * push full-screen WebView pages of bundled HTML. Disagree only shows an alert. Agree writes an
 * acceptance flag to settings.config in local app data, then runs the callback passed to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Caltalia.XF.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Span = Xamarin.Forms.Span;

namespace Parent.Android
{
    public class PrivacyPolicyApp : Application
    {
        /// <summary>
        /// Continuation supplied by the caller; invoked only from Agree, after the flag file is
        /// written.
        /// </summary>
        private Action _loadApp;
        public PrivacyPolicyApp(Action loadApp)
        {
            _loadApp = loadApp;
            // The outer frame's 10%-black fill and 1-unit padding show as a thin translucent edge
            // around the inner frame, whose clipping keeps the coloured header within its 5-unit
            // rounded corners.
            var page = new ContentPage() {
                    BackgroundColor = Color.FromRgb(64,120,169) }
                .Content(new Grid().CenteredContent(new Frame() {
                    BackgroundColor = Color.FromRgba(0,0,0,0.1)}.Padding(1)
                            .CornerRadius(6)
                            .Content(new Frame()
                                .CornerRadius(5)
                                .Padding(0)
                                .IsClippedToBounds(true)
                                .Content(Body()))));
            // A NavigationPage root is needed because the policy and terms handlers push onto
            // MainPage.Navigation.
            this.MainPage = new NavigationPage(page);
            // Hides the bar on the consent page only; pushed pages switch it back on for
            // themselves.
            NavigationPage.SetHasNavigationBar(page, false);
        }

        View Body()
        {
            // Three stacked parts with zero spacing so the tinted header meets the white section:
            // logo and two-line title, then a padded white block holding the notice, the button
            // row, a reminder label and the terms link.
            return new StackLayout()
                .Spacing(0)
                .AddChild(
                    new StackLayout().Padding(10)
                        .BackgroundColor(Color.FromRgb(112,170,220))
                            .AddChild(new Image().Source("CaltaliaLogo.png")
                                .HorizontalOptions(LayoutOptions.Center)
                                .Aspect(Aspect.AspectFit)
                                .WidthRequest(50))
                            .AddChild(new Label { Text = "Caltalia for Parents\n隐私政策申明" }
                                .FontFamily("titilliumregular.ttf#Titillium-Regular")
                                .TextColor(Color.White)
                                .HorizontalTextAlignment(TextAlignment.Center)
                                .HorizontalOptions(LayoutOptions.Center)))
                .AddChild(
                            new StackLayout {
                                BackgroundColor = Color.White
                            }.Padding(20).AddChild(
                                new Label { }
                                    .LineHeight(1.2)
                                    .FontFamily("titilliumregular.ttf#Titillium-Regular")
                                    .FormattedText(new FormattedString()
                                        .AddSpan(new Span()
                                            .Text("注册使用Caltalia for Parents需要您同意"))
                                            .AddSpan(new Span().TextColor(Color.FromRgb(51,102,187))
                                            .TextDecorations(TextDecorations.Underline)
                                            .Text("Caltalia Learning隐私政策")
                                            .AddTapGestureRecognizer(async () =>
                                            {
                                                // Only the underlined middle span is tappable; it
                                                // pushes the policy page, while the spans either
                                                // side are plain text.
                                                await ViewPolicyAsync();
                                            }))
                                            .AddSpan(new Span()
                                                .Text("，否则我们无法为您提供服务。请您仔细阅读上方政策中的条款后再点击同意前往下一步。如果您点击不同意，您将无法使用Caltalia for Parents。")))
                                            .HorizontalTextAlignment(TextAlignment.Center)
                                    .HorizontalOptions(LayoutOptions.CenterAndExpand)
                           ).AddChild(
                            new StackLayout { Orientation = StackOrientation.Horizontal }.AddChild(new Button { Text = "不同意" }.FontFamily("titilliumregular.ttf#Titillium-Regular")
                            .HorizontalOptions(LayoutOptions.CenterAndExpand)
                            .Command(async () =>
                            {
                                // Wrapped in an async lambda so the alert is awaited inside the
                                // button command.
                                await Disagree();
                            }))
                            .AddChild(new Button { Text = "同意" }.FontFamily("titilliumregular.ttf#Titillium-Regular")
                                .HorizontalOptions(LayoutOptions.CenterAndExpand)
                                .Command(Agree)))
                        .AddChild(new Label { Text = "(如果您点击不同意，您将无法使用Caltalia for Parents)" }
                                    .FontFamily("titilliumregular.ttf#Titillium-Regular")
                                    .HorizontalTextAlignment(TextAlignment.Center)
                            .HorizontalOptions(LayoutOptions.CenterAndExpand))
                    .AddChild(
                                new Label { }
                                    .LineHeight(1.2)
                                    .FontFamily("titilliumregular.ttf#Titillium-Regular")
                                    .FormattedText(new FormattedString()
                                            .AddSpan(new Span()
                                        .TextColor(Color.FromRgb(51,102,187))
                                        .TextDecorations(TextDecorations.Underline)
                                        .Text("用户协议")
                                        .AddTapGestureRecognizer(async () =>
                                        {
                                            // The terms link is a single tappable span in its own
                                            // label at the bottom of the card.
                                            await ViewTermsConditionsAsync();
                                        })))
                                            .HorizontalTextAlignment(TextAlignment.Center)
                                    .HorizontalOptions(LayoutOptions.CenterAndExpand)
                           ));
        }

       

        async Task EmailSupportAsync()
        {
            try
            {
                var message = new EmailMessage
                {
                    To = new List<string> { "support@renvatix.com" }
                };
                await Email.ComposeAsync(message);
            }
            catch (Exception ex)
            {
                
                // Email is not supported on this device
                await this.MainPage.DisplayAlert("Unable to send email", ex.Message + " Please ensure the email service is setup on your device before using this feature or contact support at support@renvatix.com.", "Cancel");
            }
        }

        async Task Disagree()
        {
            // Alert only: the consent page stays on top and _loadApp is not called.
            await this.MainPage.DisplayAlert("Caltalia for Parents 隐私政策申明", "如果您点为不同意，您将无法使用 Caltalia for Parents", "同意");
        }

        /// <summary>
        /// Bound directly as the button's command, so it runs synchronously on tap.
        /// </summary>
        void Agree()
        {
            // WriteAllText creates the file in local app data or replaces its whole content, so
            // afterwards it holds only this key=value line. The write comes first, so if it
            // throws, the continuation is skipped and the consent screen remains.
            var fileName = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "settings.config");
            // Create File
            File.WriteAllText(fileName, "ChinesePrivacyPolicyAccepted=true");
            // Load App

            _loadApp();

        }

        async Task ViewPolicyAsync()
        {
            var page = new ContentPage();
            page.Title = "Caltalia for Parents 隐私政策申明";
            page.Content = new StackLayout().HorizontalOptions(LayoutOptions.FillAndExpand).VerticalOptions(LayoutOptions.FillAndExpand)
                .Padding(5).AddChild(new WebView().VerticalOptions(LayoutOptions.FillAndExpand).HorizontalOptions(LayoutOptions.FillAndExpand).Source(new UrlWebViewSource { Url = "file:///android_asset/CaltaliaChinesePrivacyPolicy.htm" }));
            // Turns the bar back on, since the root page hid it, so this page has a title and a
            // back control.
            NavigationPage.SetHasNavigationBar(page, true);
            // Relies on MainPage being the NavigationPage set in the constructor; the await ends
            // once the push finishes, not when the user goes back.
            await MainPage.Navigation.PushAsync(page);
        }

        /// <summary>
        /// Same layout and navigation as ViewPolicyAsync; only the title and the asset file differ.
        /// </summary>
        async Task ViewTermsConditionsAsync()
        {
            var page = new ContentPage();
            page.Title = "Caltalia for Parents";
            page.Content = new StackLayout().HorizontalOptions(LayoutOptions.FillAndExpand).VerticalOptions(LayoutOptions.FillAndExpand)
                .Padding(5).AddChild(new WebView().VerticalOptions(LayoutOptions.FillAndExpand).HorizontalOptions(LayoutOptions.FillAndExpand).Source(new UrlWebViewSource { Url = "file:///android_asset/CaltaliaChineseTermsConditions.htm" }));
            NavigationPage.SetHasNavigationBar(page, true);
            await MainPage.Navigation.PushAsync(page);
        }
    }
}
