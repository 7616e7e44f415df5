/*
 * Drives the login screen by reading the cookies held for the login URL, and when the server marks
 * the user as logged in, it exchanges selected session cookies for a token. It then stores that
 * token, replaces the login page with the dashboard and starts a sync. Both the view's Navigated
 * callback and the token command run this one check, NavigateToDashboard. Only the command shows
 * an alert when the logged-in cookie is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Domain;
using Caltalia.NET.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.Pages;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.XF.Helpers;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    public class LoginPageModel : Caltalia.XF.ViewModels.BasePageModel, ILoginPageModel
    {

        private IAppSettings _appSettings;
        private IHttpHelper _httpHelper;
        private ITokenHelper _tokenHelper;
        private ITokenRepository _tokenRepository;
        private ISyncManager _syncManager;
        private IContainerHelper _containerHelper;
        private INavigationHelper _navigationHelper;
        private ILoggingHelper _loggingHelper;
        private IMessagingHelper _messagingHelper;

        /// <summary>
        /// A new Command is built on every read; it wraps GetTokenAsync, so a binding runs the same
        /// dashboard check as Navigated.
        /// </summary>
        public ICommand GetTokenCommand
        {
            get
            {
                return new Command(async () => await GetTokenAsync());
            }
        }

        public bool FSL { get; set; }


        public string LoginUrl
        {
            get
            {
                return "https://" + _appSettings.BaseUrl + "/Login/api/loginui";
            }
        }

        private string _getTokenUrl
        {
            get
            {
                return "https://" + _appSettings.BaseUrl + "/Login/api/gettoken";
            }
        }

        public LoginPageModel(IAppSettings appSettings,
        IHttpHelper httpHelper,
        ITokenHelper tokenHelper,
        ITokenRepository tokenRepository,
        ISyncManager syncManager,
        IContainerHelper containerHelper,
        INavigationHelper navigationHelper,
        ILoggingHelper loggingHelper,
        IMessagingHelper messagingHelper)
        {
            _appSettings = appSettings;
            _httpHelper = httpHelper;
            _tokenHelper = tokenHelper;
            _tokenRepository = tokenRepository;
            _syncManager = syncManager;
            _containerHelper = containerHelper;
            _navigationHelper = navigationHelper;
            _loggingHelper = loggingHelper;
            _messagingHelper = messagingHelper;
        }

        /// <summary>
        /// Runs the cookie check at once; on false it shows the alert on the last page of this
        /// page's navigation stack.
        /// </summary>
        private async Task GetTokenAsync()
        {
            if (!await NavigateToDashboard())
            {
                await Navigation.NavigationStack.Last().DisplayAlert("Unable to get a token.", "", "Ok");
            }
        }

        /// <summary>
        /// Starts true and changes only through Loading's private setter, which raises change
        /// notification via DoPropertyChanged.
        /// </summary>
        private bool _loading = true;

        public bool Loading
        {
            get { return _loading; }
            private set
            {
                DoPropertyChanged(ref _loading, value);
            }
        }

        /// <summary>
        /// Returns a fresh async lambda each time, and as an Action it can't be awaited by the
        /// caller. Loading is cleared first, so the indicator stops even when FSL skips the check.
        /// </summary>
        public Action Navigated
        {
            get {
                return async () =>
                {
                    Loading = false;
                    if (FSL){
                       return;
                    }
                    await NavigateToDashboard();
                };
            }
        }

        /// <summary>
        /// Clears what the HTTP helper holds for LoginUrl, the same URL NavigateToDashboard reads
        /// from.
        /// </summary>
        public void ClearCookies() {
            _httpHelper.ClearCookies(LoginUrl);
        }

        /// <summary>
        /// Returns false with no side effects unless CaltaliaNETLoggedIn equals "yes" ignoring
        /// case, e.g. "YES" passes, while "no" or a missing cookie fails.
        /// </summary>
        private async Task<bool> NavigateToDashboard() {
            var cookies = await _httpHelper.GetCookiesAsync(LoginUrl);
            if (cookies.TryGetValue("CaltaliaNETLoggedIn", out string val) && val.Equals("yes", StringComparison.InvariantCultureIgnoreCase))
            {
                // Only these four cookies go to the token fetch; the full set is kept below in the
                // token record and in app settings.
                var cookieDict = new Dictionary<string, string>();
                cookieDict["SessionSecureA"] = cookies["SessionSecureA"];
                cookieDict["SessionSecureB"] = cookies["SessionSecureB"];
                cookieDict["CaltaliaNETLoggedIn"] = cookies["CaltaliaNETLoggedIn"];
                cookieDict["ASP.NET_SessionId"] = cookies["ASP.NET_SessionId"];

                var token = await _tokenHelper.FetchAsync(cookieDict);
                var tokenObj = await _tokenRepository.FetchAsync();
                // Reuses the stored record when one exists, so only the fields set below are
                // overwritten.
                if (tokenObj == null)
                    tokenObj = new Caltalia.NET.Domain.Token();
                tokenObj.UserGuid = token.User.Guid;
                tokenObj.Secret = token.Secret;
                // Joins every cookie as key=value pairs separated by semicolons, e.g. {A:1, B:2}
                // becomes "A=1;B=2".
                tokenObj.Cookies = String.Join(";", cookies.Select(x => x.Key + "=" + x.Value).ToArray());
                tokenObj.InitialSyncRunning = true;
                _appSettings.Cookies = cookies;
                // Saved before the identity update, the page switch and the sync, so those steps
                // run with the new token already stored.
                await _tokenRepository.SaveAsync(tokenObj);
                _loggingHelper.UpdateUserIdentity();
                // Pops this login page from its own stack, then pushes the dashboard onto the
                // helper's current navigation.
                await this.Navigation.PopAsync();
                var page = (Page)_containerHelper.Resolve<IDashboardNavigatorPage>();
                await _navigationHelper.CurrentNavigation.PushAsync(page);
                // The "SyncStarted" message goes out before Sync is called.
                _messagingHelper.Send("SyncStarted");
                _syncManager.Sync();

                // main/login page is first in stack, so remove it
                if (_navigationHelper.CurrentNavigation.NavigationStack.Count > 1)
                {
                    // Removing index 0 leaves the dashboard as root; the count check keeps the
                    // only page from being removed.
                    _navigationHelper.CurrentNavigation.RemovePage(_navigationHelper.CurrentNavigation.NavigationStack[0]);
                }

                return true;
            }
            return false;
        }
    }
}
