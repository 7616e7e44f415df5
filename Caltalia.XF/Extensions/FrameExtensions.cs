/*
 * Chainable setters for a Frame's shadow, corner radius and border colour, the colour also
 * available as a binding.
 */
using Xamarin.Forms;
using Caltalia.XF;
namespace Caltalia.XF.Extensions {
	public static class FrameExtensions {
		public static T HasShadow<T>(this T d, bool v) where T : Frame { return d.With(a => { a.HasShadow = v; }); }
		public static T CornerRadius<T>(this T d, float v) where T : Frame { return d.With(a => { a.CornerRadius = v; }); }
		public static T BorderColor<T>(this T d, Color v) where T : Frame { return d.With(a => { a.BorderColor = v; }); }
		public static T BorderColorBinding<T>(this T d, Color v) where T : Frame { return d.With(a => { a.BorderColor = v; }); }
		/// <summary>
		/// Default binding mode; the bound value, after the optional converter, must be a Color.
		/// </summary>
		public static T BorderColorBinding<T>(this T d, string name, IValueConverter converter = null) where T : Frame { return d.With(a => { BindableObjectExtensions.SetBinding(a, Frame.BorderColorProperty, name, Xamarin.Forms.BindingMode.Default, converter); }); }
	}
}
