/*
 * Lists the filter categories from the model, and tapping one pushes a selection page resolved
 * from the container with the tapped header passed in as its BaseFilterHeaderModel. Options are
 * set up again each time the page appears, and FilterSet is raised each time it disappears.
 */
using Autofac;
using Caltalia.Core.Helpers;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.XF.Cells;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using System;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
	public class TaskFilterPage : CaltaliaPage, ITaskFilterPage
	{
		private ITaskFilterPageModel _model;
		private IContainerHelper _containerHelper;

		/// <summary>
		/// Raised from OnDisappearing, including when a selection page is pushed on top, so the
		/// opener may be notified more than once.
		/// </summary>
		public Action FilterSet { get; set; }

		public TaskFilterPage(ITaskFilterPageModel model, IContainerHelper containerHelper, IMessagingHelper messagingHelper) : base(messagingHelper)
		{
			NavigationPage.SetHasNavigationBar(this, true);
			BindingContext = _model = model;
			model.Navigation = Navigation;
			_containerHelper = containerHelper;

			Title = "Filter".T();
			ToolbarItems.Add(new ToolbarItem().Text("Clear All".T()).CommandBinding(nameof(_model.ClearCommand)));
			Build();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Queued on the main thread, so the options are rebuilt after the page has appeared,
			// which also happens on returning from a selection page.
			Device.BeginInvokeOnMainThread(async () =>
			{
				await _model.SetupOptionsAsync();
			});
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			FilterSet?.Invoke();
		}

		private void Build()
		{
			Content = new ListView()
				.ItemsSourceBinding("Options")
				.AddItemSelected(async (sender, args) =>
				{
					// Clearing the selection below raises this handler again with null; this guard
					// ignores that call. Clearing also lets the same row be tapped again.
					if (args.SelectedItem == null)
						return;

					((ListView)sender).SelectedItem = null;

					var page = _containerHelper.Resolve<ITaskFilterSelectionPage>(new TypedParameter(typeof(BaseFilterHeaderModel), args.SelectedItem));

					await Navigation.PushAsync((Page)page);
				})
				.VerticalOptions(LayoutOptions.Fill)
				.HorizontalOptions(LayoutOptions.Fill)
				.HasUnevenRows(true)
				.Footer(new StackLayout())
				.ItemTemplate(new DataTemplate(() =>
				{
					// Each row shows the header's title and its current value. Both are
					// translated, and a null value stays null.
					return new CaltaliaViewCell()
					.Accessory(CaltaliaViewCellAccessory.Checkmark)
					.View(new StackLayout { Orientation = StackOrientation.Horizontal }
					.Margin(20, 10)
					.Spacing(2)
					.AddChild(new Label().TextBinding(
						nameof(BaseFilterHeaderModel.Title),
						converter: new PropertyConverter<string, string>(s => s?.T())))
					.AddChild(new Label()
						.TextColor(Color.Gray)
						.HorizontalOptions(LayoutOptions.EndAndExpand)
						.TextBinding(nameof(BaseFilterHeaderModel.Value),
						converter: new PropertyConverter<string, string>(s => s?.T())))
					);
				}));
		}
	}
}
