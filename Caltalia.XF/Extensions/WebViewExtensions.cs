/*
 * Fluent extension methods for WebView that set Source, attach a Navigated handler or bind Source.
 * Each one applies its change through With on the element and returns the element typed as T for
 * chaining.
 */
using Caltalia.Core;
using Xamarin.Forms;

namespace Caltalia.XF.Extensions
{
    public static class WebViewExtensions
    {
        #region Events.
        /// <summary>
        /// Set the Source.
        /// </summary>
        public static T Source<T>(this T d, WebViewSource v) where T : WebView => d.With(a => {
            a.Source = v;
        });

        /// <summary>
        /// Add a Navigated event handler.
        /// </summary>
        public static T AddNavigated<T>(this T d, System.Action v) where T : WebView => d.With(a => {
			// The handler discards the sender and event arguments, and each call adds another
			// subscription.
			a.Navigated += (o, e) => v();
        });
        #endregion

        #region Bindings.

        /// <summary>
        /// Binding for Source.
        /// </summary>
        public static T SourceBinding<T>(this T d, string name, IValueConverter converter = null) where T : WebView => d.With(a => {
            // BindingMode.Default lets the Source property decide the binding direction.
            a.SetBinding(WebView.SourceProperty, name, BindingMode.Default, converter);
        });
        #endregion
    }
}
