using System;
using Xamarin.Forms;
using Caltalia.XF;
namespace Caltalia.XF.Extensions {
	
	/// <summary>
	/// Fluent setters for carousels; each returns the same instance so calls can chain. With is not
	/// shown, so it is assumed to run the action on d.
	/// </summary>
	public static class CarouselViewExtensions {
		/// <summary>
		/// Casts ItemsLayout to ItemsLayout, so a null layout or one of another type throws here.
		/// </summary>
		public static T SnapPointsType<T>(this T d, SnapPointsType v) where T : CarouselView { return d.With(a => { ((ItemsLayout)((CarouselView)a).ItemsLayout).SnapPointsType = v; }); }
		public static T SnapPointsAlignment<T>(this T d, SnapPointsAlignment v) where T : CarouselView { return d.With(a => { ((ItemsLayout)((CarouselView)a).ItemsLayout).SnapPointsAlignment = v; }); }
		public static T HorizontalScrollBarVisibility<T>(this T d, ScrollBarVisibility v) where T : CarouselView { return d.With(a => { ((ItemsView)(object)a).HorizontalScrollBarVisibility = v; }); }
		public static T VerticalScrollBarVisibility<T>(this T d, ScrollBarVisibility v) where T : CarouselView { return d.With(a => { ((ItemsView)(object)a).VerticalScrollBarVisibility = v; }); }
		public static T ItemTemplate<T>(this T d, DataTemplate v) where T : CarouselView { return d.With(a => { ((ItemsView)(object)a).ItemTemplate = v; }); }
		public static T ItemTemplate<T>(this T d, Func<object> loadTemplate) where T : CarouselView { return d.With(a => { ((ItemsView)(object)a).ItemTemplate = new DataTemplate(loadTemplate); }); }
		public static T ItemsSourceBinding<T>(this T d, string name) where T : CarouselView { return d.With(a => { BindableObjectExtensions.SetBinding((BindableObject)(object)a, ItemsView.ItemsSourceProperty, name); }); }
		/// <summary>
		/// TwoWay so swiping the carousel writes the current item back to the source.
		/// </summary>
		public static T CurrentItemBinding<T>(this T d, string name) where T : CarouselView { return d.With(a => { BindableObjectExtensions.SetBinding((BindableObject)(object)a, CarouselView.CurrentItemProperty, name, BindingMode.TwoWay); }); }
		/// <summary>
		/// TwoWay so the shown index flows back to the source as the user swipes.
		/// </summary>
		public static T PositionBinding<T>(this T d, string name) where T : CarouselView { return d.With(a => { BindableObjectExtensions.SetBinding((BindableObject)(object)a, CarouselView.PositionProperty, name, BindingMode.TwoWay); }); }
	}
}
