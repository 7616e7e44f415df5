/*
 * Chainable helper that appends one span to a FormattedString's Spans list.
 */
using System;
using Xamarin.Forms;
using Caltalia.XF;
namespace Caltalia.XF.Extensions {

	public static class FormattedStringExtensions {
		public static T AddSpan<T>(this T d, Span s) where T : FormattedString { return d.With(a => { a.Spans.Add(s); }); }
	}
}
