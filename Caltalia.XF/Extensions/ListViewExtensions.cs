/*
 * Fluent configuration for ListView, covering property setters, event subscriptions and data
 * bindings. All of it is applied through With and returns the same list view, so a list, its
 * template and its refresh behaviour can be built in one chain.
 */
using System;
using System.Collections;
using System.Windows.Input;
using Caltalia;
using Xamarin.Forms;


namespace Caltalia.XF.Extensions { 
public static class ListViewExtensions {

    public static T IsPullToRefreshEnabled<T>(this T d, bool v) where T : ListView => d.With(a => a.IsPullToRefreshEnabled = v);
    public static T RefreshCommand<T>(this T d, ICommand v) where T : ListView => d.With(a => a.RefreshCommand = v);
    /// <summary>
    /// The list view follows later additions or removals only if the collection raises
    /// collection-change notifications, as ObservableCollection does.
    /// </summary>
    public static T ItemsSource<T>(this T d, IEnumerable v) where T : ListView => d.With(a => a.ItemsSource = v);
    public static T RowHeight<T>(this T d, int v) where T : ListView => d.With(a => a.RowHeight = v);
    public static T HasUnevenRows<T>(this T d, bool v) where T : ListView => d.With(a => a.HasUnevenRows = v);
    public static T SelectionMode<T>(this T d, ListViewSelectionMode v) where T : ListView => d.With(a => a.SelectionMode = v);
    public static T SeparatorColor<T>(this T d, Color v) where T : ListView => d.With(a => a.SeparatorColor = v);
    public static T SeparatorVisibility<T>(this T d, SeparatorVisibility v) where T : ListView => d.With(a => a.SeparatorVisibility = v);
    public static T ItemTemplate<T>(this T d, DataTemplate v) where T : ListView => d.With(a => a.ItemTemplate = v);
    /// <summary>
    /// The delegate becomes the factory of a new DataTemplate, which calls it each time the list
    /// needs fresh cell content.
    /// </summary>
    public static T ItemTemplate<T>(this T d, Func<object> loadTemplate) where T : ListView => d.With(a => a.ItemTemplate = new DataTemplate(loadTemplate));
    public static T Footer<T>(this T d, object v) where T : ListView => d.With(a => a.Footer = v);


    /// <summary>
    /// Each Add helper subscribes with +=, so calling it twice attaches the handler twice, and
    /// nothing here unsubscribes it.
    /// </summary>
    public static T AddItemAppearing<T>(this T d, EventHandler<ItemVisibilityEventArgs> v) where T : ListView => d.With(a => a.ItemAppearing += v);
    public static T AddItemDisappearing<T>(this T d, EventHandler<ItemVisibilityEventArgs> v) where T : ListView => d.With(a => a.ItemDisappearing += v);
    public static T AddItemSelected<T>(this T d, EventHandler<SelectedItemChangedEventArgs> v) where T : ListView => d.With(a => a.ItemSelected += v);


    public static T ItemsSourceBinding<T>(this T d, string name, IValueConverter converter = null) where T : ListView => d.With(a => a.SetBinding(ListView.ItemsSourceProperty, name, converter: converter));
    /// <summary>
    /// The template itself comes from the binding context, with the default mode and no converter.
    /// </summary>
    public static T ItemTemplateBinding<T>(this T d, string name) where T : ListView => d.With(a => a.SetBinding(ListView.ItemTemplateProperty, name));
    /// <summary>
    /// Selection is bound TwoWay, so a tap in the list writes the selected item back to the source
    /// property, and a change at the source moves the selection.
    /// </summary>
    public static T SelectedItemBinding<T>(this T d, string name, IValueConverter converter = null) where T : ListView => d.With(a => a.SetBinding(ListView.SelectedItemProperty, name, BindingMode.TwoWay, converter));
    public static T RefreshCommandBinding<T>(this T d, string name, IValueConverter converter=null) where T : ListView => d.With(a => a.SetBinding(ListView.RefreshCommandProperty, name, converter: converter));
    public static T IsRefreshingBinding<T>(this T d, string name, IValueConverter converter=null) where T : ListView => d.With(a => a.SetBinding(ListView.IsRefreshingProperty, name, converter: converter));

}
}
