/*
 * Fluent builder that configures a Xamarin.Forms VisualElement: each method wraps one assignment,
 * trigger or binding in a lambda and hands it to the inherited With, returning TBuilder so calls
 * chain. The self-referencing TBuilder constraint keeps a derived builder's own type through every
 * chained call, so its own methods stay reachable after these. Plain setters apply a fixed value.
 * The Binding methods tie a property to a path on the element's BindingContext. AddDataTrigger
 * links a bound true value to an async action on the same element.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.XF.Builders
{
    /// <summary>
    /// TBuilder must derive from this class with the same type arguments; it is the type every
    /// method returns.
    /// </summary>
    public class VisualElementBuilder<TBuilder, TObject> : BindableObjectBuilder<TBuilder, TObject>
        where TObject : VisualElement
        where TBuilder : VisualElementBuilder<TBuilder, TObject>
    {
        public TBuilder IsVisible(bool v)
        {
            return With(a => a.IsVisible = v);
        }

        public TBuilder IsEnabled(bool v)
        {
            return With(a => a.IsEnabled = v);
        }

        /// <summary>
        /// -1, the Xamarin.Forms default, leaves the size to the layout; any value is only a
        /// request the layout may not honour.
        /// </summary>
        public TBuilder HeightRequest(double v)
        {
            return With(a => a.HeightRequest = v);
        }

        public TBuilder MinimumHeightRequest(double v)
        {
            return With(a => a.MinimumHeightRequest = v);
        }

        public TBuilder WidthRequest(double v)
        {
            return With(a => a.WidthRequest = v);
        }

        public TBuilder MinimumWidthRequest(double v)
        {
            return With(a => a.MinimumWidthRequest = v);
        }

        public TBuilder TranslationX(double v)
        {
            return With(a => a.TranslationX = v);
        }

        public TBuilder TranslationY(double v)
        {
            return With(a => a.TranslationY = v);
        }

        public TBuilder RotationX(double v)
        {
            return With(a => a.RotationX = v);
        }

        public TBuilder RotationY(double v)
        {
            return With(a => a.RotationY = v);
        }

        /// <summary>
        /// Rotation about the Z axis in degrees; RotationX and RotationY tilt about the other two
        /// axes.
        /// </summary>
        public TBuilder Rotation(double v)
        {
            return With(a => a.Rotation = v);
        }

        public TBuilder BackgroundColor(Color v)
        {
            return With(a => a.BackgroundColor = v);
        }

        public TBuilder Opacity(double v)
        {
            return With(a => a.Opacity = v);
        }

        /// <summary>
        /// Each call adds another trigger to the collection, and earlier triggers are kept.
        /// </summary>
        public TBuilder AddTrigger(TriggerBase v)
        {
            return With(a => a.Triggers.Add(v));
        }

        public TBuilder AddDataTrigger(string path, Func<TObject, Task> action)
        {
            return With(element =>
            {
                // The trigger's target type is TObject, matching the element it is attached to.
                var dataTrigger = new DataTrigger(typeof(TObject));
                // InternalConverter starts the action only when the bound value is true; the action
                // is awaited inside its async lambda, so the trigger itself never waits for it.
                dataTrigger.Binding = new Binding(path, converter: new InternalConverter(async () =>
                {
                    // The action gets the element captured by the With lambda, so every element
                    // configured this way drives its own action.
                    await action(element);
                }));
                // The trigger fires when the converted binding value equals true.
                dataTrigger.Value = true;


                // Repeated calls stack further triggers on the element rather than replacing one.
                element.Triggers.Add(dataTrigger);
            });
        }

        /// <summary>
        /// With no converter the bound value is used as is; the path resolves against the element's
        /// BindingContext.
        /// </summary>
        public TBuilder BackgroundColorBinding(string name, IValueConverter converter = null)
        {
            return With(a => a.SetBinding(VisualElement.BackgroundColorProperty, name, converter: converter));
        }

        public TBuilder IsVisibleBinding(string name, IValueConverter converter = null)
        {
            return With(a => a.SetBinding(VisualElement.IsVisibleProperty, name, converter: converter));
        }

        public TBuilder IsEnabledBinding(string name, IValueConverter converter = null)
        {
            return With(a => a.SetBinding(VisualElement.IsEnabledProperty, name, converter: converter));
        }

        public TBuilder TranslationXBinding(string name, IValueConverter converter = null)
        {
            return With(a => a.SetBinding(VisualElement.TranslationXProperty, name, converter: converter));
        }

        public TBuilder TranslationYBinding(string name, IValueConverter converter = null)
        {
            return With(a => a.SetBinding(VisualElement.TranslationYProperty, name, converter: converter));
        }

        public TBuilder OpacityBinding(string name, IValueConverter converter = null)
        {
            return With(a => a.SetBinding(VisualElement.OpacityProperty, name, converter: converter));
        }

        public TBuilder HeightRequestBinding(string name, IValueConverter converter = null)
        {
            return With(a => a.SetBinding(VisualElement.HeightRequestProperty, name, converter: converter));
        }

        public TBuilder WidthRequestBinding(string name, IValueConverter converter = null)
        {
            return With(a => a.SetBinding(VisualElement.WidthRequestProperty, name, converter: converter));
        }
    }
}
