/*
 * Builds the response history of one task for one child. LoadResponsesAsync reads the task, the
 * child's events, the attachments and any rubric. It turns each event into a container-made model,
 * with the task mapped first and the event second. Set-task and mark-and-grade events also get
 * rubric tables. Once the list is built, MarkAsReadAsync saves the unread events and the recipient
 * row as read, sends "TasksUpdated" and tells the server in the background. ViewTaskDescription
 * opens the task's web page. GetStudentNameAsync gives the child's name, or null when no child has
 * that id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Caltalia.Core.Helpers;
using Caltalia.NET.Domain;
using Caltalia.NET.Helpers;
using Caltalia.NET.Repositories;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.NET.WebHelpers;
using Caltalia.XF.Helpers;
using Caltalia.XF.ViewModels;

namespace Caltalia.NET.ViewModels
{
    /// <summary>
    /// Loads one child's history of one task, oldest event first, with the task's description,
    /// attachments and rubric, and marks the history as read.
    /// </summary>
    public class TaskResponsesPageModel : BasePageModel, ITaskResponsesPageModel
    {
        private ILog _log;
        private ITasksRepository _tasksRepository;
        private ITaskResponseRepository _taskResponseRepository;
        private ITaskRecipientsRepository _taskRecipientsRepository;
        private IRubricsRepository _rubricsRepository;
        private IChildrenRepository _childrenRepository;
        private IMapper _mapper;
        private IContainerHelper _containerHelper;
        private IMessagingHelper _messagingHelper;
        private IWebViewHelper _webViewHelper;

        /// <summary>
        /// The page binds to this collection; each load clears it first, so a second load replaces
        /// the list rather than adding to it.
        /// </summary>
        public ObservableCollection<TaskResponseModel> TaskResponses { get; } = new ObservableCollection<TaskResponseModel>();

        public TaskResponsesPageModel(
            ILog log,
            ITasksRepository tasksRepository,
            ITaskResponseRepository taskResponseRepository,
            ITaskRecipientsRepository taskRecipientsRepository,
            IRubricsRepository rubricsRepository,
            IChildrenRepository childrenRepository,
            IMapper mapper,
            IContainerHelper containerHelper,
            IMessagingHelper messagingHelper,
            IWebViewHelper webViewHelper)
        {
            _log = log;
            _tasksRepository = tasksRepository;
            _taskResponseRepository = taskResponseRepository;
            _taskRecipientsRepository = taskRecipientsRepository;
            _rubricsRepository = rubricsRepository;
            _childrenRepository = childrenRepository;
            _mapper = mapper;
            _containerHelper = containerHelper;
            _messagingHelper = messagingHelper;
            _webViewHelper = webViewHelper;
        }

        public async Task<string> GetStudentNameAsync(string childGuid)
        {
            var child = await _childrenRepository.FetchByIdAsync(childGuid);
            return child?.Name;
        }

        public async Task LoadResponsesAsync(string childGuid, string taskId)
        {
            TaskResponses.Clear();

            var task = await _tasksRepository.FetchById(taskId);
            // Ties on Date are broken by VersionId; for two events on the same date with versions
            // 3 and 2, version 2 comes first. The array is reused by MarkAsReadAsync.
            var responses = (await _taskResponseRepository.FetchAsync(childGuid, taskId))
                .OrderBy(r => r.Date).ThenBy(r => r.VersionId).ToArray();
            var files = await _tasksRepository.FetchFileAttachments(taskId);
            var pages = await _tasksRepository.FetchPageAttachments(taskId);
            // Null when the task is missing or has no RubricId; then no event gets rubric data.
            var rubric = task?.RubricId != null ? await _rubricsRepository.FetchByIdAsync(task.RubricId.Value) : null;

            foreach (var response in responses)
            {
                // The model has no parameterless constructor, so the container makes it and the
                // task, then the response, are mapped onto it.
                var model = _containerHelper.Resolve<TaskResponseModel>();
                // The response is mapped second, so any member that both objects map ends up with
                // the response's value.
                if (task != null)
                    _mapper.Map(task, model);
                _mapper.Map(response, model);
                model.Navigation = Navigation;

                // Every model gets the same attachment maps. Keys are file names, so a repeated
                // name keeps the later ResourceId.
                foreach (var file in files)
                    model.FileAttachments[file.FileName] = file.ResourceId;
                // The long title is used when present, otherwise the short one.
                foreach (var page in pages)
                    model.PageAttachments[page.PageId] = page.TitleLong ?? page.TitleShort;

                // Only these two event types show a rubric; any other event leaves the rubric
                // members unset.
                if (rubric != null && (response.EventType == "set-task" || response.EventType == "mark-and-grade"))
                    await AddRubricAsync(model, rubric, response);

                TaskResponses.Add(model);
            }

            // Runs only after every model is added, with the same sorted array.
            await MarkAsReadAsync(childGuid, taskId, responses);
        }

        /// <summary>
        /// Each criterion gets one cell per rubric level. A set-task event of an overall-mark
        /// rubric adds the criterion's maximum mark; a marked event adds the awarded mark (or
        /// grade) and the feedback, and notes the chosen level of each criterion.
        /// </summary>
        private async Task AddRubricAsync(TaskResponseModel model, Rubric rubric, TaskResponse response)
        {
            model.RubricTitle = rubric.Title;
            model.RubricAssessmentType = rubric.AssessmentType;
            // Level titles in rubric order; cell i of each criterion row lines up with level i.
            model.RubricLevels = rubric.RubricLevels.Select(l => l.Title).ToList();

            // Only a marked event has a marked rubric; for set-task this stays null, so no
            // assessment is found below.
            var marked = response.EventType == "mark-and-grade" ? await _rubricsRepository.FetchMarkedRubricAsync(response.EventGuid) : null;

            model.RubricCriteria = new Dictionary<string, List<string>>();
            foreach (var criterion in rubric.RubricCriteria)
            {
                // A level with no descriptor gives "", which keeps the columns aligned: for levels
                // A, B and C with descriptors only for A and C, the cells are [a, "", c].
                var cells = rubric.RubricLevels
                    .Select(l => criterion.CriteriaLevels.FirstOrDefault(c => c.LevelId == l.Id)?.Descriptor ?? "")
                    .ToList();

                var assessment = marked?.CriteriaAssessment.FirstOrDefault(a => a.Id == criterion.Id);
                if (assessment != null)
                {
                    // A marked row gets two extra cells, the grade (overall-grade) or the mark as
                    // text, then the feedback.
                    cells.Add(rubric.AssessmentType == "overall-grade" ? assessment.Grade : assessment.Mark.ToString());
                    cells.Add(assessment.Feedback);

                    // The index into RubricLevels; for level ids [5, 7, 9] and LevelId 7 this is
                    // 1. An unknown id gives -1, and then no level is recorded.
                    var level = Array.FindIndex(rubric.RubricLevels, l => l.Id == assessment.LevelId);
                    if (level >= 0)
                        model.SelectedCriteria[criterion.Title] = level;
                }
                else if (response.EventType == "set-task" && rubric.AssessmentType == "overall-mark")
                {
                    // A set-task row of an overall-mark rubric ends with one extra cell, the
                    // maximum mark.
                    cells.Add(criterion.MarkMax.ToString());
                }

                // Keyed by title, so a later criterion with the same title replaces the earlier
                // row.
                model.RubricCriteria[criterion.Title] = cells;
            }
        }

        /// <summary>
        /// Unread events are marked read here and on the child's recipient row, so the notices
        /// and the task list show them as read. The server is told without waiting, and a failure
        /// there is only logged.
        /// </summary>
        private async Task MarkAsReadAsync(string childGuid, string taskId, TaskResponse[] responses)
        {
            var unread = responses.Where(r => !r.LatestRead).ToArray();
            // With nothing unread, nothing is saved or sent and the server is not called.
            if (!unread.Any())
                return;

            foreach (var response in unread)
            {
                response.LatestRead = true;
                await _taskResponseRepository.SaveAsync(response);
            }

            // All recipient rows are read and the first one matching both task and child is used;
            // if none matches, the row step is skipped.
            var recipient = (await _taskRecipientsRepository.FetchAllAsync()).FirstOrDefault(r => r.TaskId == taskId && r.ChildGuid == childGuid);
            if (recipient != null)
            {
                recipient.LatestRead = true;
                await _taskRecipientsRepository.SaveAsync(recipient);
            }

            // Sent after the local saves, so listeners that reload see the events as read.
            _messagingHelper.Send("TasksUpdated");

            // Taken over all events, not just unread ones; unread is non-empty here, so Max has
            // values. For versions 1, 2 and 4 with only 4 unread, 4 is sent.
            var latestVersion = responses.Max(r => r.VersionId);
            // Not awaited, so the page's load finishes without waiting for the server.
            _ = Task.Run(async () =>
            {
                try
                {
                    await _containerHelper.Resolve<ITasksWebHelper>().MarkAsRead(taskId, latestVersion, childGuid);
                }
                catch (Exception e)
                {
                    // A server failure is only logged; the local rows stay marked as read.
                    _log.E(e);
                }
            });
        }

        /// <summary>
        /// Opens the task's description page signed in, so its questions can be answered there.
        /// </summary>
        public async void ViewTaskDescription(string taskId)
        {
            var task = await _tasksRepository.FetchById(taskId);
            // An unknown task id opens nothing.
            if (task == null)
                return;

            _webViewHelper.OpenCaltaliaWebpage(Navigation, task.Title, task.DescriptionPageUrl);
        }
    }
}
