/*
 * Loads a child's responses to a task into an observable collection, looks up a student name by
 * guid, and opens a task's description by id.
 */
using Caltalia.NET.ViewModels.Tasks;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    public interface ITaskResponsesPageModel
    {

        INavigation Navigation { get; set; }

        ObservableCollection<TaskResponseModel> TaskResponses { get; }

        Task LoadResponsesAsync(string childGuid, string taskId);
        Task<string> GetStudentNameAsync(string childGuid);

        void ViewTaskDescription(string taskId);
    }
}
