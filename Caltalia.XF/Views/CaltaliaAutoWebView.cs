using Xamarin.Forms;

namespace Caltalia.XF.Views
{
    /// <summary>
    /// A web view placed inside cells; its platform renderer may size it to its content.
    /// </summary>
    public class CaltaliaAutoWebView : WebView
    {
    }
}
