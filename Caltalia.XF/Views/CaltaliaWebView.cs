using Xamarin.Forms;

namespace Caltalia.XF.Views
{
    /// <summary>
    /// A web view whose platform renderer sends the app's own user agent when OverrideUserAgent
    /// is set.
    /// </summary>
    public class CaltaliaWebView : WebView
    {
        public static readonly BindableProperty OverrideUserAgentProperty = BindableProperty.Create(nameof(OverrideUserAgent), typeof(bool), typeof(CaltaliaWebView), false);

        public bool OverrideUserAgent
        {
            get => (bool)GetValue(OverrideUserAgentProperty);
            set => SetValue(OverrideUserAgentProperty, value);
        }
    }
}
