/*
 * Reports the signed-in user's identity through IPendoHelper. On a background task it reads the
 * stored token, then either resets the visitor or switches to one built from the token, app role,
 * device ID and OS version. UpdateUserIdentity returns at once, before the token is fetched.
 */
using Android.OS;
using Android.Webkit;
using Caltalia.NET.Domain;
using Caltalia.NET.Repositories;
using Caltalia.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caltalia.Core.Android.Helpers
{
	public class LoggingHelper : ILoggingHelper
	{
		ITokenRepository _tokenRepository;
		INamesAndIdentifiers _namesAndIdentifiers;
		IPlatformHelper _platformHelper;
		IPendoHelper _pendoHelper;

		public LoggingHelper(ITokenRepository tokenRepository, INamesAndIdentifiers namesAndIdentifiers, IPlatformHelper platformHelper,IPendoHelper pendoHelper)
		{
			_tokenRepository = tokenRepository;
			_namesAndIdentifiers = namesAndIdentifiers;
			_platformHelper = platformHelper;
			_pendoHelper = pendoHelper;
		}

		public void UpdateUserIdentity()
        {
            Task.Run(async () =>
                {
                    Token currentToken = await _tokenRepository.FetchAsync();
                    // With no token or no base URL, the visitor is reset by passing null for all
                    // four arguments.
                    if(currentToken == null || string.IsNullOrEmpty(currentToken.BaseUrl))
                    {
                        _pendoHelper.SwitchVisitor(null, null, null, null);
                        return;
                    }

                    string userGuid = currentToken.UserGuid;
                    string installationId = currentToken.InstallationId;
                    string role = _namesAndIdentifiers.App.ToString();
                    string baseUrl = currentToken.BaseUrl;
                    string deviceId = _platformHelper.DeviceId;
                    string system = $"v{Build.VERSION.Release}, api: {Build.VERSION.SdkInt}";

                    // A token with an installation ID gives "Installation:id:guid", otherwise (null
                    // or empty) "guid@baseUrl".
                    string visitorId = string.IsNullOrEmpty(installationId) ? (userGuid + "@" + baseUrl) : "Installation:" + installationId + ":" + userGuid;
                    // The account is the installation ID when present; an empty one becomes null.
                    string accountId = string.IsNullOrEmpty(installationId) ? null : installationId;

                    // Keys role, site, device and system are sent as visitor metadata; the string
                    // values are passed where Java.Lang.Object is expected.
                    Dictionary<string, Java.Lang.Object> visitorData = new Dictionary<string, Java.Lang.Object>();
                    visitorData.Add("role", role);
                    visitorData.Add("site", baseUrl);
                    visitorData.Add("device", deviceId);
                    visitorData.Add("system", system);

                    // Only visitor data is sent; this call always passes null for account data.
                    _pendoHelper.SwitchVisitor(visitorId, accountId, visitorData, null);
                }
            );
        }
	}
}
