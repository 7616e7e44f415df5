/*
 * Shows a centred image, a short description and a tappable link label. Tapping the link opens the
 * help site URL from the injected names-and-identifiers service through the system launcher.
 */
using System;

using Caltalia.Core.Helpers;
using Caltalia.NET.Resx;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;

using Xamarin.Essentials;

using Xamarin.Forms;

namespace Caltalia.NET.Pages.Settings.ItemPages
{
    public class HelpPage : CaltaliaPage, IHelpPage
    {
        /// <summary>
        /// Kept so the tap handler can read HelpUrl when the link is tapped, not when the page is
        /// built.
        /// </summary>
        INamesAndIdentifiers _namesAndIdentifiers;

        public HelpPage(INamesAndIdentifiers namesAndIdentifiers, IMessagingHelper messagingHelper) : base(messagingHelper)
        {
            _namesAndIdentifiers = namesAndIdentifiers;

            NavigationPage.SetHasNavigationBar(this, true);
            Title = "Help".T();

            Build();
        }

        private void Build()
        {
            // The link's handler builds the Uri with UriKind.Absolute on each tap, so a relative
            // or malformed HelpUrl throws at that moment, not while the page is built.
            Content =
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Spacing = 16,
                        Children =
                        {
                            new Image().Source("SettingsHelp.png"),
                            new Label
                            {
                                HorizontalTextAlignment = TextAlignment.Center
                            }.Text("Help getting started and using the app".T()),
                             new Label
                             {
                                 HorizontalTextAlignment = TextAlignment.Center
                             }.Text("Go to Help Site".T()).SetStyle(default(CaltaliaStyleModifier)).
                                AddTapGestureRecognizer(()=>Launcher.OpenAsync(new Uri(_namesAndIdentifiers.HelpUrl, UriKind.Absolute)))
                        }
                    };
        }
    }
}
