using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Tasks
{
    public interface IStudentTaskListPageModel
    {
        string StudentGuid { get; }
        string PageTitle { get; }
        /// <summary>
        /// True while the list is showing only completed tasks.
        /// </summary>
        bool FilteredOnDone { get; }
        ObservableCollection<TaskModel> Tasks { get; }
        TaskModel SelectedTask { get; set; }

        INavigation Navigation { get; set; }

        /// <summary>
        /// Loads the tasks for one student, limited by the filter ids.
        /// </summary>
        Task LoadAsync(string guid, IEnumerable<string> filterIds);
        // FILTERING
        ICommand FilterCommand { get; }

        // SORTING
        ICommand SortCommand { get; }

        // FILTERING BY STATUS
        ICommand FilterOnToDo { get; }
        ICommand FilterOnDone { get; }
        ICommand SyncCommand { get; }
        /// <summary>
        /// Bound to the list's pull-to-refresh indicator; cleared once a sync is requested, not when it ends.
        /// </summary>
        bool IsSyncing { get; set; }
        IChildModel Child { get; }

        // TASK RESPONSE
        Action<TaskModel> DisplayTaskResponses { get; set; }

        // Live-update listener
        void AddTasksListener();
        /// <summary>
        /// Pair with AddTasksListener to stop live updates.
        /// </summary>
        void RemoveTasksListener();
    }
}
