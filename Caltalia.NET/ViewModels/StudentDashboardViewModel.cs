using Caltalia.Core.ViewModels;
using Caltalia.NET.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Caltalia.Core.Helpers;
using Caltalia.NET.Domain;
using Caltalia.NET.Pages;
using Caltalia.NET.Settings;
using Xamarin.Forms;
using Caltalia.NET.Managers;
using Caltalia.NET.Pages.Bookmarks;
using Caltalia.NET.Pages.Messages;
using Caltalia.NET.Resx;
using Caltalia.XF.Helpers;

namespace Caltalia.NET.ViewModels
{
    public class StudentDashboardViewModel : BaseViewModel, IStudentDashboardViewModel
    {
        private string _nowText;

        private string _nextText;

        private int _unreadTaskCount;

        private int _unreadBookmarkCount;

        private int _unreadMessageCount;

        private int _overdueTaskCount;

        private int _tasksDueTodayCount;

        private int _tasksDueTmwCount;

        private int _tasksDue7DaysCount;

        private bool _brandingEnabled;

        private bool _showSchoolLogo;

        private string _schoolNameTextColor;

        private string _backgroundColor;

        private string _schoolLogoLocalPath;
        
        /// <summary>
        /// UserGuid of the user currently logged in
        /// </summary>
        public string Guid { get; private set; }

        private ILog _log;

        private ISiteConfigManager _siteConfigManager;

        private ISiteConfigRepository _siteConfigRepository;

        private IAppStylesRepository _appStylesRepository;

        private IBookmarksRepository _bookmarksRepository;

        private ISchoolPostMessagesRepository _schoolPostMessagesRepository;

        private IMessagesRepository _messagesRepository;

        private ITimetableRepository _timetableRepository;

        private ITasksRepository _tasksRepository;

        private ITaskResponseRepository _taskResponseRepository;

        private ITaskRecipientsRepository _taskRecipientsRepository;

        private ITokenRepository _tokenRepository;

        private IAppSettings _appSettings;

        private IFileHelper _fileHelper;

        private IContainerHelper _containerHelper;

        private IMessagingHelper _messagingHelper;

        public string NowText
        {
            get => _nowText;

            set => DoPropertyChanged(ref _nowText, value);
        }

        public string NextText
        {
            get => _nextText;

            set => DoPropertyChanged(ref _nextText, value);
        }

        /// <summary>
        /// per tazk ids with correspondent text
        /// </summary>
        public Dictionary<string, string> ResubmissionRequests { get; } = new Dictionary<string, string>();

        public bool HasUnreadResubmissionRequests => this.ResubmissionRequests.Count > 0;

        /// <summary>
        /// Is there any changes for cur user in resubmission requests - tell page to update
        /// </summary>
        public Action ResubmissionRequestsUpdated { get; set; }

        public int UnreadTaskCount
        {
            get => _unreadTaskCount;

            private set
            {
                DoPropertyChanged(ref _unreadTaskCount, value);

                // The count is broadcast on every set, so other screens such as tab badges can
                // update as well as bindings.
                _messagingHelper.Send("UnreadTasks", value);
            }
        }

        public int UnreadBookmarkCount
        {
            get => _unreadBookmarkCount;

            set
            {
                DoPropertyChanged(ref _unreadBookmarkCount, value);

                _messagingHelper.Send("UnreadBookmarks", value);
            }
        }

        public int UnreadMessageCount
        {
            get => _unreadMessageCount;

            set
            {
                DoPropertyChanged(ref _unreadMessageCount, value);

                // UnreadMessageText depends on the count, so it is raised here as well. The other
                // count setters follow the same pattern for their text.
                DoPropertyChanged(nameof(UnreadMessageText));

                _messagingHelper.Send("UnreadMessages", value);
            }
        }

        public string UnreadMessageText => UnreadMessageCount == 0 ? "No Messages To Read".T() : "Unread Messages".T();

        public int OverdueTaskCount
        {
            get => _overdueTaskCount;

            private set
            {
                DoPropertyChanged(ref _overdueTaskCount, value);

                DoPropertyChanged(nameof(OverdueTaskText));
            }
        }

        public string OverdueTaskText => OverdueTaskCount == 0 ? "No Overdue Tasks".T() : "Tasks Overdue".T();

