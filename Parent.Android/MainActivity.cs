/*
 * Starts the Android app: it sets up Xamarin.Forms and Essentials, hooks global exception logging,
 * and then shows either a privacy-policy consent app or the main Caltalia app. The main app is
 * loaded directly, or later through the LoadApp callback once consent is given. LoadApp supplies
 * the platform registrations for the Autofac container and resolves the logger. It also replays
 * any notification that SplashActivity left in its static field, checks Play Services and creates
 * the notification channel. Resuming after a pause triggers a sync once the main app is active.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Android;
using Android.App;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Autofac;
using Caltalia.Core;
using Caltalia.Core.Android.Helpers;
using Caltalia.Core.Android.Http;
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET;
using Caltalia.NET.Managers;
using Caltalia.NET.Pages;
using Caltalia.NET.ViewModels;
using Caltalia.XF.Android.Messaging;
using Parent.Android.Helpers;
using Sdk.Pendo.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace Parent.Android
{
    /// <summary>
    /// Handling screen-size and orientation changes itself means rotation keeps this activity and
    /// its loaded Forms app instead of recreating them.
    /// </summary>
    [Activity(Label = "Parent", Icon = "@mipmap/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        private static readonly string TAG = "MainActivity";
        /// <summary>
        /// Shared with other classes so notifications they post use the channel created in
        /// CreateNotificationChannel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;

        private string _message;
        private ILog _log;
        /// <summary>
        /// Set by OnPause and cleared by OnResume when it starts a sync.
        /// </summary>
        private bool _paused;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Layout resources are assigned before base.OnCreate so the Forms activity uses them
            // when it builds its chrome.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            // Until LoadApp sets _log, both handlers return without logging, for example while the
            // privacy policy is shown.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            Xamarin.Essentials.Platform.Init(this, savedInstanceState); // Make sure this line is after base.OnCreate

            // Forms must be initialised before either LoadApplication call below.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // PrivacyPolicyHelper reads the bundled policy, Assets/CaltaliaChinesePrivacyPolicy.htm, through this AssetManager.
            PrivacyPolicyHelper.AssetManager = Assets;

            // The consent screen is shown until settings.config holds the acceptance that PrivacyPolicyApp writes.
            string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "settings.config");
            bool policyAccepted = false;
            if (File.Exists(path))
            {
                string settings = File.ReadAllText(path);
                // The comparison is exact, so a file with any other text, including a trailing
                // newline, counts as not accepted.
                policyAccepted = settings == @"ChinesePrivacyPolicyAccepted=true";
            }
            if(!policyAccepted)
            {
                // LoadApp is passed as a callback, so the main app replaces the consent app only
                // when PrivacyPolicyApp invokes it.
                LoadApplication(new PrivacyPolicyApp(LoadApp));
            }
            else
            {
                LoadApp();
            }
        }

        private void LoadApp()
        {
            LoadApplication(new Caltalia.NET.App(PlatformRegistrations));
            // The logger is resolved through App.Instance, so it is available only after the App
            // above has been constructed.
            _log = App.Instance.Container.Resolve<ILog>();

            if (SplashActivity.Notification != null)
            {
                _log.I("SplashActivity notification detected");
                CaltaliaNotification caltaliaNotification = SplashActivity.Notification;
                // The static field is cleared before the alert runs, so the same notification is
                // handled only once.
                SplashActivity.Notification = null;
                Device.BeginInvokeOnMainThread(
                    async () =>
                    {
                        bool read = false;
                        // The alert waits one second and is then shown on App.Instance.MainPage.
                        await Task.Delay(1000);
                        switch (caltaliaNotification.Type)
                        {
                            case "message":
                            case "schoolPostMessage":
                            case "schoolPostMessages":
                                read = await App.Instance.MainPage.DisplayAlert("You have received a new message.", "", "View", "Close");
                                break;
                            case "recommendedBookmark":
                                read = await App.Instance.MainPage.DisplayAlert("You have received a new bookmark.", "", "View", "Close");
                                break;
                        }
                        // Notification types not matched above leave read false, so nothing is
                        // opened; choosing Close does the same.
                        if(read)
                        {
                            await CaltaliaMessagingService.OpenNotification(caltaliaNotification);
                        }
                    });
            }
            // The boolean result is not used here; the call only logs and may finish the activity.
            IsPlayServicesAvailable();
            CreateNotificationChannel();
               }

        protected override void OnPause()
        {
            base.OnPause();
            _paused = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The flag skips the OnResume that follows OnCreate, so a sync runs only when
            // returning from a pause, and only once the main app is loaded (not while the privacy
            // policy is shown).
            if (_paused && Application.Current is App)
            {
                // The flag is cleared so another sync needs another pause first.
                _paused = false;
                ISyncManager syncManager = App.Instance.Container.Resolve<ISyncManager>();
                syncManager.Sync();
            }

        }

        protected override void OnDestroy()
        {
            // The handlers are static events, so they are removed with the activity.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;
            base.OnDestroy();
        }

        private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            if (_log == null) return;
            _log.E(e.Exception);
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (_log == null) return;
            _log.E(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// A user-resolvable error is only logged, while an unresolvable one also finishes the
        /// activity. Both cases return false. It uses _log, so it relies on LoadApp having resolved
        /// it first.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    _log.I(GoogleApiAvailability.Instance.GetErrorString(resultCode));
                }
                else
                {
                    _log.I("This device is not supported");
                    Finish();
                }
                return false;
            }
            else
            {
                _log.I("Google Play Services is available.");
                return true;
            }
        }

        private void CreateNotificationChannel()
        {
            // NotificationChannel exists only from API level 26, so older devices skip channel
            // creation.
            if ((int)Build.VERSION.SdkInt < 26)
            {
                return;
            }
            var channel = new NotificationChannel(CHANNEL_ID, "FCM Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };
            var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            // Creating a channel with an existing ID does not add a second channel, so running
            // this on every LoadApp is harmless.
            notificationManager.CreateNotificationChannel(channel);
        }

        /// <summary>
        /// Handed to Caltalia.NET.App, it binds the Android implementations to their shared
        /// interfaces, each as one instance for the container's lifetime.
        /// </summary>
        private void PlatformRegistrations(ContainerBuilder builder)
        {
            builder.RegisterType<HttpHelper>().As<IHttpHelper>().SingleInstance();
            builder.RegisterType<PlatformHelper>().As<IPlatformHelper>().SingleInstance();
            builder.RegisterType<AppNamesAndIdentifiers>().As<INamesAndIdentifiers>().SingleInstance();
            builder.RegisterType<LoggingHelper>().As<ILoggingHelper>().SingleInstance();
            builder.RegisterType<FileViewer>().As<IFileViewer>().SingleInstance();
            builder.RegisterType<ParentDashboardView>().As<IDashboardView>().SingleInstance();
            builder.RegisterType<ParentToolbarModel>().As<IToolbarModel>().SingleInstance();
            builder.RegisterType<PendoHelper>().As<IPendoHelper>().SingleInstance();
            builder.RegisterType<PrivacyPolicyHelper>().As<IPrivacyPolicyHelper>().SingleInstance();

            //Pendo API Key
            Pendo.PendoInitParams pendoInitParams = null;    //Provide custom configuration options.
            // Pendo is initialised with this activity and null init parameters here, inside the
            // registration callback.
            Pendo.InitSDK(this, "YOUR_PENDO_APP_KEY",
                pendoInitParams);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Forwarding the result lets Xamarin.Essentials complete its pending permission
            // requests before the base handling runs.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
