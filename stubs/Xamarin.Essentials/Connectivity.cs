// Stand-in for Xamarin.Essentials Connectivity on the device: internet while the handset is online (Handset.Online), else none.
using AndroidDevice;

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Handset.Online ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }
}
