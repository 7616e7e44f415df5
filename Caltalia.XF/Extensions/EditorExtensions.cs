/*
 * Chainable setters for an Editor's text, given directly or bound.
 */
using Xamarin.Forms;
using Caltalia.XF;
namespace Caltalia.XF.Extensions {
	public static class EditorExtensions {
		public static T Text<T>(this T d, string v) where T : Editor { return d.With(a => { a.Text = v; }); }
		/// <summary>
		/// Two-way, so what the user types is written back to the bound path.
		/// </summary>
		public static T TextBinding<T>(this T d, string name, IValueConverter converter = null) where T : Editor { return d.With(a => { BindableObjectExtensions.SetBinding(a, Editor.TextProperty, name, Xamarin.Forms.BindingMode.TwoWay, converter); }); }
	}
}
