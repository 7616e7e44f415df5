/*
 * Chainable setters and binding helpers for Label and its subclasses. Each one changes the label
 * through With and returns it typed as the caller's T, so a subclass keeps its own members
 * available further along the chain. Binding helpers attach a binding by path to the label's
 * binding context, optionally through a converter.
 */
using Xamarin.Forms;


namespace Caltalia.XF.Extensions
{
	public static class LabelExtensions
	{
		public static T Text<T>(this T d, string v) where T : Label => d.With(a => a.Text = v);
		public static T FontSize<T>(this T d, double v) where T : Label => d.With(a => a.FontSize = v);
		/// <summary>
		/// The named size becomes a number once, at call time, through Device.GetNamedSize for
		/// Label, so the stored FontSize is a plain double afterwards.
		/// </summary>
		public static T FontSize<T>(this T d, NamedSize v) where T : Label => d.With(a => a.FontSize = Device.GetNamedSize(v, typeof(Label)));
		public static T FontFamily<T>(this T d, string v) where T : Label => d.With(a => a.FontFamily = v);
		public static T FontAttributes<T>(this T d, FontAttributes v) where T : Label => d.With(a => a.FontAttributes = v);
		public static T LineBreakMode<T>(this T d, LineBreakMode v) where T : Label => d.With(a => a.LineBreakMode = v);
		public static T LineHeight<T>(this T d, double v) where T : Label => d.With(a => a.LineHeight = v);
		public static T TextColor<T>(this T d, Color v) where T : Label => d.With(a => a.TextColor = v);
		public static T FormattedText<T>(this T d, FormattedString v) where T : Label => d.With(a => a.FormattedText = v);
		public static T MaxLines<T>(this T d, int v) where T : Label => d.With(a => a.MaxLines = v);
		public static T HorizontalTextAlignment<T>(this T d, TextAlignment v) where T : Label => d.With(a => a.HorizontalTextAlignment = v);
		public static T VerticalTextAlignment<T>(this T d, TextAlignment v) where T : Label => d.With(a => a.VerticalTextAlignment = v);

		/// <summary>
		/// Only the path and converter are passed, so the binding uses the target property's
		/// default mode; with a null converter the source value is applied unconverted.
		/// </summary>
		public static T FontAttributesBinding<T>(this T d, string name, IValueConverter converter = null) where T : Label => d.With(a => a.SetBinding(Label.FontAttributesProperty, name, converter: converter));
		public static T FormattedTextBinding<T>(this T d, string name, IValueConverter converter = null) where T : Label => d.With(a => a.SetBinding(Label.FormattedTextProperty, name, converter: converter));
		public static T TextBinding<T>(this T d, string name, IValueConverter converter = null) where T : Label => d.With(a => a.SetBinding(Label.TextProperty, name, converter: converter));
		public static T TextColorBinding<T>(this T d, string name, IValueConverter converter = null) where T : Label => d.With(a => a.SetBinding(Label.TextColorProperty, name, converter: converter));
	}
}
