/*
 * Builds the app's dependency container from platform-supplied registrations, shows a placeholder
 * page, and then, on a background task, routes to school-code entry or the dashboard depending on
 * whether a stored or native token with a secret exists. Two messaging subscriptions drive later
 * changes: an unauthorized-access message rebuilds the container, carries the old settings into it
 * and shows a login page, and a styles message re-fetches branding and rebuilds the navigation bar
 * styles. The constructor's order matters, because the container and messaging helper must exist
 * before listeners are subscribed and before the placeholder page is built.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Autofac;
using Caltalia.Core.Helpers;
using Caltalia.NET.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.Pages;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Caltalia.XF.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caltalia.NET
{
    public partial class App : IApp
    {
        /// <summary>
        /// Kept so ForceLogin can rebuild a fresh container from the same platform registrations.
        /// </summary>
        private readonly Action<ContainerBuilder> _platformRegistrations;
        private IPlatformHelper _platformHelper;
        public static App Instance { get; private set; }
        public IContainer Container { get; set; }
        /// <summary>
        /// Assigned in InitialiseDiAndUi and null until then, so SetupListeners and
        /// AppContainerPage must run after it.
        /// </summary>
        private IMessagingHelper messagingHelper;

        public App(Action<ContainerBuilder> platformRegistrations)
        {
            Instance = this;
            _platformRegistrations = platformRegistrations;

            InitializeComponent();
            // Adds code-defined styles on top of the resources loaded from XAML by
            // InitializeComponent.
            SetDefaultStyles();

            InitialiseDiAndUi();
            // Placeholder page; the background task started in InitialiseDiAndUi later replaces it
            // through the main thread.
            MainPage = AppContainerPage();
            SetupListeners();
            // Fire-and-forget, so the constructor returns before the branding styles are fetched
            // and applied.
            LoadAsync();
        }

        private void SetupListeners()
        {
            messagingHelper.Subscribe(this, "UnauthorizedAccessException", () =>
            {
                ForceLogin();
            });

            // The string array payload is ignored; styles are always fetched again from the
            // repository.
            messagingHelper.Subscribe<string[]>(this, "AppStylesUpdated", async (values) =>
            {
                await LoadAppStyles();
            });
        }

        private void ForceLogin()
        {
            // Captured from the old container before it is disposed, so its values can be copied
            // into the new one.
            var currentSettings = Container.Resolve<IAppSettings>();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                // Polls every 100 ms until a page exists, then waits a further second before
                // tearing down.
                while (MainPage == null)
                {
                    await Task.Delay(100);
                }
                await Task.Delay(1000);
                // The log is closed before its container is disposed, and the replacement
                // container reuses the stored registrations.
                Container.Resolve<ILog>().Close();
                Container.Dispose();
                Container = Register.SetupDI(_platformRegistrations);
                var mapper = Container.Resolve<IMapper>();
                var newSettings = Container.Resolve<IAppSettings>();
                // AutoMapper copies the old settings onto the new container's settings instance.
                mapper.Map(currentSettings, newSettings);

                await MainPage.Navigation.PopToRootAsync();
                MainPage = AppContainerPage();
                // The login page receives false as its bool constructor argument, and the flow
                // direction follows the culture's right-to-left flag.
                MainPage = new NavigationPage((Page)Container.Resolve<ILoginPage>(new TypedParameter(typeof(bool), false)))
                {
                    FlowDirection = Container.Resolve<IResourceHelper>().GetCulture().TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
                };
            });
        }

        public async Task RestartApp()
        {
            // Dashboard subscriptions and the log are shut down, and navigation is popped to root,
            // before the platform restart.
            var dashboardView = Container.Resolve<IDashboardView>();
            dashboardView.Unsubscribe();

            var log = Container.Resolve<ILog>();
            log.Close();

            await MainPage.Navigation.PopToRootAsync();

            // The restart itself is delegated to the platform helper, cast to its Android
            // interface.
            var platform = Container.Resolve<IPlatformHelper>();

            (platform as IAndroidPlatformHelper).RestartApp();
        }

        private async void LoadAsync()
        {
            await LoadAppStyles();
        }

        private async Task LoadAppStyles()
        {
            // Queued before the style posts further down, so on the main thread the clear runs
            // first and the later Add calls don't meet styles left from an earlier load.
            Device.BeginInvokeOnMainThread(() =>
            {
                ResetNavBarStyle();
            });
            var appStyles = await Container.Resolve<IAppStylesRepository>().FetchAsync();
            // Branding applies only when styles were fetched, branding is enabled and a primary
            // colour is present; otherwise the grey bar, dark title and blue button defaults below
            // stay.
            var brandingEnabled = appStyles != null && appStyles.BrandingEnabled && appStyles.PrimaryColor != null;
            var barBackgroundColor = Color.FromHex("#ebeef2");
            var barTitleTextColor = Color.FromHex("555b65");
            var barButtonTextColor = Color.FromRgb(52, 152, 219);
            if(brandingEnabled)
            {
                barBackgroundColor = Color.FromHex(appStyles.PrimaryColor);
                // Title and button text both take the black or white contrasting colour that the
                // extension derives from the primary colour.
                barTitleTextColor = barButtonTextColor = appStyles.PrimaryColor.ContrastingBlackWhiteColor();
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                // Implicit style, so every CaltaliaNavigationPage and its subclasses pick up the
                // bar colours and branding flag without being given a key.
                Resources.Add(new Xamarin.Forms.Style(typeof(CaltaliaNavigationPage))
                {
                    ApplyToDerivedTypes = true,
                    Setters =
                    {
                        new Xamarin.Forms.Setter()
                        {
                            Property = NavigationPage.BarBackgroundColorProperty,
                            Value = barBackgroundColor,
                        },
                        new Xamarin.Forms.Setter()
                        {
                            Property = NavigationPage.BarTextColorProperty,
                            Value = barButtonTextColor,
                        },
                        new Xamarin.Forms.Setter()
                        {
                            Property = CaltaliaNavigationPage.TitleTextColorProperty,
                            Value = barTitleTextColor,
                        },
                        new Xamarin.Forms.Setter()
                        {
                            Property = CaltaliaNavigationPage.BrandingEnabledProperty,
                            Value = brandingEnabled,
                        }
                    }
                });
                // Page title colour is kept in step with the navigation bar's title colour.
                Resources.Add(new Xamarin.Forms.Style(typeof(CaltaliaPage))
                {
                    ApplyToDerivedTypes = true,
                    Setters =
                    {
                        new Xamarin.Forms.Setter()
                        {
                            Property = CaltaliaPage.TitleColorProperty,
                            Value = barTitleTextColor,
                        }
                    }
                });
            });
        }

        private void ResetNavBarStyle()
        {
            // Clears the whole application dictionary, including XAML-loaded resources, and then
            // restores only the code-defined defaults.
            Resources.Clear();
            SetDefaultStyles();
        }

        private void InitialiseDiAndUi()
        {
            Container = Register.SetupDI(_platformRegistrations);

            messagingHelper = Container.Resolve<IMessagingHelper>();

            var loggingHelper = Container.Resolve<ILoggingHelper>();
            loggingHelper.UpdateUserIdentity();

            //Anything that is async or concurrent shouldn't be done before the UI is loaded as it affects the splash screen!
            //...the splash screen will stay for 5+ seconds until its done
            //https://github.com/xamarin/xamarin-forms-samples/issues/851
            System.Threading.Tasks.Task.Run(async () =>
            {
                // Runs on a thread-pool thread, so every UI change from here is posted back with
                // BeginInvokeOnMainThread.
                var tokenRepo = Container.Resolve<ITokenRepository>();
                var token = await tokenRepo.FetchAsync();
                if (token == null)
                {
                    //look for public iOS token
                    var platform = Container.Resolve<IPlatformHelper>();
                    var identity = Container.Resolve<INamesAndIdentifiers>();
                    // When no token is stored, token data shared through the app group is read
                    // and, if present, turned into a token and saved.
                    var tokenDict = platform.GetNativeTokenData(identity.AppGroupId);
                    if (tokenDict != null)
                    {
                        token = new Domain.Token
                        {
                            UserGuid = tokenDict["UserGuid"],
                            Secret = tokenDict["Secret"],
                            BaseUrl = tokenDict["BaseUrl"],
                            SchoolName = tokenDict["SchoolName"],
                            InstallationId = tokenDict["InstallationID"],
                        };
                        await tokenRepo.SaveAsync(token); //stole a token from the parent app, so go ahead and save it
                    }
                }
                // A missing token or an empty secret sends the user to school-code entry instead
                // of the dashboard.
                if (token == null || String.IsNullOrEmpty(token.Secret))
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainPage = new CaltaliaNavigationPage((Page)Container.Resolve<ISchoolCodePage>());
                    });
                else
                {
                    var appSettings = Container.Resolve<IAppSettings>();
                    appSettings.BaseUrl = token.BaseUrl;
                    appSettings.SchoolName = token.SchoolName;
                    appSettings.InstallationId = token.InstallationId;
                    // Cookie string parsing, for example "a=1; b=x=y;" is trimmed to "a=1; b=x=y",
                    // split into "a=1" and " b=x=y", giving keys "a" and " b" (leading space kept)
                    // and values "1" and "x=y", because the second split stops after the first
                    // '='. A repeated key makes ToDictionary throw.
                    appSettings.Cookies = token.Cookies?.TrimEnd(';').Split(';').ToDictionary(item => item.Split('=')[0], item => item.Split(new[] { '=' }, 2)[1]);

                    Container.Resolve<ISyncManager>().Sync(); //being async, it will return right away

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The dashboard is wrapped in a navigation page whose flow direction
                        // follows the culture, in the same way as the login page.
                        MainPage = new CaltaliaNavigationPage((Page)Container.Resolve<IDashboardNavigatorPage>())
                        {
                            FlowDirection = Container.Resolve<IResourceHelper>().GetCulture().TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
                        };
                    });
                }
            });
        }

        private Page AppContainerPage()
        {
            // Placeholder page with a fixed blue background; it needs messagingHelper to be
            // already resolved.
            return new CaltaliaNavigationPage(
             new CaltaliaPage(messagingHelper)
                .BackgroundColor(Color.FromRgb(0x40, 0x78, 0xa9)));
        }

        private void SetDefaultStyles()
        {
            // Implicit style for Frame and subclasses that removes padding and shadow.
            Resources.Add(new Xamarin.Forms.Style(typeof(Frame))
            {
                ApplyToDerivedTypes = true,
                Setters =
                {
                    new Xamarin.Forms.Setter()
                    {
                        Property = Frame.PaddingProperty,
                        Value = new Thickness(0),
                    },
                    new Xamarin.Forms.Setter()
                    {
                        Property = Frame.HasShadowProperty,
                        Value = false,
                    }
                }
            });

            // Setup the default styles
            Resources.SetDefaultStyles();
        }

        /// <summary>
        /// The lifecycle hooks are empty; startup work happens in the constructor instead.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
