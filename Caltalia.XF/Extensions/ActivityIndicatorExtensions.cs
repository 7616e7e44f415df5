/*
 * Both methods pass their change to With and return T, so chained calls keep the indicator's own
 * type.
 */
using Xamarin.Forms;

namespace Caltalia.XF.Extensions
{
    /// <summary>
    /// Chainable IsRunning setter and binding for activity indicators.
    /// </summary>
    public static class ActivityIndicatorExtensions
    {
        public static T IsRunning<T>(this T d, bool v = true) where T : ActivityIndicator => d.With(a => a.IsRunning = v);
        /// <summary>
        /// A null converter leaves the bound value as it is.
        /// </summary>
        public static T IsRunningBinding<T>(this T d, string name, IValueConverter converter = null) where T : ActivityIndicator => d.With(a => a.SetBinding(ActivityIndicator.IsRunningProperty, name, converter: converter));
    }
}