        public int TasksDueTodayCount
        {
            get => _tasksDueTodayCount;

            private set
            {
                DoPropertyChanged(ref _tasksDueTodayCount, value);
                
                DoPropertyChanged(nameof(TasksDueTodayText));
            }
        }

        public string TasksDueTodayText  => TasksDueTodayCount == 0 ? "No Tasks Due".T() : "Tasks Due Today".T();

        public int TasksDueTmwCount
        {
            get => _tasksDueTmwCount;

            private set
            {
                DoPropertyChanged(ref _tasksDueTmwCount, value);

                DoPropertyChanged(nameof(TasksDueTmwText));
            }
        }

        public string TasksDueTmwText => TasksDueTmwCount == 0 ? "No Tasks Due".T() : "Tasks Due Tomorrow".T();

        public int TasksDue7DaysCount
        {
            get => _tasksDue7DaysCount;

            private set
            {
                DoPropertyChanged(ref _tasksDue7DaysCount, value);

                DoPropertyChanged(nameof(TasksDue7DaysText));
            }
        }

        public string TasksDue7DaysText => TasksDue7DaysCount == 0 ? "No Tasks Due".T() : "Tasks Due Next 7 Days".T();

        public string SchoolName => _appSettings.SchoolName;

        public string WebsiteLinkTitle => string.Format("{0} Caltalia Website".T(), _appSettings.SchoolName);

        public string WebsiteLinkUrl => "/";

        public INavigation Navigation { get; set; }
        
        /// <summary>
        /// If branding has been enabled
        /// </summary>
        public bool BrandingEnabled
        {
            get => _brandingEnabled;

            private set => DoPropertyChanged(ref _brandingEnabled, value);
        }

        /// <summary>
        /// If the school logo should be shown
        /// </summary>
        public bool ShowSchoolLogo
        {
            get => _showSchoolLogo;

            private set => DoPropertyChanged(ref _showSchoolLogo, value);
        }

        /// <summary>
        /// The color of the school name
        /// </summary>
        public string SchoolNameTextColor
        {
            get => _schoolNameTextColor;

            private set => DoPropertyChanged(ref _schoolNameTextColor, value);
        }

        /// <summary>
        /// The background color
        /// </summary>
        public string BackgroundColor
        {
            get => _backgroundColor;

            private set => DoPropertyChanged(ref _backgroundColor, value);
        }

        /// <summary>
        /// The local path for the school logo
        /// </summary>
        public string SchoolLogoLocalPath
        {
            get => _schoolLogoLocalPath;

            private set => DoPropertyChanged(ref _schoolLogoLocalPath, value);
        }

        public StudentDashboardViewModel(
            ILog log, 
            ISiteConfigManager siteConfigManager,
            ISiteConfigRepository siteConfigRepository,
            IAppStylesRepository appStylesRepository,
            IBookmarksRepository bookmarksRepository,
            ISchoolPostMessagesRepository schoolPostMessagesRepository,
            IMessagesRepository messagesRepository,
            ITimetableRepository timetableRepository,
            ITasksRepository tasksRepository,
            ITaskResponseRepository taskResponseRepository,
            ITaskRecipientsRepository taskRecipientsRepository,
            ITokenRepository tokenRepository,
            IAppSettings appSettings,
            IFileHelper fileHelper,
            IContainerHelper containerHelper,
            IMessagingHelper messagingHelper)
        {
            _log = log;
            _siteConfigManager = siteConfigManager;
            _siteConfigRepository = siteConfigRepository;
            _appStylesRepository = appStylesRepository;
            _bookmarksRepository = bookmarksRepository;
            _schoolPostMessagesRepository = schoolPostMessagesRepository;
            _messagesRepository = messagesRepository;
            _timetableRepository = timetableRepository;
            _tasksRepository = tasksRepository;
            _taskResponseRepository = taskResponseRepository;
            _taskRecipientsRepository = taskRecipientsRepository;
            _tokenRepository = tokenRepository;
            _appSettings = appSettings;
            _fileHelper = fileHelper;
            _containerHelper = containerHelper;
            _messagingHelper = messagingHelper;

            SetupMessageListeners();
        }

