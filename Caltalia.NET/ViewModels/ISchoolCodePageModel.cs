/*
 * Backs a school code entry page: the entered code, a validate-and-fetch command, colours, busy
 * and invalid states, network flags and a Refresh method.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    public interface ISchoolCodePageModel : Caltalia.XF.ViewModels.IBasePageModel
    {
        string Title { get; }
        string SchoolCode { get; set; }
        ICommand ValidateAndFetch { get; }
        Color BackgroundColor { get; }
        Color TitleBackgroundColor { get; }
        bool Busy { get; }
        bool Invalid { get; }
        bool NetworkAvailable { get; }
        bool CheckNetwork { get; }
        void Refresh();
    }
}
