using Caltalia.Core;
using Caltalia.XF.Builders;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.XF.Extensions
{
    /// <summary>
    /// Each method applies its change through With and returns the same element typed as T, so
    /// calls chain without losing the concrete type.
    /// </summary>
    public static class VisualElementExtensions
    {
        #region Grid.

        /// <summary>
        /// Set the row.
        /// </summary>
        public static T Row<T>(this T d, int v) where T : VisualElement => d.With(a => {
            // Grid.SetRow stores an attached property on the element; it only takes effect once
            // the element is a child of a Grid.
            Grid.SetRow(a, v);
        });

        /// <summary>
        /// Set the column.
        /// </summary>
        public static T Column<T>(this T d, int v) where T : VisualElement => d.With(a => {
            Grid.SetColumn(a, v);
        });

        /// <summary>
        /// Set the row span.
        /// </summary>
        public static T RowSpan<T>(this T d, int v) where T : VisualElement => d.With(a => {
            // Row and column spans are attached Grid properties and count from one, so a span of 2
            // covers this row and the next.
            Grid.SetRowSpan(a, v);
        });

        /// <summary>
        /// Set the column span.
        /// </summary>
        public static T ColumnSpan<T>(this T d, int v) where T : VisualElement => d.With(a => {
            Grid.SetColumnSpan(a, v);
        });

        #endregion

        #region View.

        /// <summary>
        /// Set the BindingContext.
        /// </summary>
        public static T BindingContext<T>(this T d, object v) where T : VisualElement => d.With(a => {
            // Setting the context here is inherited by child elements that have no context of
            // their own.
            a.BindingContext = v;
        });

        /// <summary>
        /// Set the IsVisible.
        /// </summary>
        public static T IsVisible<T>(this T d, bool v) where T : VisualElement => d.With(a => {
            a.IsVisible = v;
        });

        /// <summary>
        /// Set the IsEnabled.
        /// </summary>
        public static T IsEnabled<T>(this T d, bool v) where T : VisualElement => d.With(a => {
            a.IsEnabled = v;
        });

        /// <summary>
        /// Set the HeightRequest.
        /// </summary>
        public static T HeightRequest<T>(this T d, double v) where T : VisualElement => d.With(a => {
            a.HeightRequest = v;
        });

        /// <summary>
        /// Set the MinimumHeightRequest.
        /// </summary>
        public static T MinimumHeightRequest<T>(this T d, double v) where T : VisualElement => d.With(a => {
            a.MinimumHeightRequest = v;
        });

        /// <summary>
        /// Set the WidthRequest.
        /// </summary>
        public static T WidthRequest<T>(this T d, double v) where T : VisualElement => d.With(a => {
            a.WidthRequest = v;
        });

        /// <summary>
        /// Set the MinimumWidthRequest.
        /// </summary>
        public static T MinimumWidthRequest<T>(this T d, double v) where T : VisualElement => d.With(a => {
            a.MinimumWidthRequest = v;
        });

        /// <summary>
        /// Set the TranslationX.
        /// </summary>
        public static T TranslationX<T>(this T d, double v) where T : VisualElement => d.With(a => {
            a.TranslationX = v;
        });

        /// <summary>
        /// Set the TranslationY.
        /// </summary>
        public static T TranslationY<T>(this T d, double v) where T : VisualElement => d.With(a => {
            a.TranslationY = v;
        });

        /// <summary>
        /// Set the RotationX.
        /// </summary>
        public static T RotationX<T>(this T d, double v) where T : VisualElement => d.With(a => {
            a.RotationX = v;
        });

        /// <summary>
        /// Set the RotationY.
        /// </summary>
        public static T RotationY<T>(this T d, double v) where T : VisualElement => d.With(a => {
            a.RotationY = v;
        });

        /// <summary>
        /// Set the Rotation.
        /// </summary>
        public static T Rotation<T>(this T d, double v) where T : VisualElement => d.With(a => {
            a.Rotation = v;
        });

        /// <summary>
        /// Set the BackgroundColor.
        /// </summary>
        public static T BackgroundColor<T>(this T d, Color v) where T : VisualElement => d.With(a => {
            a.BackgroundColor = v;
        });

        /// <summary>
        /// Set the Opacity.
        /// </summary>
        public static T Opacity<T>(this T d, double v) where T : VisualElement => d.With(a => {
            a.Opacity = v;
        });

        /// <summary>
        /// Set the Scale.
        /// </summary>
        public static T Scale<T>(this T d, double v) where T : VisualElement => d.With(a => {
            a.Scale = v;
        });

        /// <summary>
        /// Set the AutomationId. Used for testing.
        /// </summary>
        public static T AutomationId<T>(this T d, string v) where T : VisualElement => d.With(a => {
            // AutomationId can be set only once on an element; a second assignment throws.
            a.AutomationId = v;
        });

        /// <summary>
        /// Add a new trigger.
        /// </summary>
        public static T AddTrigger<T>(this T d, TriggerBase v) where T : VisualElement => d.With(a => {
            // The trigger is added to the element's own collection, so passing one instance to
            // several elements shares it.
            a.Triggers.Add(v);
        });

        /// <summary>
        /// Add a data trigger that runs an action each time the bound value becomes true.
        /// </summary>
        public static T AddDataTrigger<T>(this T d, string path, Func<T, Task> action) where T : VisualElement => d.With(element => {
            // The trigger is typed to T so it attaches to the element it was built for.
            var dataTrigger = new DataTrigger(typeof(T));
            // The binding's converter runs the action each time the bound value converts as true.
            dataTrigger.Binding = new Binding(path, BindingMode.Default, new Builders.InternalConverter(async () =>
            {
                // The awaited task's result is discarded; the converter passes the bound value on.
                await action(element);
            }), null, null, null);
            // The converted value is the bound value, so the trigger fires when it is true.
            dataTrigger.Value = true;
            element.Triggers.Add(dataTrigger);
        });

        #endregion

        #region Bindings.

        /// <summary>
        /// Binding for AutomationId.
        /// </summary>
        public static T AutomationIdBinding<T>(this T d, string name, IValueConverter converter = null) where T : VisualElement => d.With(a => {
            // BindingMode.Default lets each property choose its own default mode, typically
            // one-way for these.
            a.SetBinding(Element.AutomationIdProperty, name, BindingMode.Default, converter);
        });

        /// <summary>
        /// Binding for BackgroundColor.
        /// </summary>
        public static T BackgroundColorBinding<T>(this T d, string name = nameof(VisualElement.BackgroundColor), IValueConverter converter = null) where T : VisualElement => d.With(a => {
            // A null converter binds the raw source value, so the source must already be a Color.
            a.SetBinding(VisualElement.BackgroundColorProperty, name, BindingMode.Default, converter);
        });

        /// <summary>
        /// Binding for IsVisible.
        /// </summary>
        public static T IsVisibleBinding<T>(this T d, string name, IValueConverter converter = null) where T : VisualElement => d.With(a => {
            // Without a converter the source value must already be a bool.
            a.SetBinding(VisualElement.IsVisibleProperty, name, BindingMode.Default, converter);
        });

        /// <summary>
        /// Binding for IsEnabled.
        /// </summary>
        public static T IsEnabledBinding<T>(this T d, string name, IValueConverter converter = null) where T : VisualElement => d.With(a => {
            a.SetBinding(VisualElement.IsEnabledProperty, name, BindingMode.Default, converter);
        });

        /// <summary>
        /// Binding for TranslationX.
        /// </summary>
        public static T TranslationXBinding<T>(this T d, string name, IValueConverter converter = null) where T : VisualElement => d.With(a => {
            a.SetBinding(VisualElement.TranslationXProperty, name, BindingMode.Default, converter);
        });

        /// <summary>
        /// Binding for TranslationY.
        /// </summary>
        public static T TranslationYBinding<T>(this T d, string name, IValueConverter converter = null) where T : VisualElement => d.With(a => {
            a.SetBinding(VisualElement.TranslationYProperty, name, BindingMode.Default, converter);
        });

        /// <summary>
        /// Binding for Opacity.
        /// </summary>
        public static T OpacityBinding<T>(this T d, string name, IValueConverter converter = null) where T : VisualElement => d.With(a => {
            a.SetBinding(VisualElement.OpacityProperty, name, BindingMode.Default, converter);
        });

        /// <summary>
        /// Binding for HeightRequest.
        /// </summary>
        public static T HeightRequestBinding<T>(this T d, string name, IValueConverter converter = null) where T : VisualElement => d.With(a => {
            a.SetBinding(VisualElement.HeightRequestProperty, name, BindingMode.Default, converter);
        });

        /// <summary>
        /// Binding for WidthRequest.
        /// </summary>
        public static T WidthRequestBinding<T>(this T d, string name, IValueConverter converter = null) where T : VisualElement => d.With(a => {
            a.SetBinding(VisualElement.WidthRequestProperty, name, BindingMode.Default, converter);
        });

        #endregion
    }
}
