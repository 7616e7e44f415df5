using Xamarin.Forms;

namespace Caltalia.XF.Helpers
{
    /// <summary>
    /// The navigation of the application's main page, which changes when MainPage is replaced.
    /// </summary>
    public class NavigationHelper : INavigationHelper
    {
        public INavigation CurrentNavigation => Application.Current.MainPage.Navigation;
    }
}
