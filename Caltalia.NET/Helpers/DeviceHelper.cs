/*
 * Picks one of three per-platform values by the runtime platform.
 */
using Xamarin.Forms;

namespace Caltalia.NET.Helpers
{
    public static class DeviceHelper
    {
        public static T On<T>(T ios, T android, T uwp)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return ios;
                case Device.Android:
                    return android;
                case Device.UWP:
                    return uwp;
                // Any other platform falls back to the iOS value.
                default: return ios;
            }
        }
    }
}
