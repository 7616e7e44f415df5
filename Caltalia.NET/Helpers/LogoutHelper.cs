/*
 * Logs the user out in a fixed sequence. It builds the token-deletion URL, which carries the
 * current secret, before the local database is invalidated and deleted. It then sends that
 * request, refreshes the logging identity, removes the settings file from local application data,
 * and restarts the app.
 */
using Caltalia.Core.Database;
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Caltalia.NET.Helpers
{
    public class LogoutHelper : ILogoutHelper
    {
        private IApp _app;
        private ILocalDatabase _localDatabase;
        private IHttpHelper _httpHelper;
        private IUrlBuilder _urlBuilder;
        private INamesAndIdentifiers _namesAndIdentifiers;
        private ILoggingHelper _loggingHelper;

        public LogoutHelper(
            IApp app,
            ILocalDatabase localDatabase,
            IHttpHelper httpHelper,
            IUrlBuilder urlBuilder,
            INamesAndIdentifiers namesAndIdentifiers,
            ILoggingHelper loggingHelper)
        {
            _app = app;
            _localDatabase = localDatabase;
            _httpHelper = httpHelper;
            _urlBuilder = urlBuilder;
            _namesAndIdentifiers = namesAndIdentifiers;
            _loggingHelper = loggingHelper;
        }

        /// <summary>
        /// Takes the app from Xamarin.Forms Application.Current with an explicit cast, which throws
        /// InvalidCastException if the running application does not implement IApp.
        /// </summary>
        public LogoutHelper(
            ILocalDatabase localDatabase,
            IHttpHelper httpHelper,
            IUrlBuilder urlBuilder,
            INamesAndIdentifiers namesAndIdentifiers,
            ILoggingHelper loggingHelper)
        {
            _app = (IApp)Xamarin.Forms.Application.Current;
            _localDatabase = localDatabase;
            _httpHelper = httpHelper;
            _urlBuilder = urlBuilder;
            _namesAndIdentifiers = namesAndIdentifiers;
            _loggingHelper = loggingHelper;
        }

        public async Task PerformLogout()
        {
            // invalidate accessToken
            string url = await _urlBuilder.BuildTokenUrlAsync("login/api/deletetoken?app_id=" + _namesAndIdentifiers.AppId);
            await _localDatabase.InvalidateAndDelete();
            // The request is sent with GET and logout reads no response from it, so the steps that
            // follow do not depend on the server's answer.
            _httpHelper.Send(HttpMethod.Get, url);

            _loggingHelper.UpdateUserIdentity();

            // delete settings file
            string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "settings.config");
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }

            // restart
            await _app.RestartApp();
        }
    }
}
