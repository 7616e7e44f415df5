// Stand-in for the Android handset itself: what the user does to it, its settings, and what it records.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace AndroidDevice
{
    /// <summary>
    /// The handset the app runs on. Everything the app does on its main thread happens on one
    /// thread here; Run and WaitUntil rethrow what crashed there.
    /// </summary>
    public static class Handset
    {
        internal static readonly TimeSpan RunTimeout = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Runs the action on the main thread and waits until the main thread is idle.
        /// </summary>
        public static void Run(Action action) => MainLooper.Invoke(action, RunTimeout);

        public static T Run<T>(Func<T> func)
        {
            T result = default;
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Evaluates the condition on the main thread until it is true (true) or the time is up
        /// (false).
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!Run(condition))
            {
                if (DateTime.UtcNow >= end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        // The app's activities.

        public static Activity CurrentActivity => Activities.Current;

        /// <summary>
        /// Starts the activity as the launcher does: created with the intent, started, resumed.
        /// The app's threads run in the phone's Locale.
        /// </summary>
        public static T Launch<T>(Intent intent = null) where T : Activity, new()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = Locale;
            return Run(() =>
            {
                var activity = new T();
                Activities.Start(activity, intent);
                return activity;
            });
        }

        /// <summary>
        /// The app goes to the background (OnPause, OnStop).
        /// </summary>
        public static void Pause() => Run(Activities.Pause);

        /// <summary>
        /// The app comes back (OnRestart, OnStart, OnResume).
        /// </summary>
        public static void Resume() => Run(Activities.Resume);

        /// <summary>
        /// The system sends the app (its assembly) a broadcast: each receiver class whose intent
        /// filter names the action, and no data scheme (the intent has no data), gets it in
        /// OnReceive of a new instance, on the main thread, with the application context.
        /// </summary>
        public static void Broadcast(Assembly app, Intent intent) => Run(() =>
        {
            var receivers = app.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action) && f.DataScheme == null));
            foreach (var type in receivers)
            {
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Android.App.Application.Context, intent);
            }
        });

        /// <summary>
        /// The back button: cancels an open dialog, else goes to the activity (the page shown
        /// first; with nothing handling it, the app goes to the background).
        /// </summary>
        public static void Back() => Run(() =>
        {
            if (!Dialog.Cancel())
            {
                Activities.Current?.OnBackPressed();
            }
        });

        /// <summary>
        /// The process ends: its activities are stopped and destroyed, its queued work dropped,
        /// Application.Current and the MessagingCenter cleared. The device keeps its settings,
        /// cookies, preferences and records; a later Launch starts a new process.
        /// </summary>
        public static void Quit()
        {
            try
            {
                Run(Activities.EndAll);
            }
            finally
            {
                Run(() =>
                {
                    Screen.Clear();
                    Application.Current = null;
                });
                MainLooper.NewProcess();
                Dialog.Clear();
                Xamarin.Forms.Forms.Reset();
                Ticker.SetDefault(null);
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
        }

        // The screen.

        /// <summary>
        /// The page shown: the top modal page, else the MainPage, followed through
        /// NavigationPage.CurrentPage, TabbedPage.CurrentPage and FlyoutPage.Detail.
        /// </summary>
        public static Page VisiblePage => Run(() =>
        {
            var pages = Screen.ShownPages(Application.Current);
            return pages.Count == 0 ? null : pages[pages.Count - 1];
        });

        /// <summary>
        /// The open dialogs, the oldest first.
        /// </summary>
        public static IReadOnlyList<Dialog> Dialogs => Dialog.Open;

        /// <summary>
        /// The oldest open dialog, or null.
        /// </summary>
        public static Dialog Dialog
        {
            get
            {
                var open = Dialog.Open;
                return open.Count == 0 ? null : open[0];
            }
        }

        /// <summary>
        /// Answers the oldest open dialog with one of its choices.
        /// </summary>
        public static void Answer(string choice) => Run(() => Dialog.Answer(choice));

        /// <summary>
        /// What the WebView shows.
        /// </summary>
        public static Browser Browser(WebView webView) => Run(() => AndroidDevice.Browser.For(webView));

        // The network.

        /// <summary>
        /// The phone's proxy setting: HttpClient.DefaultProxy.
        /// </summary>
        public static void SetProxy(Uri proxy) => HttpClient.DefaultProxy = new WebProxy(proxy);

        /// <summary>
        /// Installs a user CA: the certificate is added to the current user's root store.
        /// </summary>
        public static void TrustCertificate(X509Certificate2 certificate)
        {
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
            }
        }

        public static bool Online { get; set; } = true;

        // The device's state, which tests may set.

        /// <summary>
        /// The screen's size in dp (Device.Info.ScaledScreenSize): 1080 x 2400 px at 2.625 px a dp.
        /// The pages shown are laid out at it when they change.
        /// </summary>
        public static Size ScreenSize { get; set; } = new Size(1080 / 2.625, 2400 / 2.625);

        /// <summary>
        /// The device's Firebase push token.
        /// </summary>
        public static string FirebaseToken { get; set; } = "fake-fcm-token:APA91bHandset0000000000000000";

        public static string AndroidId { get; set; } = "3f2a9c7e5b1d4068";

        /// <summary>
        /// The phone's language and region.
        /// </summary>
        public static CultureInfo Locale { get; set; } = CultureInfo.GetCultureInfo("en-GB");

        /// <summary>
        /// The MIME types some installed app opens.
        /// </summary>
        public static ISet<string> OpenableMimeTypes { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "application/pdf", "image/jpeg", "image/png", "image/gif", "text/plain", "text/html", "video/mp4", "audio/mpeg",
        };

        public static bool HasMailApp { get; set; } = true;

        // What the device recorded, in order.

        public static ConcurrentQueue<string> Toasts { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// The notification channels by id.
        /// </summary>
        public static ConcurrentDictionary<string, NotificationChannel> NotificationChannels { get; } = new ConcurrentDictionary<string, NotificationChannel>();

        /// <summary>
        /// Each wake lock taken (Acquired true) and released (false), by tag.
        /// </summary>
        public static ConcurrentQueue<(string Tag, bool Acquired)> WakeLocks { get; } = new ConcurrentQueue<(string, bool)>();

        /// <summary>
        /// The intents whose activity was looked up (Intent.ResolveActivity).
        /// </summary>
        public static ConcurrentQueue<Intent> ResolvedIntents { get; } = new ConcurrentQueue<Intent>();

        /// <summary>
        /// The URIs opened (Device.OpenUri, Launcher).
        /// </summary>
        public static ConcurrentQueue<Uri> OpenedUris { get; } = new ConcurrentQueue<Uri>();

        /// <summary>
        /// The paths of the files opened in another app (Launcher).
        /// </summary>
        public static ConcurrentQueue<string> OpenedFiles { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// The e-mails handed to the mail app, with the paths of their attachments.
        /// </summary>
        public static ConcurrentQueue<(IReadOnlyList<string> To, string Subject, string Body, IReadOnlyList<string> Attachments)> Emails { get; }
            = new ConcurrentQueue<(IReadOnlyList<string>, string, string, IReadOnlyList<string>)>();

        /// <summary>
        /// The app key given to Pendo.InitSDK.
        /// </summary>
        public static string PendoKey { get; set; }

        /// <summary>
        /// Each Pendo.SwitchVisitor call.
        /// </summary>
        public static ConcurrentQueue<(string VisitorId, string AccountId, IDictionary<string, Java.Lang.Object> VisitorData, IDictionary<string, Java.Lang.Object> AccountData)> PendoVisitors { get; }
            = new ConcurrentQueue<(string, string, IDictionary<string, Java.Lang.Object>, IDictionary<string, Java.Lang.Object>)>();
    }
}
