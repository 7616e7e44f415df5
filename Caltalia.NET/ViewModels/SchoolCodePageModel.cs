using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Caltalia.Core.Helpers;
using Caltalia.NET.Helpers;
using Caltalia.NET.Pages;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.XF.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    /// <summary>
    /// Drives the school code page: looks the code up, keeps the school's site for the session and
    /// opens the sign-in page for it.
    /// </summary>
    public class SchoolCodePageModel : BasePageModel, ISchoolCodePageModel
    {
        private ISchoolCodeHelper _schoolCodeHelper;
        private IAppSettings _appSettings;
        private ITokenRepository _tokenRepository;
        private IContainerHelper _containerHelper;
        private INamesAndIdentifiers _namesAndIdentifiers;

        private string _schoolCode;
        private bool _busy;
        private bool _invalid;
        private bool _networkAvailable = true;

        public string Title => _namesAndIdentifiers.AppName;

        public string SchoolCode
        {
            get { return _schoolCode; }
            set { DoPropertyChanged(ref _schoolCode, value); }
        }

        public ICommand ValidateAndFetch { get; }

        public Color BackgroundColor => Color.FromRgb(64, 120, 169);
        public Color TitleBackgroundColor => Color.FromRgb(112, 170, 220);

        public bool Busy
        {
            get { return _busy; }
            private set { DoPropertyChanged(ref _busy, value); }
        }

        public bool Invalid
        {
            get { return _invalid; }
            private set { DoPropertyChanged(ref _invalid, value); }
        }

        public bool NetworkAvailable => _networkAvailable;

        /// <summary>
        /// Always true, so the page keeps polling the network for as long as it is shown.
        /// </summary>
        public bool CheckNetwork => true;

        public SchoolCodePageModel(
            ISchoolCodeHelper schoolCodeHelper,
            IAppSettings appSettings,
            ITokenRepository tokenRepository,
            IContainerHelper containerHelper,
            INamesAndIdentifiers namesAndIdentifiers)
        {
            _schoolCodeHelper = schoolCodeHelper;
            _appSettings = appSettings;
            _tokenRepository = tokenRepository;
            _containerHelper = containerHelper;
            _namesAndIdentifiers = namesAndIdentifiers;

            ValidateAndFetch = new Command(async () => await ValidateAndFetchAsync());
        }

        /// <summary>
        /// The value is stored at once, so a read straight after sees it. The page polls from a
        /// pool thread, so the change is raised on the main thread.
        /// </summary>
        public void Refresh()
        {
            var available = Connectivity.NetworkAccess == NetworkAccess.Internet;
            if (available == _networkAvailable)
                return;

            _networkAvailable = available;
            Device.BeginInvokeOnMainThread(() => DoPropertyChanged(nameof(NetworkAvailable)));
        }

        private async Task ValidateAndFetchAsync()
        {
            if (Busy)
                return;

            var code = SchoolCode?.Trim();
            if (string.IsNullOrEmpty(code))
            {
                Invalid = true;
                return;
            }

            Invalid = false;
            Busy = true;
            try
            {
                var school = await _schoolCodeHelper.FetchAsync(code);

                // The school must exist and be enabled.
                if (string.IsNullOrEmpty(school.Address) || !(school.Exists && school.Enabled))
                {
                    Invalid = true;
                    return;
                }

                _appSettings.BaseUrl = school.Address;
                _appSettings.SchoolName = school.Name;
                _appSettings.InstallationId = school.InstallationId;

                // The token row is where the next start reads the site from; sign-in later adds
                // the user and secret to the same row.
                var token = await _tokenRepository.FetchAsync() ?? new Domain.Token();
                token.BaseUrl = school.Address;
                token.SchoolName = school.Name;
                token.InstallationId = school.InstallationId;
                await _tokenRepository.SaveAsync(token);

                // A ".." staging code is the support path: its sign-in page is the FSL one, with
                // the private login methods and "Get Token".
                var page = (Page)_containerHelper.Resolve<ILoginPage>(new TypedParameter(typeof(bool), code.StartsWith("..")));
                await Navigation.PushAsync(page);
            }
            finally
            {
                Busy = false;
            }
        }
    }
}
