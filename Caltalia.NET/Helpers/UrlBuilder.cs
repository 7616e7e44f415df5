using Caltalia.Core.Helpers;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using System;
using System.Threading.Tasks;
using System.Web;

namespace Caltalia.NET.Helpers
{
    /// <summary>
    /// Builds URLs on the school's base domain that carry the stored token secret and device id.
    /// </summary>
    public class UrlBuilder : IUrlBuilder
    {
        private IAppSettings _appSettings;
        private ITokenRepository _tokenRepository;
        private IPlatformHelper _platformHelper;

        public UrlBuilder(
            IAppSettings appSettings,
            ITokenRepository tokenRepository,
            IPlatformHelper platformHelper)
        {
            _appSettings = appSettings;
            _tokenRepository = tokenRepository;
            _platformHelper = platformHelper;
        }

        /// <summary>
        /// The given URL is passed as prelogin as it stands, without being joined to the base
        /// domain.
        /// </summary>
        public async Task<string> BuildExternalSessionUrlAsync(string url)
        {
            var sessionUrl = await BuildTokenUrlAsync("login/api/getsession");
            // URL-encoded so its own query string stays inside the prelogin value.
            return sessionUrl + "&prelogin=" + HttpUtility.UrlEncode(url);
        }

        public async Task<string> BuildSessionUrlAsync(string url)
        {
            // Build the url we'll end up at
            var redirUrl = BuildFullUrl(url);

            // Build the URL to pass through the login functionality
            var sessionUrl = await BuildTokenUrlAsync("login/api/getsession");

            // Now the url we ultimately want to end up at
            return sessionUrl + "&prelogin=" + HttpUtility.UrlEncode(redirUrl);
        }

        public async Task<string> BuildTokenUrlAsync(string url)
        {
            // Build the full url with base domain
            var fullUrl = BuildFullUrl(url);

            // Fetch the appropriate secret
            var token = await _tokenRepository.FetchAsync();

            // Create our final url, with the token attached
            char delim = fullUrl.Contains("?") ? '&' : '?';

            return string.Format("{0}{1}ffauth_secret={2}&ffauth_device_id={3}",
                        fullUrl,
                        delim,
                        HttpUtility.UrlEncode(token.Secret),
                        _platformHelper.DeviceId);
        }

        /// <summary>
        /// The prefix check ignores case; leading slashes are trimmed so "/a" and "a" give the same
        /// URL.
        /// </summary>
        private string BuildFullUrl(string url)
        {
            var baseUrl = "https://" + _appSettings.BaseUrl + "/";
            if (!url.StartsWith(baseUrl, StringComparison.OrdinalIgnoreCase))
            {
                //Could just be a path on our base domain, so make the whole thing
                return baseUrl + url.TrimStart('/');
            }
            else
            {
                return url;
            }
        }
    }
}
