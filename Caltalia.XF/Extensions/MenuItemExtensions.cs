/*
 * Chainable setters and bindings for MenuItem and derived items such as ToolbarItem, each
 * returning the same item for further chaining.
 */
using System;
using System.Windows.Input;
using Caltalia;
using Xamarin.Forms;


namespace Caltalia.XF.Extensions { 
public static class MenuItemExtensions {

    public static T IconImageSource<T>(this T d, ImageSource imageSource) where T : MenuItem => d.With(a => a.IconImageSource = imageSource);
    public static T Text<T>(this T d, string text) where T : MenuItem => d.With(a => a.Text = text);
    public static T IsEnabled<T>(this T d, bool isEnabled) where T : MenuItem => d.With(a => a.IsEnabled = isEnabled);
    /// <summary>
    /// The action is wrapped in a new parameterless Command, so any CommandParameter is ignored
    /// when it runs.
    /// </summary>
    public static T Command<T>(this T d, Action action) where T : MenuItem => d.With(a => a.Command = new Command(action));

    /// <summary>
    /// These bindings use each property's default mode and no converter unless one is given.
    /// </summary>
    public static T TextBinding<T>(this T d, string name, IValueConverter converter=null) where T : MenuItem => d.With(a => a.SetBinding(MenuItem.TextProperty, name, converter: converter));
    public static T IsEnabledBinding<T>(this T d, string name, IValueConverter converter=null) where T : MenuItem => d.With(a => a.SetBinding(MenuItem.IsEnabledProperty, name, converter: converter));
    public static T CommandBinding<T>(this T d, string name, IValueConverter converter=null) where T : MenuItem => d.With(a => a.SetBinding(MenuItem.CommandProperty, name, converter: converter));
    /// <summary>
    /// This binds CommandParameterProperty to the given path; it does not set a literal parameter
    /// value.
    /// </summary>
    public static T CommandParameter<T>(this T d, string name, IValueConverter converter=null) where T : MenuItem => d.With(a => a.SetBinding(MenuItem.CommandParameterProperty, name, converter: converter));

}
}
