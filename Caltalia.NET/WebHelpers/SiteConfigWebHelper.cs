/*
 * Fetches site-wide configuration with a GraphQL POST. The stored token is used only for the
 * Secret in the query string, since the query names no user. The reply is deserialized straight
 * into SiteConfigDTO with no unwrapping or null checks, so whatever Fetch yields is returned as
 * is.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.NET.WebHelpers.DTO;

namespace Caltalia.NET.WebHelpers
{
    public class SiteConfigWebHelper : ISiteConfigWebHelper
    {
        private IAppSettings _appSettings;
        private IHttpHelper _httpHelper;
        private ITokenRepository _tokenRepository;
        private IPlatformHelper _platformHelper;

        public SiteConfigWebHelper(IAppSettings appSettings, IHttpHelper httpHelper, ITokenRepository tokenRepository,
            IPlatformHelper platformHelper)
        {
            _appSettings = appSettings;
            _httpHelper = httpHelper;
            _tokenRepository = tokenRepository;
            _platformHelper = platformHelper;
        }

        public async Task<SiteConfigDTO> FetchAsync()
        {
            var token = await _tokenRepository.FetchAsync();

            // Unlike the other queries, this one has no user argument. It asks only for the
            // configuration fields listed here.
            var data = new Dictionary<string, string>
            {
                {
                    "data",
                    "{ configuration { week_start_day, weekend_days, native_app_capabilities, notice_group_guid, netMedia_url, schoolpost_url } }"
                }
            };

            var uri =
                $"https://{_appSettings.BaseUrl}/_api/1.0/graphql?ffauth_secret={token.Secret}&ffauth_device_id={_platformHelper.DeviceId}";
            return await _httpHelper.Fetch<SiteConfigDTO>(HttpMethod.Post, uri, body: data);
        }
    }
}
