/*
 * Holds the selectable languages as an observable collection and the currently selected
 * CultureInfo.
 */
using System.Collections.ObjectModel;
using System.Globalization;

namespace Caltalia.NET.Pages.Settings.ItemPageModels
{
    public interface ILanguagePageModel
    {
        CultureInfo SelectedLanguage { get; set; }
        ObservableCollection<CultureInfo> Languages { get; }
    }

}
