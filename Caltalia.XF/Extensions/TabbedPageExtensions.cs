/*
 * Fluent helpers for TabbedPage bar and tab colors in two forms. The first four assign a fixed
 * Color. The other four call SetBinding on the matching bindable property with a path, so the
 * color follows the page's BindingContext. Each returns T for chaining.
 */
using Caltalia.XF.Extensions;
using Xamarin.Forms;
using Fx = Xamarin.Forms;

namespace Caltalia.XF.Extensions {
    public static class TabbedPageExtensions
    {
        public static T BarBackgroundColor<T>(this T d, Fx.Color v) where T : Fx.TabbedPage => d.With(a => a.BarBackgroundColor = v);
        public static T BarTextColor<T>(this T d, Fx.Color v) where T : Fx.TabbedPage => d.With(a => a.BarTextColor = v);
        public static T SelectedTabColor<T>(this T d, Fx.Color v) where T : Fx.TabbedPage => d.With(a => a.SelectedTabColor = v);
        public static T UnselectedTabColor<T>(this T d, Fx.Color v) where T : Fx.TabbedPage => d.With(a => a.UnselectedTabColor = v);

        /// <summary>
        /// The name is a binding path resolved against the BindingContext; binding a property that
        /// is already bound replaces the earlier binding rather than adding a second.
        /// </summary>
        public static T BarBackgroundColorBinding<T>(this T d, string name) where T : Fx.TabbedPage => d.With(a => a.SetBinding(Fx.TabbedPage.BarBackgroundColorProperty, name));
        public static T BarTextColorBinding<T>(this T d, string name) where T : Fx.TabbedPage => d.With(a => a.SetBinding(Fx.TabbedPage.BarTextColorProperty, name));
        public static T SelectedTabColorBinding<T>(this T d, string name) where T : Fx.TabbedPage => d.With(a => a.SetBinding(Fx.TabbedPage.SelectedTabColorProperty, name));
        public static T UnselectedTabColorBinding<T>(this T d, string name) where T : Fx.TabbedPage => d.With(a => a.SetBinding(Fx.TabbedPage.UnselectedTabColorProperty, name));
    }
}
