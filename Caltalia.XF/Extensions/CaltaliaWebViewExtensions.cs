using Xamarin.Forms;
using Caltalia.XF.Views;
namespace Caltalia.XF.Extensions {
	/// <summary>
	/// Chainable OverrideUserAgent flag setter for CaltaliaWebView.
	/// </summary>
	public static class CaltaliaWebViewExtensions {
		public static T OverrideUserAgent<T>(this T d, bool v = true) where T : CaltaliaWebView { return d.With(a => { a.OverrideUserAgent = v; }); }
	}
}
