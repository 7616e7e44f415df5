/*
 * Fluent setters for StackLayout spacing and orientation, each returning T; calling Spacing with
 * no argument sets spacing to zero.
 */
using Caltalia.XF.Extensions;
using Xamarin.Forms;
using Fx = Xamarin.Forms;

namespace Caltalia.XF.Extensions
{
    public static class StackLayoutExtensions
    {
        public static T Spacing<T>(this T d, double v = 0) where T : StackLayout => d.With(a => a.Spacing = v);
        public static T Orientation<T>(this T d, Fx.StackOrientation v) where T : StackLayout => d.With(a => a.Orientation = v);
    }
}
