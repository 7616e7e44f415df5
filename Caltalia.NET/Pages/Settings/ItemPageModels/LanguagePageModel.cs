/*
 * Holds the language choice for a settings page. The selected culture starts as whatever the
 * resource helper reports as current. The list of choices is filled once, at construction, from
 * the helper's installed languages.
 */
using System.Globalization;
using System.Collections.ObjectModel;
using Caltalia.Core.ViewModels;
using Caltalia.NET.Helpers;

namespace Caltalia.NET.Pages.Settings.ItemPageModels
{
    public class LanguagePageModel : BaseViewModel, ILanguagePageModel
    {
        private IResourceHelper _resourceHelper;
        private CultureInfo _selectedLanguage;
        public CultureInfo SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }
            set
            {
                DoPropertyChanged(ref _selectedLanguage, value);
            }
        }
        public ObservableCollection<CultureInfo> Languages { get; }

        public LanguagePageModel(IResourceHelper resourceHelper)
        {
            _resourceHelper = resourceHelper;
            // The backing field is set directly here, so the starting culture goes in without
            // passing through the SelectedLanguage setter.
            _selectedLanguage = _resourceHelper.GetCulture();
            Languages = new ObservableCollection<CultureInfo>(_resourceHelper.GetInstalledLanguages());
        }
    }
}
