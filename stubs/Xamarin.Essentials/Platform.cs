// Stand-in for Xamarin.Essentials Platform (Android only): the current activity is the handset's top activity.
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidDevice;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity => Handset.CurrentActivity;

        /// <summary>
        /// The handset tracks its activities itself, so there is nothing to register.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        /// <summary>
        /// Nothing here asks for a permission, so no request waits for a result.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
