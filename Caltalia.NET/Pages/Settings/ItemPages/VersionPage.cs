/*
 * Displays the app icon, the app name from the names-and-identifiers service and the version
 * string from the page model in a centered column.
 */
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels.Settings;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Xamarin.Forms;

namespace Caltalia.NET.Pages.Settings.ItemPages
{
    public class VersionPage: CaltaliaPage, IVersionPage
    {
        private IVersionPageModel _model;
        private Caltalia.Core.Helpers.INamesAndIdentifiers _namesAndIdentifiers;

        public VersionPage(IVersionPageModel model, Caltalia.Core.Helpers.INamesAndIdentifiers namesAndIdentifiers, IMessagingHelper messagingHelper): base(messagingHelper)
        {
            _model = model;
            _namesAndIdentifiers = namesAndIdentifiers;
            NavigationPage.SetHasNavigationBar(this, true);
            Title = "App Version".T();
            
            Build();
        }

        private void Build()
        {
            // Both text values are read once while the page is built, so the labels are plain text
            // rather than bindings and keep what the model and service held at construction.
            Content = new StackLayout().VerticalOptions(LayoutOptions.Center).HorizontalOptions(LayoutOptions.Center).Spacing(16)
                .AddChild(new Image().Source("SettingsAppIcon.png"))
                .AddChild(new Label().HorizontalTextAlignment(TextAlignment.Center).SetStyle(CaltaliaStyleModifier.Highlight).Text(_namesAndIdentifiers.AppName))
                .AddChild(new Label().HorizontalTextAlignment(TextAlignment.Center).Text(_model.AppVersionString));
        }
    }
}