        private void SetupMessageListeners()
        {
            // The subscriptions last as long as this object, with this view model as the
            // subscriber, and nothing unsubscribes them.
            _messagingHelper.Subscribe<string[]>(this, "AppStylesUpdated", async values => { await LoadAppStyles(); });

            _messagingHelper.Subscribe(this, "BookmarksUpdated", async () => await LoadBookmarkCount());

            _messagingHelper.Subscribe(this, "MessagesUpdated", async () => await LoadMessagesCount());

            _messagingHelper.Subscribe<string>(this, "OpenTask", async taskId => await OpenTaskAsync(taskId));

            _messagingHelper.Subscribe(this, "OpenMessages", async () => await OpenMessagesAsync());

            _messagingHelper.Subscribe<string>(this, "OpenBookmarks", async guid => await OpenBookmarksAsync(guid));

            _messagingHelper.Subscribe<string>(this, "OpenSchoolPostMessage", async publicationId => await OpenSchoolPostMessageAsync(publicationId));

            _messagingHelper.Subscribe(this, "OpenSchoolPostMessages", async () => await OpenSchoolPostMessagesAsync());

            _messagingHelper.Subscribe(this, "SiteConfigUpdated", async () => await SiteConfigUpdated());
        }

        public async Task LoadAsync()
        {
            var tokenDomain = await _tokenRepository.FetchAsync();

            // Guid must be set before the response lookups below, which filter by this user.
            Guid = tokenDomain.UserGuid;

            var timePattern = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;

            // Only today's timetable is fetched, so after the last class of the day the next-class
            // text shows nothing even if there is a class tomorrow.
            var classInstances = await _timetableRepository.FetchAsync(DateTime.Now.Date);

            // The current class is the earliest one whose start and end both fall around now, with
            // both bounds inclusive. The next class is the first that starts strictly after now,
            // so it can overlap the current class.
            var thisClass = 
                classInstances.OrderBy(c => c.Start).FirstOrDefault(c => c.Start <= DateTime.Now && c.End >= DateTime.Now);

            if (thisClass == null)
            {
                NowText = "Nothing in the Timetable".T();
            }
            else
            {
                NowText = "Class".T() + " " + thisClass.Description + " " + thisClass.Start.ToString(timePattern) + " - " +
                          thisClass.End.ToString(timePattern) + ", " + thisClass.Location;
            }

            var nextClass = classInstances.OrderBy(c => c.Start).FirstOrDefault(c => c.Start > DateTime.Now);

            if (nextClass == null)
            {
                NextText = "Nothing in the Timetable".T();
            }
            else
            {
                NextText = "Class".T() + " " + nextClass.Description + " " + nextClass.Start.ToString(timePattern) + " - " +
                           nextClass.End.ToString(timePattern) + ", " + nextClass.Location;
            }

            await LoadAppStyles();

            var recipients = await GetRecipients();

            // first collect all resubmission request, that user should see
            ResubmissionRequests.Clear();
            // Only recipients with a requester name are checked. A task goes in the dictionary
            // only if one of its responses is an unread "request-resubmission" event, and
            // duplicate responses overwrite the same key with the same text.
            var requests = recipients.Where(c => !string.IsNullOrEmpty(c.ResubmissionRequester)).ToList();
            foreach (var request in requests)
            {
                var responses = await _taskResponseRepository.FetchAsync(Guid, request.TaskId);
                if (responses.Length != 0)
                {
                    foreach (var response in responses.Where(r => r.EventType.Equals("request-resubmission") && !r.LatestRead))
                    {
                        ResubmissionRequests[request.TaskId] =
                            string.Format("{0} has asked you to do a task again.".T(), request.ResubmissionRequester);
                    }
                        
                }
            }
            DoPropertyChanged(nameof(ResubmissionRequests));
            // notify the page which holds task list about changed (if it is shown now)
            ResubmissionRequestsUpdated?.Invoke();

            // The four due-date counts all skip tasks that are hidden, complete, excused or
            // undated. The day of each due date is compared against today's date at midnight.
            OverdueTaskCount = recipients.Count(
                c => !c.ResubmissionRequesterHidden && !c.Complete && !c.Excused && c.DueDate.HasValue && c.DueDate.Value <
                                        DateTime.Now.Date);

            TasksDueTodayCount = recipients.Count(
                c => !c.ResubmissionRequesterHidden && !c.Complete && !c.Excused && c.DueDate.HasValue && c.DueDate.Value.Date ==
                     DateTime.Now.Date);

            TasksDueTmwCount = recipients.Count(
                c => !c.ResubmissionRequesterHidden && !c.Complete && !c.Excused && c.DueDate.HasValue && c.DueDate.Value.Date ==
                                        DateTime.Now.Date.AddDays(1));

            // The range is inclusive at both ends and covers eight calendar days, from today
            // through today+7, so it overlaps the today and tomorrow counts. For example, tasks
            // due today, tomorrow and in 7 days give counts of 1, 1 and 3.
            TasksDue7DaysCount = recipients.Count(
                c => !c.ResubmissionRequesterHidden && !c.Complete && !c.Excused && c.DueDate.HasValue && c.DueDate.Value >=
                     DateTime.Now.Date &&
                     c.DueDate.Value.Date <= DateTime.Now.Date.AddDays(7));

            await LoadTaskCount();

            await LoadBookmarkCount();

            await LoadMessagesCount();
        }

