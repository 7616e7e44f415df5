/*
 * View model for one student's task list. LoadAsync does most of the work. It builds predicates
 * from the filter page's options and finds the child by guid. It then takes that child's recipient
 * links, optionally limited to given task ids, orders them by the chosen sort and builds each task
 * through LoadTask. The filter page callback, the sort page callback, the to-do/done commands and
 * the "TasksUpdated" subscription all rerun LoadAsync with the guid and filter ids stored by the
 * previous call. LoadAsync must therefore run once with a guid before those reloads show anything.
 */
namespace Caltalia.NET.ViewModels.Tasks
{
    using Caltalia.Core.Helpers;
    using Caltalia.NET.Domain;
    using Caltalia.NET.Pages;
    using Caltalia.NET.Repositories;
    using Caltalia.NET.Resx;
    using Caltalia.XF.Helpers;
    using Caltalia.XF.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using AutoMapper;

    /// <inheritdoc cref="IStudentTaskListPageModel"/>
    public class StudentTaskListPageModel : BasePageModel, IStudentTaskListPageModel
    {
        #region - IStudentTaskListPageModel -

        /// <summary>
        /// False shows the to-do view and true the done view. The backing field _filterOnDone is
        /// read directly by LoadAsync and LoadTask when they decide which tasks to keep.
        /// </summary>
        public bool FilteredOnDone { get { return _filterOnDone; } private set { DoPropertyChanged(ref _filterOnDone, value); } }
        public string StudentGuid { get { return _studentGuid; } }
        public ObservableCollection<TaskModel> Tasks { get; } = new ObservableCollection<TaskModel>();
        public string Name { get; set; }
        public string PageTitle { get { return GetPageTitle(); } }
        /// <summary>
        /// The getter always returns null, so a list bound to it never keeps a highlighted row.
        /// Each selection is handed to SelectTask instead.
        /// </summary>
        public TaskModel SelectedTask { get => null; set => SelectTask(value); }
        public ICommand FilterCommand { get; private set; }
        public ICommand SortCommand { get; private set; }
        public ICommand FilterOnToDo { get; private set; }
        public ICommand FilterOnDone { get; private set; }
        public ICommand SyncCommand { get; private set; }
        public Action<TaskModel> DisplayTaskResponses { get; set; }
        public bool IsSyncing { get => _isSyncing; set => DoPropertyChanged(ref _isSyncing, value); }
        public IChildModel Child { get; }

        private string GetPageTitle()
        {
            // An empty title is shown until LoadAsync has found the child. Otherwise only the
            // first space-separated word is used, so "Anna Maria Smith" is formatted into the
            // string as "Anna".
            if (string.IsNullOrEmpty(Name)) return "";

            return string.Format("{0}'s Tasks".T(), Name.Split(' ').First());
        }

        #endregion

        #region - Construction -

        private TaskSortOrder _sortOrder = TaskSortOrder.DueDateDescending;

        public StudentTaskListPageModel(
            IChildrenRepository childrenRepository,
            ITasksRepository tasksRepository,
            ITaskResponseRepository taskResponseRepository,
            ITaskRecipientsRepository taskRecipientsRepository,
            ITaskClassesRepository taskClassesRepository,
            IMapper mapper,
            IContainerHelper containerHelper,
            IMessagingHelper messagingHelper)
        {
            _childrenRepository = childrenRepository;
            _tasksRepository = tasksRepository;
            _taskResponseRepository = taskResponseRepository;
            _taskRecipientsRepository = taskRecipientsRepository;
            _taskClassesRepository = taskClassesRepository;
            _mapper = mapper;
            _containerHelper = containerHelper;
            _messagingHelper = messagingHelper;

            FilterCommand = new Command(async () => await DisplayFilterOptionsAsync());
            SortCommand = new Command(async () => await DisplaySortOptionsAsync());
            FilterOnToDo = new Command(async () => await FilterOnToDoAsync());
            FilterOnDone = new Command(async () => await FilterOnDoneAsync());
            // Sync only broadcasts "RequestSync" and clears IsSyncing at once. It does not reload;
            // a reload comes only through the "TasksUpdated" subscription, if it is active.
            SyncCommand = new Command(() =>
            {
                _messagingHelper.Send("RequestSync");
                IsSyncing = false;
            });

            // A single filter page instance is resolved once and reused for every filter request.
            // Its FilterSet callback reloads the list with the stored guid and filter ids.
            _taskFilterPage = _containerHelper.Resolve<ITaskFilterPage>();
            _taskFilterPage.FilterSet = Reload;
            Child = _containerHelper.Resolve<IChildModel>();
        }

        #endregion

        #region - Methods -

