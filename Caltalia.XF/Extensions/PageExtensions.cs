/*
 * Sets or binds a page's title fluently; the binding uses the default mode and no converter.
 */
using Caltalia;
using Xamarin.Forms;


namespace Caltalia.XF.Extensions { 
public static class PageExtensions {

    public static T Title<T>(this T d, string v) where T : Page => d.With(a => a.Title = v);


    public static T TitleBinding<T>(this T d, string name) where T : Page => d.With(a => a.SetBinding(Page.TitleProperty, name));

}
}
