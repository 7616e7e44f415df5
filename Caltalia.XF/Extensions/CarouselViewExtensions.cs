/*
 * Fluent helpers for CarouselView: each applies one setting or binding through With and returns
 * the caller's own subclass type, so chains keep the derived type. Snap settings change the
 * existing ItemsLayout, while the binding helpers attach to a property path on the binding
 * context.
 */
using System;
using Xamarin.Forms;
using Caltalia.XF;
namespace Caltalia.XF.Extensions {
	
	/// <summary>
	/// Fluent setters for carousels; each returns the same instance so calls can chain.
	/// </summary>
	public static class CarouselViewExtensions {
		/// <summary>
		/// Changes the carousel's current ItemsLayout in place, so a null layout throws here.
		/// </summary>
		public static T SnapPointsType<T>(this T d, SnapPointsType v) where T : CarouselView { return d.With(a => { a.ItemsLayout.SnapPointsType = v; }); }
		/// <summary>
		/// Like SnapPointsType, this edits the current ItemsLayout object rather than replacing it,
		/// so any ItemsLayout assignment must come first.
		/// </summary>
		public static T SnapPointsAlignment<T>(this T d, SnapPointsAlignment v) where T : CarouselView { return d.With(a => { a.ItemsLayout.SnapPointsAlignment = v; }); }
		public static T HorizontalScrollBarVisibility<T>(this T d, ScrollBarVisibility v) where T : CarouselView { return d.With(a => { a.HorizontalScrollBarVisibility = v; }); }
		public static T VerticalScrollBarVisibility<T>(this T d, ScrollBarVisibility v) where T : CarouselView { return d.With(a => { a.VerticalScrollBarVisibility = v; }); }
		public static T ItemTemplate<T>(this T d, DataTemplate v) where T : CarouselView { return d.With(a => { a.ItemTemplate = v; }); }
		/// <summary>
		/// The factory runs each time the template creates an item, so it should return a new view
		/// per call.
		/// </summary>
		public static T ItemTemplate<T>(this T d, Func<object> loadTemplate) where T : CarouselView { return d.With(a => { a.ItemTemplate = new DataTemplate(loadTemplate); }); }
		public static T ItemsSourceBinding<T>(this T d, string name) where T : CarouselView { return d.With(a => { BindableObjectExtensions.SetBinding(a, ItemsView.ItemsSourceProperty, name); }); }
		/// <summary>
		/// Two-way, as in PositionBinding, so a swipe writes back to the source path and a source
		/// change moves the carousel.
		/// </summary>
		public static T CurrentItemBinding<T>(this T d, string name) where T : CarouselView { return d.With(a => { BindableObjectExtensions.SetBinding(a, CarouselView.CurrentItemProperty, name, BindingMode.TwoWay); }); }
		public static T PositionBinding<T>(this T d, string name) where T : CarouselView { return d.With(a => { BindableObjectExtensions.SetBinding(a, CarouselView.PositionProperty, name, BindingMode.TwoWay); }); }
	}
}
