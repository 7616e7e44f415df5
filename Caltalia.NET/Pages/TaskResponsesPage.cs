/*
 * Shows the responses to one task as a list and downloads each response's attached file when its
 * row scrolls into view. The constructor binds the page to the view model, passes it the page's
 * Navigation and builds a list whose rows come from a TaskResponseCellSelector. SetTaskAsync
 * configures that selector and then asks the model to load the responses, so it has to be called
 * after construction. The selector is created in Build, and SetTaskAsync relies on it existing.
 */
using System;
using System.Threading.Tasks;
using Caltalia.Core.Helpers;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
    /// <summary>
    /// A page to display task information
    /// </summary>
    public class TaskResponsesPage : CaltaliaPage, ITaskResponsesPage
    {
        /// <summary>
        /// The view model
        /// </summary>
        private ITaskResponsesPageModel _model;

        /// <summary>
        /// A service to provide explcit platform support
        /// </summary>
        private IPlatformHelper _platformHelper;

        /// <summary>
        /// The cell selector
        /// </summary>
        private TaskResponseCellSelector _selector;

        /// <summary>
        /// Creates the controls
        /// </summary>
        public TaskResponsesPage(ITaskResponsesPageModel model, IPlatformHelper platformHelper, IMessagingHelper messagingHelper) : base(messagingHelper)
        {
            NavigationPage.SetHasNavigationBar(this, true);

            // The binding context is set before Build so the list's "TaskResponses" items binding
            // resolves against this model.
            BindingContext = _model = model;

            _platformHelper = platformHelper;

            // The model receives the page's Navigation so it can push or pop pages itself.
            model.Navigation = Navigation;

            Build();
        }

        /// <summary>
        /// Builds the display
        /// </summary>
        private void Build()
        {
            this.BackgroundColor(Color.FromRgb(226, 229, 234));

            // The selector takes the background colour set on the line above, so these two steps
            // must stay in this order.
            _selector = new TaskResponseCellSelector(BackgroundColor);
            // BaseUrl is copied once here, so later changes to the helper's value do not reach the
            // selector.
            _selector.BaseUrl = _platformHelper.BaseUrl;
            Content = new Frame().Padding(0, 5, 0, 0)
                                  .VerticalOptions(LayoutOptions.FillAndExpand)
                                  .Content(new ListView().BackgroundColor(Color.FromRgb(226, 229, 234))
                                                         .HasUnevenRows(true)
                                                         .Footer(new StackLayout())
                                                         .SeparatorVisibility(SeparatorVisibility.None)
                                                         .ItemsSourceBinding("TaskResponses")
                                                         .AddItemAppearing(async (object s, ItemVisibilityEventArgs e) =>
                                                         {
                                                             // The ListView does not wait for this handler, so
                                                             // rows keep appearing while a download is still
                                                             // running.
                                                             await CellAppearingAsync(s, e);
                                                         })
                                                       .ItemTemplate(_selector));
        }

        /// <summary>
        /// Provides the cell appearing functionality
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The item visible event data</param>
        /// <returns>A task</returns>
        private async Task CellAppearingAsync(object sender, ItemVisibilityEventArgs e)
        {
            var response = e.Item as Caltalia.NET.ViewModels.Tasks.TaskResponseModel;
            // A response without a filename has nothing to fetch.
            if (string.IsNullOrEmpty(response.Filename))
            {
                return;
            }

            // The download runs only while FileExists is false, so a row that scrolls back into
            // view after its file arrived does not fetch it again.
            if (!response.FileExists)
            {
                await response.DownloadFile();
            }
        }

        #region ITaskResponsesPage
        /// <summary>
        /// Sets the task
        /// </summary>
        /// <param name="title">The title</param>
        /// <param name="childGuid">The child Guid</param>
        /// <param name="taskId">The task ID</param>
        /// <returns>A task</returns>
        public async Task SetTaskAsync(string title, string childGuid, string taskId)
        {
            Title = title;
            // The student name and the description action are set before Load is called. The
            // responses are loaded last, after the selector is configured.
            _selector.StudentName = await _model.GetStudentNameAsync(childGuid);
            _selector.ViewDescription = () =>
            {
                // The closure captures taskId, so every description tap opens this task's
                // description.
                _model.ViewTaskDescription(taskId);
            };
            _selector.Load();
            await _model.LoadResponsesAsync(childGuid, taskId);
        }
        #endregion
    }
}
