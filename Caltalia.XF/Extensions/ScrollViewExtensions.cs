/*
 * Chainable setters for a ScrollView's single content view and its scroll direction, returning the
 * same scroll view.
 */
using Caltalia;
using Xamarin.Forms;


namespace Caltalia.XF.Extensions { 
public static class ScrollViewExtensions {

    public static T Content<T>(this T d, View v) where T : ScrollView => d.With(a => a.Content = v);
    public static T Orientation<T>(this T d, ScrollOrientation v) where T : ScrollView => d.With(a => a.Orientation = v);

}
}
