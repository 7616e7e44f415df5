/*
 * Shows a centered explanation and a tappable label that logs the user out. Tapping first lays a
 * translucent busy overlay over the page, then awaits the logout helper. The page content is a
 * one-cell grid built in the constructor, so the overlay can later be added into that same cell
 * and cover the main view.
 */
using Caltalia.NET.Helpers;
using Caltalia.NET.Resx;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Xamarin.Forms;

namespace Caltalia.NET.Pages.Settings.ItemPages
{
    public class LogoutPage: CaltaliaPage, ILogoutPage
    {
        private ILogoutHelper _logoutHelper;

        public LogoutPage(ILogoutHelper logoutHelper, IMessagingHelper messagingHelper): base(messagingHelper)
        {
            _logoutHelper = logoutHelper;
            NavigationPage.SetHasNavigationBar(this, true);
            Title = "Log Out".T();
            
            Build();
        }

        private void Build()
        {
            // One star row and one star column give a single cell that fills the page, and the tap
            // handler relies on Content being this Grid when it casts it.
            Content = new Grid().AddColumn(GridLength.Star).AddRow(GridLength.Star).AddChild(MainPage());
        }

        private View MainPage()
        {
            return new StackLayout().VerticalOptions(LayoutOptions.Center).HorizontalOptions(LayoutOptions.Center).Spacing(16)
                .AddChild(new Image().Source("SettingsLogout.png"))
                .AddChild(new Label().HorizontalTextAlignment(TextAlignment.Center).Text("Logging out clears your info from the app so that it's ready for someone else to use it.".T()))
                .AddChild(new Label().HorizontalOptions(LayoutOptions.Center).HorizontalTextAlignment(TextAlignment.Center).SetStyle(CaltaliaStyleModifier.Low)
                    .AddTapGestureRecognizer(async () => {
                        ((Grid)Content).AddChild(LogoutMessage(), 0, 0, -1);
                        // The overlay is added before the logout is awaited, so the busy message
                        // is on screen while the logout runs.
                        await _logoutHelper.PerformLogout();
                    })
                    .Text("Log Out".T()).AutomationId("logoutLabel"));
        }

        /// <summary>
        /// The outer Frame, with a padding of 1 and a faint dark background, acts as a thin border
        /// around the white rounded box.
        /// </summary>
        private View LogoutMessage()
        {
            //Use a translucent grid and center a little box with rounded corners in it to simulate a modal pop-up
            return new Grid().BackgroundColor(Color.FromRgba(0, 0, 0, 0.25))
                .CenteredContent(new Frame().BackgroundColor(Color.FromRgba(0, 0, 0, 0.1)).Padding(1).Content(new Frame().IsClippedToBounds(true).CornerRadius(5).BackgroundColor(Color.White).Content(new StackLayout().Padding(20)
                    .Spacing(10).AddChild(new Label().Text("Logging out of Caltalia..."))
                    .AddChild(new ActivityIndicator().WidthRequest(30).IsRunning(true)))));
        }
    }
}
