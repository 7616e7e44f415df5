using Xamarin.Forms;
using Caltalia.XF.Views;
namespace Caltalia.XF.Extensions {
	/// <summary>
	/// Chainable tint colour setter for CaltaliaImage.
	/// </summary>
	public static class CaltaliaImageExtensions {
		public static T TintColor<T>(this T d, Color c) where T : CaltaliaImage { return d.With(a => { a.TintColor = c; }); }
	}
}
