/*
 * Builds a student's task list screen with To Do/Done tabs, a banner of resubmission requests, a
 * pull-to-refresh task list, an optional add-personal-task button and a toolbar row. The page
 * model holds the data and commands, and the page connects the model's callbacks to navigation and
 * UI. DisplayTaskResponses pushes a responses page, and ResubmissionRequestsUpdated rebuilds the
 * banner. The model listens for task changes only while the page has a parent, and the toolbar is
 * fetched the first time the page is attached. Tapping a resubmission request selects the matching
 * task in the model.
 */
using Autofac;
using Caltalia.Core.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.XF.Cells;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
	public class StudentTaskListPage : CaltaliaPage, IStudentTaskListPage
	{
		/// <summary>
		/// Created empty so Build can place it in grid row 3 at once; OnParentSet fills it later.
		/// </summary>
		private StackLayout _toolbar = new StackLayout();
		private IStudentTaskListPageModel _model;
		private IContainerHelper _containerHelper;
		private INamesAndIdentifiers _namesAndIdentifiers;
		private IToolbarManager _toolbarManager;
		/// <summary>
		/// Cached after the first tap, so later taps push the same page instance.
		/// </summary>
		private AddPersonalTaskPage _addPersonalTaskPage;
		/// <summary>
		/// Stops a second tap from starting another push while one is still being awaited.
		/// </summary>
		private bool _displayingTask;

		

		/// <summary>
		/// BindingContext and model.Navigation are set before Build, so the bindings and toolbar
		/// commands it creates resolve against the model.
		/// </summary>
		public StudentTaskListPage(IStudentTaskListPageModel model, IContainerHelper containerHelper, INamesAndIdentifiers namesAndIdentifiers, IToolbarManager toolbarManager, IMessagingHelper messagingHelper) : base(messagingHelper)
		{
			NavigationPage.SetHasNavigationBar(this, true);
			NavigationPage.SetHasBackButton(this, false);
			_model = model;
			_containerHelper = containerHelper;
			_namesAndIdentifiers = namesAndIdentifiers;
			_toolbarManager = toolbarManager;
			BindingContext = model;
			model.Navigation = Navigation;
			this.TitleBinding(nameof(_model.PageTitle));
			ToolbarItems.Add(new ToolbarItem().Text("Filter".T()).CommandBinding(nameof(_model.FilterCommand)));
			ToolbarItems.Add(new ToolbarItem().Text("Sort".T()).CommandBinding(nameof(_model.SortCommand)));
			this.Build();
			_model.DisplayTaskResponses = async (task) => { await DisplayTaskResponsesAsync(task); };
		}


		/// <summary>
		/// Attaching starts the model's task listener and detaching (Parent null) stops it. The
		/// toolbar is requested only while it has no children, so re-attaching does not add a
		/// second one.
		/// </summary>
		protected override async void OnParentSet()
		{
			base.OnParentSet();
			if (Parent == null)
			{
				_model.RemoveTasksListener();
			}
			else
			{
				_model.AddTasksListener();
				if (!_toolbar.Children.Any())
				{
					_toolbar.AddChild(await _toolbarManager.GetToolbar("Tasks".T()));
				}
			}

		}

		

		/// <summary>
		/// Nothing is pushed if another push is in progress or if the resolved page already has a
		/// parent, which means it is already shown. The flag is reset in finally, so a failed push
		/// does not block later taps.
		/// </summary>
		private async Task DisplayTaskResponsesAsync(TaskModel task)
		{
			if (_displayingTask)
				return;
			try
			{
				_displayingTask = true;
				var page = _containerHelper.Resolve<ITaskResponsesPage>();
				if (((Page)page).Parent != null)
					return;
				await page.SetTaskAsync(task.Title, _model.StudentGuid, task.Id);
				await Navigation.PushAsync((Page)page);
			}
			finally
			{
				_displayingTask = false;
			}
		}

		/// <summary>
		/// The grid rows are tabs (0), resubmission banner (1), the list taking the remaining
		/// height (2) and the toolbar (3).
		/// </summary>
		private void Build()
		{
			var Tabs = GetSegmentedControlBar(
				GetTab("To Do".T(), _model.FilterOnToDo),
				GetTab("Done".T(), _model.FilterOnDone));

			var TaskList = new ListView()
				.IsPullToRefreshEnabled(true)
				.IsRefreshingBinding(nameof(_model.IsSyncing))
				.RefreshCommandBinding(nameof(_model.SyncCommand))
				.VerticalOptions(LayoutOptions.FillAndExpand)
				.HorizontalOptions(LayoutOptions.Fill)
				.HasUnevenRows(true)
				.Footer(new StackLayout())
				.ItemsSourceBinding("Tasks")
				.SelectedItemBinding("SelectedTask")
				.ItemTemplate(new TaskTemplate());

			var MainGrid = new Grid()
				.AddRow(GridLength.Auto)
				.AddRow(GridLength.Auto)
				.AddRow(GridLength.Star)
				.AddRow(GridLength.Auto);

			MainGrid.AddChild(Tabs.Row(0).Column(0));
			MainGrid.AddChild(ResubmitRequests(_model.Child).Row(1).Column(0));
			MainGrid.AddChild(TaskList.Row(2).Column(0));

			// Only the Caltalia app offers personal tasks; other apps get no add button.
			if (_namesAndIdentifiers.App == CaltaliaApp.Caltalia)
			{
				// Shares row 2 with the list and sits at its bottom edge, over the list; it sits
				// at the end side, or the start side under right-to-left flow.
				var addTaskButton = new Image()
					.WidthRequest(40)
					.HeightRequest(40)
					.Source("AddPersonalTask.png")
					.Margin(10, 0, 10, 0)
					.AddTapGestureRecognizer(async () =>
					{
						if (_addPersonalTaskPage == null)
							_addPersonalTaskPage = (AddPersonalTaskPage)_containerHelper.Resolve<IAddPersonalTaskPage>();
						await Navigation.PushAsync(_addPersonalTaskPage, true);
					});

				MainGrid.AddChild(new StackLayout
				{
					VerticalOptions = LayoutOptions.End,
					HorizontalOptions = Device.FlowDirection == FlowDirection.RightToLeft ? LayoutOptions.Start : LayoutOptions.End
				}.AddChild(addTaskButton).Row(2).Column(0));
			}

			MainGrid.AddChild(_toolbar.Row(3).Column(0));

			

			Content = MainGrid;
			UpdateSelectedFrame();
		}

		/// <summary>
		/// The frame shows only while the child's request dictionary is non-null and non-empty. The
		/// grid is filled now and rebuilt each time the child reports an update, on the main thread
		/// because it changes views. Assigning the callback replaces any earlier one.
		/// </summary>
		private View ResubmitRequests(IChildModel child)
		{
			Grid Requests = null;

			var frame = new Frame { BackgroundColor = Color.FromRgb(181, 206, 223), CornerRadius = 0 }
				.BindingContext(child)
				.IsVisibleBinding(nameof(child.ResubmissionRequests), converter: new PropertyConverter<Dictionary<string, string>, bool>(b => b != null && b.Count > 0))
				.Content(Requests = new Grid { ColumnSpacing = 1, RowSpacing = 1 }
					.AddRow(GridLength.Auto)
					.AddColumn(GridLength.Auto)
					.AddColumn(GridLength.Star)
					.AddColumn(GridLength.Auto)
					.Margin(1, 0)
					.BackgroundColor(Color.Transparent)
				);

			UpdateResubmitRequests(child, Requests);
			child.ResubmissionRequestsUpdated = () =>
			{

				Device.BeginInvokeOnMainThread(() =>
				{
					UpdateResubmitRequests(child, Requests);
				});
			};

			return frame;
		}

		/// <summary>
		/// Clears and re-adds every row: a tappable background spanning all three columns, an icon
		/// and the request text. count gives each request its own row, so two requests fill rows 0
		/// and 1, and every part of a row selects the task keyed by that request.
		/// </summary>
		private void UpdateResubmitRequests(IChildModel child, Grid grid)
		{
			int count = 0;

			grid.Children.Clear();
			// A copy: the child's requests are reloaded off the main thread when tasks update.
			foreach (var pair in child.ResubmissionRequests.ToList())
			{
				grid.AddChild(new BoxView { BackgroundColor = Color.FromRgb(221, 239, 252), HeightRequest = 50 }.AddTapGestureRecognizer(() => SelectTask(pair.Key)).VerticalOptions(LayoutOptions.Fill).HorizontalOptions(LayoutOptions.Fill), 0, count, colSpan: 3);
				grid.AddChild(new Image()
					.AddTapGestureRecognizer(() => SelectTask(pair.Key))
					.WidthRequest(20)
					.HeightRequest(20)
					.Margin(10, 0, 5, 0)
					.VerticalOptions(LayoutOptions.Center)
					.HorizontalOptions(LayoutOptions.Center)
					.Source("Information.png"), 0, count, colSpan: -1);
				grid.AddChild(new Label()
					.AddTapGestureRecognizer(() => SelectTask(pair.Key))
					.VerticalOptions(LayoutOptions.CenterAndExpand)
					.SetStyle(default(CaltaliaStyleModifier))
					.Text(pair.Value), 1, count, colSpan: -1);
				count++;
			}
		}

		private void SelectTask(string taskId)
		{
			// An id with no matching task sets SelectedTask to null.
			_model.SelectedTask = _model.Tasks.FirstOrDefault(t => t.Id == taskId);
		}

		public async Task LoadAsync(string guid, IEnumerable<string> filterIds)
		{
			await _model.LoadAsync(guid, filterIds);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The child reload runs on the thread pool and is not awaited, so appearing does not
			// wait for it.
			Task.Run(() => _model.Child.LoadAsync());
		}
	}
}
