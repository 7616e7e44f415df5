/*
 * Chainable helpers for a layout's padding, clipping and child list, each returning the same
 * layout so setup can be written as one expression.
 */
using Caltalia;
using Xamarin.Forms;


namespace Caltalia.XF.Extensions { 
public static class LayoutExtensions {

    public static T Padding<T>(this T d, Thickness v) where T : Layout => d.With(a => a.Padding = v);
    /// <summary>
    /// The single value applies to all four sides.
    /// </summary>
    public static T Padding<T>(this T d, double uniformSize) where T : Layout => d.With(a => a.Padding = new Thickness(uniformSize));
    /// <summary>
    /// Horizontal fills left and right and vertical fills top and bottom: Padding(10, 5) gives left
    /// 10, top 5, right 10, bottom 5.
    /// </summary>
    public static T Padding<T>(this T d, double horizontal, double vertical) where T : Layout => d.With(a => a.Padding = new Thickness(horizontal, vertical));
    public static T Padding<T>(this T d, double left, double top, double right, double bottom) where T : Layout => d.With(a => a.Padding = new Thickness(left, top, right, bottom));
    public static T IsClippedToBounds<T>(this T d, bool v) where T : Layout => d.With(a => a.IsClippedToBounds = v);

    /// <summary>
    /// Only layouts whose children are Views qualify; the children are appended in order after
    /// any existing ones.
    /// </summary>
    public static T AddChild<T>(this T d, params View[] v) where T : Layout<View> => d.With(a => { foreach (var view in v) a.Children.Add(view); });

}
}
