/*
 * Adds fluent setters for layout options, margin and gesture recognizers on a View-derived target.
 * Each setter wraps its assignment in a lambda for the inherited With and returns TBuilder so that
 * calls chain. The Margin overloads map to the Thickness constructors: one value sets all sides,
 * two set horizontal and vertical, and four set left, top, right and bottom.
 */
using Xamarin.Forms;

namespace Caltalia.XF.Builders
{
    public class ViewBuilder<TBuilder, TObject> : VisualElementBuilder<TBuilder, TObject> where TBuilder : ViewBuilder<TBuilder, TObject> where TObject : View
    {
        public TBuilder VerticalOptions(LayoutOptions v) => With(a => { a.VerticalOptions = v; });
        public TBuilder HorizontalOptions(LayoutOptions v) => With(a => { a.HorizontalOptions = v; });
        public TBuilder Margin(Thickness v) => With(a => { a.Margin = v; });
        public TBuilder Margin(double uniformSize) => With(a => { a.Margin = new Thickness(uniformSize); });
        public TBuilder Margin(double horizontalSize, double verticalSize) => With(a => { a.Margin = new Thickness(horizontalSize, verticalSize); });
        public TBuilder Margin(double left, double top, double right, double bottom) => With(a => { a.Margin = new Thickness(left, top, right, bottom); });
        public TBuilder AddGestureRecognizer(IGestureRecognizer v) => With(a => { a.GestureRecognizers.Add(v); });
        /// <summary>
        /// The action is wrapped in a Command so that a tap runs it, and each call adds another
        /// recognizer rather than replacing an existing one.
        /// </summary>
        public TBuilder AddTapGestureRecognizer(System.Action v) => With(a => { a.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(v) }); });
    }
}