        private async Task LoadTaskCount()
        {
            UnreadTaskCount = await _taskResponseRepository.GetUnreadCountAsync();
        }

        private async Task LoadBookmarkCount()
        {
            Bookmark[] bookmarks = await _bookmarksRepository.FetchAllAsync();

            UnreadBookmarkCount = bookmarks.Count(c => !c.Read);
        }

        private async Task LoadMessagesCount()
        {
            // The same flag also decides which page OpenMessagesAsync and GotoMessages open, so
            // the count always matches the inbox that gets shown.
            if (await _siteConfigManager.Enabled("schoolpost-messaging"))
            {
                // Use school post. This is setup after user has logged
                var messages = await _schoolPostMessagesRepository.FetchAllAsync();

                UnreadMessageCount = messages.Count(c => !c.Read);
            }
            else
            {
                // Use the old "send data to or from a specific table" style
                var messages = await _messagesRepository.FetchAllAsync();

                UnreadMessageCount = messages.Count(c => !c.Read);
            }
        }

        public async Task OpenTaskAsync(string taskId)
        {
            _log.I(taskId);

            var tokenDomain = await _tokenRepository.FetchAsync();

            // Last() throws on an empty stack, so Navigation must be set and hold at least the
            // root page before any "Open..." message arrives.
            if (Navigation.NavigationStack.Last() is IStudentTaskListPage)
            {
                // task list is opened already. we can't push the same page twice to navigation or go to page, shown now
                return;
            }

            // The task list is pushed first and the responses page on top, so Back from the task
            // leads to the list and not straight to the dashboard.
            var page = _containerHelper.Resolve<IStudentTaskListPage>();
            await page.LoadAsync(tokenDomain.UserGuid, null);
            await Navigation.PushAsync((Page)page, false);

            var responsesPage = _containerHelper.Resolve<ITaskResponsesPage>();
            await responsesPage.SetTaskAsync("Task", tokenDomain.UserGuid, taskId);
            await Navigation.PushAsync((Page)responsesPage, false);

            // Keeps at most three pages: the root, the task list and the task responses page.
            // Earlier pages between the root and the task list are removed from index 1 upward, so
            // a second notification never grows the stack.
            while (Navigation.NavigationStack.Count > 3)
            {
                Navigation.RemovePage(Navigation.NavigationStack[1]);
            }
        }

        private async Task OpenMessagesAsync()
        {
            _log.I();

            // this is a list, or other messages page. do nauthing
            if (Navigation.NavigationStack.Last() is ISchoolPostMessagesPage || Navigation.NavigationStack.Last() is IMessagesPage)
            {
                return;
            }

            Page page = null;

            if (await _siteConfigManager.Enabled("schoolpost-messaging"))
            {
                // Use school post. This is setup after user has logged
                page = (Page)_containerHelper.Resolve<ISchoolPostMessagesPage>();
            }
            else
            {
                // Use the old "send data to or from a specific table" style
                page = (Page)_containerHelper.Resolve<IMessagesPage>();
            }

            await Navigation.PushAsync(page, false);

            // Keeps only the root and the new messages page. Anything between them, such as a task
            // or bookmark page, is dropped so that Back returns to the dashboard.
            while (Navigation.NavigationStack.Count > 2)
            {
                Navigation.RemovePage(Navigation.NavigationStack[1]);
            }
        }

        private async Task OpenSchoolPostMessagesAsync()
        {
            _log.I();

            var page = _containerHelper.Resolve<ISchoolPostMessagesPage>();

            // The page is pushed before ShowSchoolPostInbox is called, and nothing is removed from
            // the stack, so repeated notifications stack up further pages.
            await Navigation.PushAsync((Page)page, false);

            page.ShowSchoolPostInbox();
        }

