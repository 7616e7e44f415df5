/*
 * Chainable setters and bindings for an Entry: each applies one property through With and returns
 * the entry as its own type. Only the Text binding is two-way, so typing updates the source, while
 * the colour and return-command bindings use each property's default mode.
 */
using Xamarin.Forms;
using Caltalia.XF;
namespace Caltalia.XF.Extensions {
	public static class EntryExtensions {
		public static T IsReadOnly<T>(this T d, bool v) where T : Entry { return d.With(a => { a.IsReadOnly = v; }); }
		public static T Text<T>(this T d, string v) where T : Entry { return d.With(a => { a.Text = v; }); }
		public static T TextColor<T>(this T d, Color v) where T : Entry { return d.With(a => { a.TextColor = v; }); }
		public static T Placeholder<T>(this T d, string v) where T : Entry { return d.With(a => { a.Placeholder = v; }); }
		public static T PlaceholderColor<T>(this T d, Color v) where T : Entry { return d.With(a => { a.PlaceholderColor = v; }); }
		public static T FontSize<T>(this T d, double v) where T : Entry { return d.With(a => { a.FontSize = v; }); }
		/// <summary>
		/// Resolves the named size as for a Label, not an Entry, so NamedSize.Large yields the same
		/// number a Label would get on this platform.
		/// </summary>
		public static T FontSize<T>(this T d, NamedSize v) where T : Entry { return d.With(a => { a.FontSize = Device.GetNamedSize(v, typeof(Label)); }); }
		public static T FontFamily<T>(this T d, string v) where T : Entry { return d.With(a => { a.FontFamily = v; }); }
		public static T FontAttributes<T>(this T d, FontAttributes v) where T : Entry { return d.With(a => { a.FontAttributes = v; }); }
		public static T Keyboard<T>(this T d, Keyboard v) where T : Entry { return d.With(a => { a.Keyboard = v; }); }
		/// <summary>
		/// Builds a custom keyboard from combined flags, e.g. KeyboardFlags.CapitalizeSentence |
		/// KeyboardFlags.Spellcheck, replacing any keyboard set earlier.
		/// </summary>
		public static T Keyboard<T>(this T d, KeyboardFlags v) where T : Entry { return d.With(a => { a.Keyboard = Xamarin.Forms.Keyboard.Create(v); }); }
		public static T TextBinding<T>(this T d, string name, IValueConverter converter = null) where T : Entry { return d.With(a => { BindableObjectExtensions.SetBinding(a, Entry.TextProperty, name, Xamarin.Forms.BindingMode.TwoWay, converter); }); }
		public static T TextColorBinding<T>(this T d, string name, IValueConverter converter = null) where T : Entry { return d.With(a => { BindableObjectExtensions.SetBinding(a, Entry.TextColorProperty, name, Xamarin.Forms.BindingMode.Default, converter); }); }
		public static T PlaceholderColorBinding<T>(this T d, string name, IValueConverter converter = null) where T : Entry { return d.With(a => { BindableObjectExtensions.SetBinding(a, Entry.PlaceholderColorProperty, name, Xamarin.Forms.BindingMode.Default, converter); }); }
		/// <summary>
		/// The command is bound here, not invoked; the entry runs it when the user presses return.
		/// </summary>
		public static T ReturnCommandBinding<T>(this T d, string name, IValueConverter converter = null) where T : Entry { return d.With(a => { BindableObjectExtensions.SetBinding(a, Entry.ReturnCommandProperty, name, Xamarin.Forms.BindingMode.Default, converter); }); }
	}

}
