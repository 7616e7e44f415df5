/*
 * Chainable helpers that set or bind an Image's source and aspect, returning the same image each
 * time.
 */
using Xamarin.Forms;


namespace Caltalia.XF.Extensions
{
	public static class ImageExtensions
    {
        public static T Source<T>(this T d, ImageSource v) where T : Image => d.With(a => a.Source = v);
		/// <summary>
		/// The string is loaded as a file path through ImageSource.FromFile.
		/// </summary>
		public static T Source<T>(this T d, string v) where T : Image => d.With(a => a.Source = ImageSource.FromFile(v));

		public static T Aspect<T>(this T d, Aspect v) where T : Image => d.With(a => a.Aspect = v);

		public static T SourceBinding<T>(this T d, string name, IValueConverter converter = null) where T : Image => d.With(a => a.SetBinding(Image.SourceProperty, name, converter: converter));
    }
}
