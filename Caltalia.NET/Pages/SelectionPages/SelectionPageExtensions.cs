using System;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Xamarin.Forms;

namespace Caltalia.NET.Pages.SelectionPages
{
    /// <summary>
    /// Label bindings converted by a plain function, for the selection pages. They live in this
    /// namespace so that a TextBinding(name, null) elsewhere stays bound to the IValueConverter
    /// form.
    /// </summary>
    public static class SelectionPageExtensions
    {
        public static T TextBinding<T>(this T d, string name, Func<string, string> convert) where T : Label => d.With(a => a.SetBinding(Label.TextProperty, name, converter: new PropertyConverter<string, string>(convert)));
        public static T IsVisibleBinding<T>(this T d, string name, Func<string, bool> convert) where T : Label => d.With(a => a.SetBinding(VisualElement.IsVisibleProperty, name, converter: new PropertyConverter<string, bool>(convert)));
    }
}
