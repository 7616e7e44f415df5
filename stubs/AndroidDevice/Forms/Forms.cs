// Stand-in for Xamarin.Forms.Forms of the Android platform: Init installs the platform on the handset.
using Android.Content;
using Android.OS;
using AndroidDevice;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static bool s_initialized;

        /// <summary>
        /// Installs the platform services with the handset's main thread, the phone's screen,
        /// idiom and flow direction, the system styles and the dialogs. Once per process: a later
        /// activity's call changes nothing.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            if (s_initialized)
            {
                return;
            }
            s_initialized = true;
            Device.PlatformServices = new PlatformServices(MainLooper.Active);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Dialog.Listen();
        }

        /// <summary>
        /// The process ended: the next Init installs the platform again.
        /// </summary>
        internal static void Reset() => s_initialized = false;
    }
}
