/*
 * Contract exposing an INavigation instance for pushing and popping pages.
 */
using Xamarin.Forms;

namespace Caltalia.XF.Helpers
{
    public interface INavigationHelper
    {
        INavigation CurrentNavigation { get; }
    }
}
