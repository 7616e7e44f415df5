/*
 * Lists the task sort options and lets the user choose one with a tap. The caller passes the
 * current order and a callback through SetSortOrder. A tap on a row writes that row's value to the
 * model, passes it to the callback and then closes the page. SetSortOrder must therefore be called
 * before the user can tap a row. A rotated green label marks every option whose Selected flag is
 * true.
 */
using System;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.XF.Cells;
using Caltalia.XF.Extensions;
using Caltalia.XF.Pages;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
    /// <summary>
    /// A page to select the task sort order
    /// </summary>
    public class TaskSortOrderPage : CaltaliaPage, ITaskSortOrderPage
    {
        /// <summary>
        /// The viewmodel
        /// </summary>
        ITaskSortOrderPageModel _model;

        /// <summary>
        /// An action to apply the selected sort order
        /// </summary>
        Action<TaskSortOrder> _setSortOrder;

        /// <summary>
        /// Creates the display
        /// </summary>
        public TaskSortOrderPage(ITaskSortOrderPageModel model, Caltalia.XF.Helpers.IMessagingHelper messagingHelper) : base(messagingHelper)
        {
            NavigationPage.SetHasNavigationBar(this, true);

            BindingContext = _model = model;

            model.Navigation = Navigation;

            // The Close button's text is passed through T() and its command is bound to the
            // model's CloseCommand.
            ToolbarItems.Add(new ToolbarItem().Text("Close".T()).CommandBinding("CloseCommand"));

            Build();
        }

        /// <summary>
        /// Sets the sort order
        /// </summary>
        /// <param name="sortOrder">The sortorder</param>
        /// <param name="setSortOrder">The set sort order action</param>
        public void SetSortOrder(TaskSortOrder sortOrder, Action<TaskSortOrder> setSortOrder)
        {
            _model.SelectedSortOrder = sortOrder;
            // The callback is kept until a row is tapped. Calling SetSortOrder again replaces it.
            _setSortOrder = setSortOrder;
        }

        /// <summary>
        /// Builds the display
        /// </summary>
        private void Build()
        {
            Content = new ListView().VerticalOptions(LayoutOptions.Fill)
                                    .HorizontalOptions(LayoutOptions.Fill)
                                    .Footer(new StackLayout())
                                    .ItemsSourceBinding("Options")
                                    .ItemTemplate(() =>
                                    {
                                        // The template lambda runs once per row, so each row gets
                                        // its own cell and tap handler.
                                        return new CaltaliaViewCell().View(new StackLayout().AddTapGestureRecognizer(async (StackLayout stack) =>
                                                                    {
                                                                        // The tapped stack's binding context is that row's
                                                                        // EnumOption<TaskSortOrder>, and its Value is the
                                                                        // order the row stands for.
                                                                        _model.SelectedSortOrder = (stack.BindingContext as EnumOption<TaskSortOrder>).Value;
                                                                       
                                                                        // The callback receives the value just stored on the
                                                                        // model, so the caller and the model hold the same
                                                                        // order.
                                                                        _setSortOrder(_model.SelectedSortOrder);

                                                                        // The page is popped only after the callback
                                                                        // returns, so the caller already has the new order
                                                                        // when this page closes.
                                                                        await Navigation.PopAsync();
                                                                    })
                                                                    .Padding(20, 10)
                                                                    .Orientation(StackOrientation.Horizontal)
                                                                    .AddChild(new Label().TextBinding("Name"))
                                                                    .AddChild(new Label().Text("L")
                                                              .FontAttributes(FontAttributes.Bold)
                                                              .FontSize(Device.RuntimePlatform == Device.UWP ? NamedSize.Default : NamedSize.Large)
                                                              .TextColor(Color.Green)
                                                              .HorizontalOptions(LayoutOptions.EndAndExpand)
                                                              .RotationY(180)
                                                              .Rotation(Device.RuntimePlatform == Device.UWP ? 45 : -45)
                                                              .TranslationX(Device.RuntimePlatform == Device.UWP ? 2 : 0)
                                                              .IsVisibleBinding("Selected")));
                                    });
        }
    }
}
