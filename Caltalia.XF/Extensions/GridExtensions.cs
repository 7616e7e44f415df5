/*
 * Chainable helpers that grow a Grid's rows and columns, place children, bind definitions and
 * build a layout centring one view. Each helper appends, so call order decides indices: the first
 * AddRow gives row 0 and the next row 1.
 */
using Xamarin.Forms;
using Caltalia.XF;
namespace Caltalia.XF.Extensions {
	public static class GridExtensions {
		/// <summary>
		/// With no argument a default definition is added, which the grid sizes as one star.
		/// </summary>
		public static T AddColumn<T>(this T d, ColumnDefinition v = null) where T : Grid { return d.With(a => { a.ColumnDefinitions.Add(v ?? new ColumnDefinition()); }); }
		public static T AddColumn<T>(this T d, GridLength v) where T : Grid { return d.With(a => { a.ColumnDefinitions.Add(new ColumnDefinition { Width = v }); }); }
		public static T AddRow<T>(this T d, RowDefinition v = null) where T : Grid { return d.With(a => { a.RowDefinitions.Add(v ?? new RowDefinition()); }); }
		public static T AddRow<T>(this T d, GridLength v) where T : Grid { return d.With(a => { a.RowDefinitions.Add(new RowDefinition { Height = v }); }); }
		public static T RowSpacing<T>(this T d, double v = 0) where T : Grid { return d.With(a => { a.RowSpacing = v; }); }
		public static T ColumnSpacing<T>(this T d, double v = 0) where T : Grid { return d.With(a => { a.ColumnSpacing = v; }); }
		/// <summary>
		/// Places view at column left and row top; colSpan applies only above 1, so -1, 0 and 1 all
		/// keep one column. For example left 0 with colSpan 3 spans columns 0 to 2.
		/// </summary>
		public static T AddChild<T>(this T d, View view, int left, int top, int colSpan = -1) where T : Grid { d.With(a => a.Children.Add(view, left, top)); if (colSpan > 1) { Grid.SetColumnSpan(view, colSpan); } return d; }
		public static T ColumnDefinitionsBinding<T>(this T d, string name, IValueConverter converter = null) where T : Grid { return d.With(a => { BindableObjectExtensions.SetBinding(a, Grid.ColumnDefinitionsProperty, name, Xamarin.Forms.BindingMode.Default, converter); }); }
		public static T RowDefinitionsBinding<T>(this T d, string name, IValueConverter converter = null) where T : Grid { return d.With(a => { BindableObjectExtensions.SetBinding(a, Grid.RowDefinitionsProperty, name, Xamarin.Forms.BindingMode.Default, converter); }); }
		/// <summary>
		/// Expects an empty grid: star, auto and star rows and columns are appended, so cell (1,1)
		/// is the auto-sized middle only when nothing came before.
		/// </summary>
		public static T CenteredContent<T>(this T d, View content) where T : Grid {
			d.With(a => a.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star }));
			d.With(a => a.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }));
			d.With(a => a.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star }));
			d.With(a => a.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star }));
			d.With(a => a.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }));
			d.With(a => a.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star }));
			d.With(a => a.ColumnSpacing = 20.0);
			d.HorizontalOptions(LayoutOptions.FillAndExpand);
			d.VerticalOptions(LayoutOptions.FillAndExpand);
			d.With(a => a.Children.Add(content, 1, 1));
			return d;
		}
	}
}
