/*
 * Declares how a TaskSortOrder is chosen: EnumOption-wrapped options, a read-write selected value,
 * a close command and a settable INavigation.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Tasks
{
    public interface ITaskSortOrderPageModel
    {
        INavigation Navigation { get; set; }

        ICommand CloseCommand { get; }
        ObservableCollection<EnumOption<Caltalia.NET.Pages.TaskSortOrder>> Options { get; }
        Caltalia.NET.Pages.TaskSortOrder SelectedSortOrder { get; set; }
    }
}
