/*
 * Provides fluent setters for binding state on a BindableObject under construction. Each method
 * passes a lambda that sets BindingContext or calls SetBinding to the inherited With, and returns
 * TBuilder so that calls chain on the derived builder type.
 */
using Caltalia.Core.Builders;
using Caltalia.XF.Extensions;
using Xamarin.Forms;

namespace Caltalia.XF.Builders
{
    /// <summary>
    /// The self-referencing TBuilder constraint lets derived builders keep their own type through
    /// chained calls.
    /// </summary>
    public class BindableObjectBuilder<TBuilder, TObject> : BaseBuilder<TBuilder, TObject> where TBuilder : BindableObjectBuilder<TBuilder, TObject> where TObject : BindableObject
    {
        public TBuilder BindingContext(object v) => With(a => { a.BindingContext = v; });
        public TBuilder SetBinding(BindableProperty property, string name) => With(a => { a.SetBinding(property, name); });
        /// <summary>
        /// BindingMode.Default leaves the direction to the property's own default while still
        /// attaching the converter.
        /// </summary>
        public TBuilder SetBinding(BindableProperty property, string name, IValueConverter converter) => With(a => { a.SetBinding(property, name, BindingMode.Default, converter); });
        public TBuilder SetBinding(BindableProperty property, string name, BindingMode mode) => With(a => { a.SetBinding(property, name, mode); });
        public TBuilder SetBinding(BindableProperty property, string name, BindingMode mode, IValueConverter converter) => With(a => { a.SetBinding(property, name, mode, converter); });
    }
}
