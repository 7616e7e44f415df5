/*
 * Fluent helpers for ViewCell: AddContextAction appends one MenuItem per call, while View and
 * Height overwrite the cell's content and height; each returns T.
 */
using Caltalia.XF.Extensions;
using Xamarin.Forms;
using Fx = Xamarin.Forms;

namespace Caltalia.XF.Extensions {
    public static class ViewCellExtensions
    {
        public static T AddContextAction<T>(this T d, Fx.MenuItem contextAction) where T : Fx.ViewCell => d.With(a => a.ContextActions.Add(contextAction));
        public static T View<T>(this T d, View v) where T : Fx.ViewCell => d.With(a => a.View = v);
        public static T Height<T>(this T d, double v) where T : Fx.ViewCell => d.With(a => a.Height = v);
    }
}
