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
        None = 1,
        Internet = 4
    }
}
