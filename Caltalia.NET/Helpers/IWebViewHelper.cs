/*
 * Opens a titled page from a partial or full URL through a navigation.
 */
using Xamarin.Forms;

namespace Caltalia.NET.Helpers
{
    public interface IWebViewHelper
    {
        void OpenCaltaliaWebpage(INavigation navigation, string title, string partOrFullUrl);
    }
}
