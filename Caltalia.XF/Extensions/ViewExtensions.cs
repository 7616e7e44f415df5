/*
 * Fluent helpers for any Xamarin.Forms View: layout options, margin overloads that build a
 * Thickness, and gesture recognizers. Each passes a lambda to With and returns T, so the concrete
 * type survives chaining; a Label stays a Label for later Label-only calls.
 */
using System;
using Caltalia.XF.Extensions;
using Xamarin.Forms;
using Fx = Xamarin.Forms;

namespace Caltalia.XF.Extensions {
    public static class ViewExtensions
    {
        public static T VerticalOptions<T>(this T d, Fx.LayoutOptions v) where T : Fx.View => d.With(a => a.VerticalOptions = v);
        public static T HorizontalOptions<T>(this T d, Fx.LayoutOptions v) where T : Fx.View => d.With(a => a.HorizontalOptions = v);
        public static T Margin<T>(this T d, Fx.Thickness v) where T : Fx.View => d.With(a => a.Margin = v);
        /// <summary>
        /// Same value on all four sides: Margin(8) gives 8, 8, 8, 8.
        /// </summary>
        public static T Margin<T>(this T d, double uniformSize) where T : View => d.With(a => a.Margin = new Fx.Thickness(uniformSize));
        /// <summary>
        /// Horizontal goes to left and right, vertical to top and bottom: Margin(8, 4) gives left
        /// 8, top 4, right 8, bottom 4.
        /// </summary>
        public static T Margin<T>(this T d, double horizontalSize, double verticalSize) where T : View => d.With(a => a.Margin = new Fx.Thickness(horizontalSize, verticalSize));
        public static T Margin<T>(this T d, double left, double top, double right, double bottom) where T : View => d.With(a => a.Margin = new Fx.Thickness(left, top, right, bottom));
        /// <summary>
        /// Appends, so each call adds another recognizer and earlier ones stay in the list.
        /// </summary>
        public static T AddGestureRecognizer<T>(this T d, Fx.IGestureRecognizer v) where T : Fx.View => d.With(a => a.GestureRecognizers.Add(v));
        public static T AddTapGestureRecognizer<T>(this T d, Action v) where T : Fx.View => d.With(a => a.GestureRecognizers.Add(new Fx.TapGestureRecognizer() { Command = new Command(v) }));
        /// <summary>
        /// The callback receives the lambda's parameter _ captured in the closure, typed as T.
        /// </summary>
        public static T AddTapGestureRecognizer<T>(this T d, Action<T> v) where T : Fx.View => d.With(_ => _.GestureRecognizers.Add(new Fx.TapGestureRecognizer() { Command = new Command(() => v(_)) }));
    }
}