        private async Task OpenSchoolPostMessageAsync(string publicationId)
        {
            _log.I();

            var page = _containerHelper.Resolve<ISchoolPostMessagesPage>();

            await Navigation.PushAsync((Page)page, false);

            // publicationId must be a numeric string, because Int64.Parse throws on null, empty or
            // non-numeric input and the message is then not shown.
            var url = (await _siteConfigRepository.FetchAsync()).SchoolPostInboxUrl + "/" + publicationId;

            page.ShowMessage(url, Int64.Parse(publicationId));
        }

        private async Task OpenBookmarksAsync(string guid = null)
        {
            _log.I(guid);

            var page = _containerHelper.Resolve<IBookmarksPage>();

            // tis is important. we dont need to have other bookmarks pages after this one
            // disable change animation
            await Navigation.PopToRootAsync(false);

            // remove from nav stack
            ((Page)page).Parent = null;

            await Navigation.PushAsync((Page)page, false);

            // An empty or null guid only opens the list, with no bookmark selected.
            if (!string.IsNullOrEmpty(guid))
            {
                await page.SelectBookmark(guid);
            }
        }

        private async Task SiteConfigUpdated()
        {
            _log.I();

            // if the option of using "data to specific table" versus "send messages" has been turned on or off...
            await LoadMessagesCount();
        }

        public async Task GotoOverdueTasks()
        {
            _log.I();

            var recipients = await GetRecipients();

            // Uses the same filter as OverdueTaskCount, so the list that opens matches the number
            // shown. A change to one filter must be made in the other too.
            var idList = recipients.Where(c => !c.ResubmissionRequesterHidden && !c.Complete && !c.Excused && c.DueDate.HasValue && c.DueDate.Value <
                                        DateTime.Now.Date).Select(t => t.TaskId);

            var tokenDomain = await _tokenRepository.FetchAsync();

            var page = _containerHelper.Resolve<IStudentTaskListPage>();
            await page.LoadAsync(tokenDomain.UserGuid, idList);
            await Navigation.PushAsync((Page)page, false);
        }

        public async Task GotoMessages()
        {
            _log.I();

            // this is a list, or other messages page. do nauthing
            if (Navigation.NavigationStack.Last() is ISchoolPostMessagesPage || Navigation.NavigationStack.Last() is IMessagesPage)
            {
                return;
            }

            Page page = null;

            if (await _siteConfigManager.Enabled("schoolpost-messaging"))
            {
                // Use school post. This is setup after user has logged
                page = (Page)_containerHelper.Resolve<ISchoolPostMessagesPage>();
            }
            else
            {
                // Use the old "send data to or from a specific table" style
                page = (Page)_containerHelper.Resolve<IMessagesPage>();
            }

            // Unlike OpenMessagesAsync, this push is animated because the user starts it by
            // tapping.
            await Navigation.PushAsync(page);

            while (Navigation.NavigationStack.Count > 2)
            {
                Navigation.RemovePage(Navigation.NavigationStack[1]);
            }
        }

        private async Task<TaskRecipient[]> GetRecipients()
        {
            var tasks = await _tasksRepository.FetchAllAsync();

            // Keeps only recipients whose task exists and is not archived, deleted or draft. A
            // recipient whose task is missing from the task list is dropped. This is a linear
            // search per recipient, so the cost grows as recipients × tasks.
            return (await _taskRecipientsRepository.FetchAllAsync()).Where(r => 
                tasks.FirstOrDefault(t => t.Id == r.TaskId && !t.Archived && !t.Deleted && !t.Draft) != null).ToArray();
        }

        private async Task LoadAppStyles()
        {
            var appStyles = await _appStylesRepository.FetchAsync();

            if (appStyles != null)
            {
                BrandingEnabled = appStyles.BrandingEnabled;

                // The logo shows whenever a path is stored, even when branding is disabled.
                ShowSchoolLogo = appStyles.SchoolLogoLocalPath != null ;

                SchoolNameTextColor = appStyles.SchoolNameColor;

                BackgroundColor = appStyles.SecondaryColor;

                SchoolLogoLocalPath = _fileHelper.CurrentLocalPathForFilePath(appStyles.SchoolLogoLocalPath);
            }
            else
            {
                // When there are no styles, only BrandingEnabled is reset. Colours and logo values
                // from an earlier load stay as they were.
                BrandingEnabled = false;
            }
        }
    }
}
