/*
 * Loads classes into an observable collection, tracks the selected class and navigation, and
 * offers Unsubscribe.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    public interface IClassPickerPageModel
    {
        GroupModel SelectedClass { get; set; }
        ObservableCollection<GroupModel> Classes { get; }

        Task LoadAsync();
        INavigation Navigation { get; set; }

        void Unsubscribe();
    }
}
