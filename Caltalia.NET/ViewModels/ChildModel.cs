/*
 * Builds one child's view of their assigned tasks. LoadAsync joins task-recipient rows with live
 * tasks, counts the child's overdue and due tasks, and gathers unread resubmission requests into a
 * dictionary keyed by task id. The constructor subscribes to "TasksUpdated", so each such message
 * runs LoadAsync again. The two View methods apply the same filters again to pick task ids, load a
 * student task list page with them and push it onto Navigation, which must be set before either is
 * called.
 */
using Caltalia.Core.Helpers;
using Caltalia.Core.ViewModels;
using Caltalia.NET.Domain;
using Caltalia.NET.Pages;
using Caltalia.NET.Repositories;
using Caltalia.NET.Resx;
using Caltalia.XF.Helpers;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    public class ChildModel : BaseViewModel, IChildModel
    {
        private IContainerHelper _containerHelper;
        private IFileHelper _fileHelper;

        private ITasksRepository _tasksRepository;
        private ITaskRecipientsRepository _taskRecipientsRepository;
        private ITaskResponseRepository _taskResponseRepository;

        private IMessagingHelper _messagingHelper;

        public INavigation Navigation { get; set; }

        public string Guid { get; set; }

        public string Name { get; set; }

        public string SortKey { get; set; }

        public bool HasUnreadResubmissionRequests
        {
            // True while at least one task holds an unread resubmission request, as the dictionary
            // stood after the last LoadAsync.
            get { return ResubmissionRequests.Count > 0; }
        }

        public Action ResubmissionRequestsUpdated { get; set; }

        public string ProfileImage
        {
            // Colons are removed from Guid to form the file name, e.g. Guid "a:b:c" gives
            // "abc.png" in the local application data folder.
            get { return Path.Combine(_fileHelper.LocalApplicationData, Guid.Replace(":", "") + ".png"); }
        }

        public string ProfileText
        {
            // Only the first space-separated word of Name is used, e.g. "Ann Lee" yields "Ann".
            get { return String.Format("View {0}'s Profile".T(), Name.Split(' ').First()); }
        }

        public string ProfileTitle
        {
            get { return String.Format("{0}'s Profile".T(), Name.Split(' ').First()); }
        }

        private int _overdueTaskCount;
        public int OverdueTaskCount
        {
            get { return _overdueTaskCount; }
            private set { DoPropertyChanged(ref _overdueTaskCount, value); }
        }

        private int _dueTaskCount;
        public int DueTaskCount
        {
            get { return _dueTaskCount; }
            private set { DoPropertyChanged(ref _dueTaskCount, value); }
        }

        public Dictionary<string, string> ResubmissionRequests { get; } = new Dictionary<string, string>();

        public ChildModel(
            IContainerHelper containerHelper,
            IFileHelper fileHelper,
            ITasksRepository tasksRepository,
            ITaskRecipientsRepository taskRecipientsRepository,
            ITaskResponseRepository taskResponseRepository,
            IMessagingHelper messagingHelper)
        {
            _containerHelper = containerHelper;
            _fileHelper = fileHelper;

            _tasksRepository = tasksRepository;
            _taskRecipientsRepository = taskRecipientsRepository;
            _taskResponseRepository = taskResponseRepository;

            _messagingHelper = messagingHelper;

            _messagingHelper.Subscribe(this, "TasksUpdated", async () => { await LoadAsync(); });
        }

        public virtual async Task LoadAsync()
        {
            var recipients = await GetRecipients();

            // A task is overdue when it is open (not complete, not excused, not hidden by a
            // resubmission requester) and its due date is before today's midnight, so a task due
            // today is not yet overdue.
            OverdueTaskCount = recipients.Count(c => c.ChildGuid == Guid && !c.ResubmissionRequesterHidden && !c.Complete && !c.Excused && c.DueDate.HasValue && c.DueDate.Value < System.DateTime.Now.Date);

            // This is the same filter without the date cut-off, so overdue tasks are counted here
            // too. Three open dated tasks, one of them due yesterday, give OverdueTaskCount 1 and
            // DueTaskCount 3.
            DueTaskCount = recipients.Count(c => c.ChildGuid == Guid && !c.ResubmissionRequesterHidden && !c.Complete && !c.Excused && c.DueDate.HasValue);

            // The dictionary is cleared before refilling, so requests whose responses are now
            // read, or whose tasks left the live set, drop out.
            ResubmissionRequests.Clear();

            // Any row naming a requester is a candidate, even if it is complete, excused or
            // hidden.
            var resubmissionRequests = recipients.Where(c => c.ChildGuid == Guid && !string.IsNullOrEmpty(c.ResubmissionRequester)).ToList();

            foreach (var request in resubmissionRequests)
            {
                // One repository fetch is made per candidate, and each is awaited in turn.
                var responses = await _taskResponseRepository.FetchAsync(Guid, request.TaskId);

                if (responses.Length > 0)
                {
                    // Only unread "request-resubmission" responses count. Several of these for one
                    // task overwrite the same key with the same text, so each task yields at most
                    // one entry.
                    foreach (var response in responses.Where(r => r.EventType.Equals("request-resubmission") && !r.LatestRead))
                    {
                        ResubmissionRequests[request.TaskId] = String.Format("{0} has asked {1} to do a task again.".T(), request.ResubmissionRequester, Name.Split(' ').First());
                    }
                }
            }

            // The dictionary is changed in place and its reference stays the same, so bindings are
            // told about the change explicitly.
            DoPropertyChanged("ResubmissionRequests");

            // Runs after the dictionary and the notification are complete; a null callback is
            // skipped.
            ResubmissionRequestsUpdated?.Invoke();
        }

        public async Task ViewTasksOverdueAsync()
        {
            // Applies LoadAsync's overdue filter again to freshly fetched rows, so the list
            // matches the current data rather than the last count.
            var ids = (await GetRecipients()).Where(c => c.ChildGuid == Guid && !c.ResubmissionRequesterHidden && !c.Complete && !c.Excused && c.DueDate.HasValue && c.DueDate.Value < System.DateTime.Now.Date).Select(t => t.TaskId);

            await PushStudentTaskList(ids);
        }

        public async Task ViewTasksDueAsync()
        {
            var ids = (await GetRecipients()).Where(c => c.ChildGuid == Guid && !c.ResubmissionRequesterHidden && !c.Complete && !c.Excused && c.DueDate.HasValue).Select(t => t.TaskId);

            await PushStudentTaskList(ids);
        }

        private async Task PushStudentTaskList(IEnumerable<string> idList)
        {
            // The page is resolved and loaded before it is pushed, so it appears with its task
            // list already filled.
            var page = _containerHelper.Resolve<IStudentTaskListPage>();

            await page.LoadAsync(Guid, idList);

            // The page is pushed without animation. Navigation must already be assigned, and the
            // resolved page is passed on as a Page.
            await Navigation.PushAsync(page as Page, false);
        }

        private async Task<TaskRecipient[]> GetRecipients()
        {
            var tasks = await _tasksRepository.FetchAllAsync();

            // Keeps rows whose task exists and is not archived, deleted or draft. Each row scans
            // the whole task list, so the cost grows with rows times tasks.
            return (await _taskRecipientsRepository.FetchAllAsync()).Where(r => tasks.FirstOrDefault(t => t.Id == r.TaskId && !t.Archived && !t.Deleted && !t.Draft) != null).ToArray();
        }
    }
}
