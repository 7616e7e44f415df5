/*
 * Fluent setters for Xamarin.Forms Span. Each method passes With a lambda that sets one property
 * or adds a gesture recognizer, and returns the result as T. This lets a span's text, font size,
 * color, decorations and tap handlers be set in one chained expression.
 */
using System;
using Caltalia.XF.Extensions;
using Xamarin.Forms;
using Fx = Xamarin.Forms;

namespace Caltalia.XF.Extensions
{
    public static class SpanExtensions
    {
        public static T FontSize<T>(this T d, double fontSize) where T : Span => d.With(a => a.FontSize = fontSize);

        public static T TextColor<T>(this T d, Fx.Color color) where T : Span => d.With(a => a.TextColor = color);

        public static T TextDecorations<T>(this T d, Fx.TextDecorations textDecorations) where T : Span => d.With(a => a.TextDecorations = textDecorations);

        public static T Text<T>(this T d, string t) where T : Span => d.With(a => a.Text = t);


        /// <summary>
        /// Each call adds another recognizer rather than replacing one.
        /// </summary>
        public static T AddGestureRecognizer<T>(this T d, Fx.IGestureRecognizer g) where T : Span => d.With(a => a.GestureRecognizers.Add(g));
        /// <summary>
        /// Wraps the parameterless action in a Command on a new TapGestureRecognizer, so each call
        /// adds one more recognizer that runs the action on tap.
        /// </summary>
        public static T AddTapGestureRecognizer<T>(this T d, Action a) where T : Span => d.With(_ => _.GestureRecognizers.Add(new Fx.TapGestureRecognizer() { Command = new Command(a) }));
        /// <summary>
        /// The closure captures the lambda's parameter _ and passes it to the callback on tap,
        /// typed as T so no cast is needed.
        /// </summary>
        public static T AddTapGestureRecognizer<T>(this T d, Action<T> a) where T : Span => d.With(_ => _.GestureRecognizers.Add(new Fx.TapGestureRecognizer() { Command = new Command(() => a(_)) }));
    }
}
