/*
 * Sets up filter options as observable header models, offers a clear command, and holds
 * navigation.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;

namespace Caltalia.NET.ViewModels.Tasks
{
    public interface ITaskFilterPageModel
    {
        INavigation Navigation { get; set; }
        ICommand ClearCommand { get; }
        ObservableCollection<BaseFilterHeaderModel> Options { get; }
        Task SetupOptionsAsync();
    }
}
