/*
 * Fluent setters and bindings for pages derived from MultiPage<Page>, such as TabbedPage, covering
 * explicit children, item-driven page generation and the selected item.
 */
using System.Collections;
using Caltalia;
using Xamarin.Forms;


namespace Caltalia.XF.Extensions { 
public static class MultiPageExtensions {

    public static T ItemsSource<T>(this T d, IEnumerable v) where T : MultiPage<Page> => d.With(a => a.ItemsSource = v);
    public static T ItemTemplate<T>(this T d, DataTemplate v) where T : MultiPage<Page> => d.With(a => a.ItemTemplate = v);
    /// <summary>
    /// Adds one page per call, after any existing children.
    /// </summary>
    public static T AddChild<T>(this T d, Page v) where T : MultiPage<Page> => d.With(a => a.Children.Add(v));
    public static T SelectedItem<T>(this T d, object v) where T : MultiPage<Page> => d.With(a => a.SelectedItem = v);


    public static T ItemsSourceBinding<T>(this T d, string name) where T : MultiPage<Page> => d.With(a => a.SetBinding(MultiPage<Page>.ItemsSourceProperty, name));
    public static T ItemTemplateBinding<T>(this T d, string name) where T : MultiPage<Page> => d.With(a => a.SetBinding(MultiPage<Page>.ItemTemplateProperty, name));
    /// <summary>
    /// SelectedItem is bound TwoWay, so a page switch in the UI updates the source, and a change at
    /// the source can move the current page.
    /// </summary>
    public static T SelectedItemBinding<T>(this T d, string name) where T : MultiPage<Page> => d.With(a => a.SetBinding(MultiPage<Page>.SelectedItemProperty, name, BindingMode.TwoWay));

}
}
