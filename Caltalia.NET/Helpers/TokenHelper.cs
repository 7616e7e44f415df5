/*
 * Gets a login token for this device and app, registers the device's push id against that token's
 * secret, and checks whether a stored secret is still valid. FetchAsync sends the session cookies
 * to gettoken and passes the parsed TokenResult straight to UpdateAsync, so a fresh token is tied
 * to push delivery before it is returned. VerifyAsync reads the secret from the token repository
 * instead of taking it as an argument. Every request is built on the BaseUrl setting over https
 * and names the device by its DeviceId.
 */
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Caltalia.NET.Helpers
{
    public class TokenHelper : ITokenHelper
    {
        private ILog _log;
        private IHttpHelper _httpHelper;
        private IAppSettings _appSettings;
        private IPlatformHelper _platformHelper;
        private ITokenRepository _tokenRepository;
        private INamesAndIdentifiers _namesAndIdentifiers;

        public TokenHelper(
            ILog log,
            IHttpHelper httpHelper,
            IAppSettings appSettings,
            IPlatformHelper platformHelper,
            ITokenRepository tokenRepository,
            INamesAndIdentifiers namesAndIdentifiers)
        {
            _log = log;
            _httpHelper = httpHelper;
            _appSettings = appSettings;
            _platformHelper = platformHelper;
            _tokenRepository = tokenRepository;
            _namesAndIdentifiers = namesAndIdentifiers;
        }

        /// <summary>
        /// Fetches a token using the given session cookies, then registers this device's push id
        /// against it.
        /// </summary>
        public async Task<TokenResult> FetchAsync(Dictionary<string, string> cookies)
        {
            string url = "https://" + _appSettings.BaseUrl +
                "/Login/api/gettoken?" +
                "device_id=" + _platformHelper.DeviceId +
                "&app_id=" + _namesAndIdentifiers.AppId;

            // Only this request is given the session cookies; the updatetoken and verifytoken
            // calls pass none.
            TokenResult token = await _httpHelper.Fetch<TokenResult>(HttpMethod.Get, url, cookies);
            await UpdateAsync(token);
            return token;
        }

        public async Task UpdateAsync(TokenResult token)
        {
            var pushId = _platformHelper.PushId;

            // Logs the push id between the markers AZ and ZA, each side padded with a newly
            // generated GUID.
            _log.I(Guid.NewGuid().ToString() + "AZ" + pushId + "ZA" + Guid.NewGuid().ToString());

            // Push registration is skipped when there is no push id or only the bare "firebase:"
            // prefix.
            if (string.IsNullOrEmpty(pushId) || pushId == "firebase:")
            {
                // The literal text null is logged for both skipped cases, including the bare
                // prefix.
                _log.I("null");
                return;
            }

            // Uses the secret of the token passed in, not the one held by the token repository.
            string url = "https://" + _appSettings.BaseUrl +
                "/Login/api/updatetoken?" +
                "ffauth_device_id=" + _platformHelper.DeviceId +
                "&ffauth_secret=" + token.Secret +
                "&push_id=" + pushId +
                "&app_id=" + _namesAndIdentifiers.AppId;

            // The reply is decoded only to be logged.
            var result = await _httpHelper.FetchByteArray(HttpMethod.Get, url);
            // Encoding.Default is the platform's default encoding, so the logged text can vary by
            // platform.
            var text = System.Text.Encoding.Default.GetString(result);

            _log.I(text);
        }

        /// <summary>
        /// Asks the server whether the stored token secret is still valid for this device.
        /// </summary>
        public async Task<TokenVerifyResult> VerifyAsync()
        {
            // The secret sent here is whatever the repository holds, so a newly fetched token is
            // checked only after it has been stored there.
            var token = await _tokenRepository.FetchAsync();
            string url = "https://" + _appSettings.BaseUrl + "/Login/api/verifytoken?" +
                "ffauth_device_id=" + _platformHelper.DeviceId +
                "&ffauth_secret=" + token.Secret;

            return await _httpHelper.Fetch<TokenVerifyResult>(HttpMethod.Get, url);
        }
    }

    /// <summary>
    /// Maps the token XML reply: the secret element and the user's guid attribute.
    /// </summary>
    [XmlRoot("token")]
    public class TokenResult
    {
        [XmlElement("secret")]
        public string Secret
        {
            get;
            set;
        }

        [XmlElement("user")]
        public User User
        {
            get;
            set;
        }
    }

    public class User
    {
        [XmlAttribute("guid")]
        public string Guid
        {
            get;
            set;
        }
    }

    public class TokenVerifyResult
    {
        public bool Valid
        {
            get;
            set;
        }
    }
}