        public void AddTasksListener()
        {
            // Reloads with whatever guid and filter ids the last LoadAsync call stored. Pair each
            // call with RemoveTasksListener so this instance stops receiving the message.
            _messagingHelper.Subscribe(this, "TasksUpdated", async () => await LoadAsync(_studentGuid, _filterIds));
        }
        public void RemoveTasksListener()
        {
            _messagingHelper.Unsubscribe(this, "TasksUpdated");
        }
        private void SelectTask(TaskModel value)
        {
            // Null arrives when the view writes back the getter's null, and is ignored.
            if (value == null) return;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Raising the change makes the view re-read null, which clears the visible
                // selection.
                DoPropertyChanged(nameof(SelectedTask));

                // Responses are looked up for the current Child's guid. The response view is
                // raised, and the child reloaded, only when at least one response exists for the
                // task.
                var hasResponses = (await _taskResponseRepository.FetchAsync(Child.Guid, value.Id)).Any();

                if(!hasResponses) return;

                DisplayTaskResponses?.Invoke(value);
                await Child.LoadAsync();
            });
        }
        private async Task DisplayFilterOptionsAsync()
        {
            ((Page)_taskFilterPage).Parent = null;
            // The reused filter page is detached from its previous parent before each push.
            await Navigation.PushAsync(_taskFilterPage as Page);
        }
        private async Task FilterOnToDoAsync()
        {
            // Already on the to-do view, so no reload is done.
            if (!FilteredOnDone) return;

            FilteredOnDone = false;
            await LoadAsync(_studentGuid, _filterIds);
        }
        private async Task FilterOnDoneAsync()
        {
            // Already on the done view, so no reload is done.
            if (FilteredOnDone) return;

            FilteredOnDone = true;
            await LoadAsync(_studentGuid, _filterIds);
        }
        private async void Reload() => await LoadAsync(_studentGuid, _filterIds);
        private async Task DisplaySortOptionsAsync()
        {
            // A fresh sort page is seeded with the current order. Its callback stores the picked
            // order and reloads.
            var sortPage = _containerHelper.Resolve<ITaskSortOrderPage>();
            sortPage.SetSortOrder(_sortOrder, async (TaskSortOrder sortOrder) =>
            {
                await SetSortOrderAsync(sortOrder);
            });

            ((Page)sortPage).Parent = null;
            await Navigation.PushAsync(sortPage as Page);
        }
        public async Task SetSortOrderAsync(TaskSortOrder sortOrder)
        {
            _sortOrder = sortOrder;
            await LoadAsync(_studentGuid, _filterIds);
        }
        public async Task LoadAsync(string guid, IEnumerable<string> filterIds)
        {

            // The filter page model's Options decide which predicates are built. Each predicate
            // must pass for a task to stay listed.
            var filter = _containerHelper.Resolve<ITaskFilterPageModel>();

            var taskFilters = new List<Func<TaskModel, bool>>();
            foreach (var option in filter.Options)
            {
                // Selected sub-options of a multi-select option are ORed into one predicate. With
                // sub-options A and B selected, a task passes if either matches. With none
                // selected, no predicate is added and the option does not restrict the list.
                if (option.MultiSelect)
                {
                    var orFilter = new List<Func<TaskModel, bool>>();
                    foreach (var subOption in option.Options)
                    {
                        if (option.Selected(subOption.Title))
                        {
                            orFilter.Add(subOption.Evaluate);
                        }
                    }
                    if (orFilter.Any())
                    {
                        taskFilters.Add((TaskModel model) =>
                        {
                            foreach (var condition in orFilter)
                            {
                                if (condition(model)) return true;
                            }
                            return false;
                        });
                    }
                }
                else
                {
                    // For a single-select option, each selected sub-option is looked up by its
                    // title and added as its own predicate, so the predicates combine with AND.
                    foreach (var subOption in option.Options)
                    {
                        if (option.Selected(subOption.Title))
                        {
                            taskFilters.Add(option.Options.FirstOrDefault(o => o.Title.Equals(subOption.Title)).Evaluate);
                        }
                    }
                }
            }

            // Stored before any await, so commands and callbacks reload with the same student and
            // ids.
            _filterIds = filterIds;
            _studentGuid = guid;

            var children = await _childrenRepository.FetchAllAsync();
            var child = children.FirstOrDefault(c => c.Guid == _studentGuid);

            // An unknown guid leaves the name empty and does not update Child. LoadTask still
            // receives the null child.
            if (child == null)
            {
                Name = "";
            }
            else
            {
                Name = child.Name;
                _mapper.Map(child, Child);
                await Child.LoadAsync();
            }

            // PageTitle is computed from Name, so the view must be told to re-read it after Name
            // changes.
            DoPropertyChanged(nameof(PageTitle));

            Tasks.Clear();

            var taskLinks = (await _taskRecipientsRepository.FetchAllAsync()).Where(c => c.ChildGuid == _studentGuid);
            // A null filterIds keeps all of the child's links. Otherwise only links whose TaskId
            // is in the list are kept.
            if (filterIds != null)
            {
                taskLinks = taskLinks.Where(t => filterIds.Contains(t.TaskId));
            }

            // Links are loaded one at a time in sorted order, so Tasks keeps that order. A sort
            // value with no case here leaves the list empty.
            switch (_sortOrder)
            {
                case TaskSortOrder.DueDateAscending:
                    foreach (var task in taskLinks.OrderBy(o => o.DueDate))
                    {
                        await LoadTask(child, task);
                    }
                    break;
                case TaskSortOrder.DueDateDescending:
                    foreach (var task in taskLinks.OrderByDescending(o => o.DueDate))
                    {
                        await LoadTask(child, task);
                    }
                    break;
                case TaskSortOrder.SetDateAscending:
                    foreach (var task in taskLinks.OrderBy(o => o.SetDate))
                    {
                        await LoadTask(child, task);
                    }
                    break;
                case TaskSortOrder.SetDateDescending:
                    foreach (var task in taskLinks.OrderByDescending(o => o.SetDate))
                    {
                        await LoadTask(child, task);
                    }
                    break;
            }

            // Runs only when predicates exist. It applies all predicates in turn, then keeps tasks
            // whose Complete or CompleteNotMarked equals the done flag. Without predicates, the
            // list LoadTask built stays as it is.
            if (taskFilters.Any())
            {
                var modelsToDisplay = new List<TaskModel>(Tasks);
                foreach (var filterItem in taskFilters)
                {
                    modelsToDisplay = modelsToDisplay.Where(t => filterItem(t)).ToList();
                }
                Tasks.Clear();
                foreach (var task in modelsToDisplay.Where(t => t.Complete == _filterOnDone || t.CompleteNotMarked == _filterOnDone))
                {
                    Tasks.Add(task);
                }
            }
        }
        /// <summary>
        /// The task is mapped first, then the recipient link, then the child. A later map
        /// overwrites any members the earlier ones set.
        /// </summary>
        private async Task LoadTask(Child child, TaskRecipient domain)
        {
            var taskDomain = await _tasksRepository.FetchById(domain.TaskId);
            var model = _mapper.Map<TaskModel>(taskDomain);
            _mapper.Map(domain, model);
            _mapper.Map(child, model);

            var classes = await _taskClassesRepository.FetchByTaskId(domain.TaskId);
            var classNames = new List<string>();
            foreach (var classDomain in classes)
            {
                classNames.Add(classDomain.Name);
            }
            // The last two names are joined with "and" and the rest with commas. For example,
            // Maths, Art and Music becomes "Maths, Art and Music", and Art and Music become "Art
            // and Music". One name stays as it is, and none gives an empty string.
            if (classNames.Count > 1)
            {
                var lastClass = classNames.Last();
                classNames.Remove(lastClass);
                var secondLastClass = classNames.Last();
                classNames.Remove(secondLastClass);
                classNames.Add(string.Format("{0} and {1}".T(), secondLastClass, lastClass));
            }
            model.Class = string.Join(", ", classNames);

            // The to-do view gets incomplete, unarchived tasks. The done view gets complete,
            // unarchived tasks here and archived tasks below. The two conditions never both hold,
            // so each task is added at most once.
            if (model.Complete == _filterOnDone && !model.Archived)
            {
                Tasks.Add(model);
            }

            if (_filterOnDone && model.Archived)
            {
                Tasks.Add(model);
            }
        }

        #endregion

        #region - Declaration -

        private IChildrenRepository _childrenRepository;
        private ITasksRepository _tasksRepository;
        private ITaskResponseRepository _taskResponseRepository;
        private ITaskRecipientsRepository _taskRecipientsRepository;
        private ITaskClassesRepository _taskClassesRepository;
        private IMapper _mapper;
        private IContainerHelper _containerHelper;
        private IMessagingHelper _messagingHelper;

        /// <summary>
        /// The last filter ids and student guid passed to LoadAsync, reused by every reload.
        /// </summary>
        private IEnumerable<string> _filterIds;
        private string _studentGuid;
        private ITaskFilterPage _taskFilterPage;
        /// <summary>
        /// Backs FilteredOnDone and is read during loading to pick to-do or done tasks.
        /// </summary>
        private bool _filterOnDone;
        private bool _isSyncing;

        #endregion
    }
}
