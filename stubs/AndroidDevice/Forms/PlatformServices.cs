// Stand-in for the Xamarin.Forms Android platform services: the main thread, the animation ticker, named sizes and opened addresses.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AndroidDevice;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    internal sealed class PlatformServices : IPlatformServices
    {
        private readonly MainLooper _looper;

        public PlatformServices(MainLooper looper)
        {
            _looper = looper;
        }

        public bool IsInvokeRequired => !MainLooper.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Light whatever the handset is set to, unlike Android, where night mode in the
        /// configuration gives Dark.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Always posted, even from the main thread, as Android's Handler.post does.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => _looper.Post(_ => action(), null);

        public Ticker CreateTicker() => new FrameTicker(_looper);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>
        /// Android's text sizes in sp.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return useOldSizes ? 18 : 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Every view measures 0 by 0 here, whereas the Android platform measures the view through
        /// its renderer.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        /// <summary>
        /// The URI is only recorded in Handset.OpenedUris; Android would start an activity to view
        /// it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Handset.OpenedUris.Enqueue(uri);

        // The interface's members that no job reaches (no URI image, Application.Properties
        // store, timer or quit).

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void QuitApplication() => throw new NotSupportedException();

        /// <summary>
        /// Throws here, unlike Android, which calls the callback on the main thread each interval
        /// until it returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();

        /// <summary>
        /// Signals the animations on the main thread every 16 ms while they run.
        /// </summary>
        private sealed class FrameTicker : Ticker
        {
            private readonly MainLooper _looper;
            private Timer _timer;
            private int _posted;

            public FrameTicker(MainLooper looper)
            {
                _looper = looper;
            }

            protected override void EnableTimer() => _timer ??= new Timer(_ => Tick(), null, 16, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }

            private void Tick()
            {
                if (_looper != MainLooper.Active)
                {
                    _timer?.Dispose();
                    return;
                }
                if (Interlocked.Exchange(ref _posted, 1) == 0)
                {
                    _looper.Post(_ =>
                    {
                        _posted = 0;
                        SendSignals(-1);
                    }, null);
                }
            }
        }
    }
}
