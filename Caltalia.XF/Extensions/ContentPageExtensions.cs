/*
 * Chainable setter that assigns a ContentPage's Content and returns the page.
 */
using Xamarin.Forms;
using Caltalia.XF;
namespace Caltalia.XF.Extensions {
	public static class ContentPageExtensions {
		public static T Content<T>(this T d, View v) where T : ContentPage { return d.With(a => { a.Content = v; }); }
	}
}
