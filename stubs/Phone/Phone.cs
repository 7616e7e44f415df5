// The phone example: does the phone's part for the app (its settings, starting the app, what the user does) and no more.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Webkit;
using AndroidDevice;
using Parent.Android;
using Stubs.School;

namespace Stubs.Phone
{
    /// <summary>
    /// A phone with the app installed: its own data folder, the proxy and CA of the school server
    /// stand-in (one it starts, or one already running), and the user's hands.
    /// </summary>
    public sealed class Phone : IAsyncDisposable
    {
        private X509Certificate2 _trusted;
        private bool _ownsDataFolder;
        private string _previousDataHome;
        private IWebProxy _previousProxy;

        private Phone(SchoolServer server, string dataFolder)
        {
            Server = server;
            DataFolder = dataFolder;
            Screen = new PhoneScreen();
        }

        /// <summary>The server stand-in this phone started, or null when it uses a running one.</summary>
        public SchoolServer Server { get; }

        /// <summary>The app's data folder (LocalApplicationData).</summary>
        public string DataFolder { get; }

        public PhoneScreen Screen { get; }

        /// <summary>
        /// Gives the app its data folder and the phone its network settings: the proxy and
        /// certificate of a running server stand-in, else of one started here.
        /// </summary>
        public static async Task<Phone> StartAsync(string dataFolder = null, Uri proxy = null, string certificatePem = null)
        {
            var ownsDataFolder = dataFolder == null;
            dataFolder ??= Directory.CreateTempSubdirectory("caltalia-phone-").FullName;
            Directory.CreateDirectory(dataFolder);
            var previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // LocalApplicationData is $XDG_DATA_HOME on Linux: settings.config, the database and the log live there.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);

            SchoolServer server = null;
            X509Certificate2 certificate;
            if (proxy == null)
            {
                server = new SchoolServer();
                await server.StartAsync();
                proxy = server.ProxyUri;
                certificate = server.Certificate;
            }
            else
            {
                certificate = X509Certificate2.CreateFromPem(File.ReadAllText(certificatePem));
            }
            var phone = new Phone(server, dataFolder) { _ownsDataFolder = ownsDataFolder, _previousDataHome = previousDataHome, _previousProxy = HttpClient.DefaultProxy };
            // A phone of its own: no cookies from an earlier one.
            CookieManager.Instance.RemoveAllCookie();
            Handset.SetProxy(proxy);
            Handset.TrustCertificate(certificate);
            phone._trusted = certificate;
            Handset.Online = true;
            return phone;
        }

        /// <summary>Taps the app's icon: Android starts MainActivity.</summary>
        public void Launch()
        {
            Handset.Launch<MainActivity>();
            Screen.Settle();
        }

        /// <summary>
        /// Taps a push notification: Android starts the launch activity with the notification's
        /// data (type, and the publication id or bookmark guid).
        /// </summary>
        public void TapNotification(string type, string id = null)
        {
            var intent = new Intent(Application.Context, typeof(SplashActivity));
            intent.PutExtra("type", type);
            if (id != null)
            {
                intent.PutExtra(type == "recommendedBookmark" ? "bookmarkGuid" : "publicationId", id);
            }
            Handset.Launch<SplashActivity>(intent);
            Screen.Settle();
        }

        /// <summary>The system sends the installed app a broadcast with the action.</summary>
        public void Broadcast(string action) => Handset.Broadcast(typeof(MainActivity).Assembly, new Intent(action));

        public void Pause() => Handset.Pause();

        public void Resume()
        {
            Handset.Resume();
            Screen.Settle();
        }

        /// <summary>The app's process ends (swiped away); Launch starts it again.</summary>
        public void Quit() => Handset.Quit();

        /// <summary>
        /// Ends the app, then leaves the machine as it was, even when ending the app fails.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            try
            {
                if (Handset.CurrentActivity != null)
                {
                    Handset.Quit();
                }
            }
            finally
            {
                HttpClient.DefaultProxy = _previousProxy;
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previousDataHome);
                using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
                {
                    store.Open(OpenFlags.ReadWrite);
                    store.Remove(_trusted);
                }
                if (Server != null)
                {
                    await Server.StopAsync();
                }
                if (_ownsDataFolder)
                {
                    Directory.Delete(DataFolder, true);
                }
            }
        }
    }
}
