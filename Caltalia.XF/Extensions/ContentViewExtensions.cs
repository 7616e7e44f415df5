/*
 * Chainable setters for a ContentView's Content, either as a fixed view or as a binding.
 */
using Xamarin.Forms;
using Caltalia.XF;
namespace Caltalia.XF.Extensions {
	public static class ContentViewExtensions {
		public static T Content<T>(this T d, View v) where T : ContentView { return d.With(a => { a.Content = v; }); }
		/// <summary>
		/// Uses the property's default binding mode, with the optional converter applied to the
		/// bound value.
		/// </summary>
		public static T ContentBinding<T>(this T d, string name, IValueConverter converter = null) where T : ContentView { return d.With(a => { BindableObjectExtensions.SetBinding(a, ContentView.ContentProperty, name, Xamarin.Forms.BindingMode.Default, converter); }); }
	}
}
