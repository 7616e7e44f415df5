/*
 * Backs a bookmarks list: loads bookmarks into an observable collection, selects one by object or
 * guid, filters on recommended or personal, and holds a ShowBookmark callback and navigation.
 */
using Caltalia.NET.Domain;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Bookmarks
{
    public interface IBookmarksPageModel
    {
        ObservableCollection<Bookmark> Bookmarks { get; }
        Task SelectBookmark(Bookmark bookmark);
        Task SelectBookmark(string guid);

        Action ShowBookmark { get; set; }
        Task LoadAsync();

        ICommand FilterOnRecommended { get; }
        ICommand FilterOnPersonal { get; }

        INavigation Navigation { get; set; }
    }
}
