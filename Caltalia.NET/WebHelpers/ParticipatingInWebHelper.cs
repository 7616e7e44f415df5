/*
 * Builds a GraphQL query for the signed-in user's participating_in list, posts it to the GraphQL
 * endpoint with the stored token's secret and this device's id in the query string, and returns
 * the entries of the first user in the response. The token is read before the query is built
 * because its user guid goes into the query text and its secret into the URL.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.NET.WebHelpers.DTO;

namespace Caltalia.NET.WebHelpers
{
    /// <summary>
    /// Fetches the classes the signed-in user participates in, with their sort key and personal
    /// colour.
    /// </summary>
    public class ParticipatingInWebHelper : IParticipatingInWebHelper
    {
        private IAppSettings _appSettings;
        private IHttpHelper _httpHelper;
        private ITokenRepository _tokenRepository;
        private IPlatformHelper _platformHelper;

        public ParticipatingInWebHelper(IAppSettings appSettings, IHttpHelper httpHelper,
            ITokenRepository tokenRepository, IPlatformHelper platformHelper)
        {
            _appSettings = appSettings;
            _httpHelper = httpHelper;
            _tokenRepository = tokenRepository;
            _platformHelper = platformHelper;
        }

        public async Task<ClassPreferenceDTO[]> FetchAsync()
        {
            var token = await _tokenRepository.FetchAsync();
            // The user guid is concatenated straight into the query, so the text stays valid only
            // while the guid holds no double quote.
            var data = new Dictionary<string, string>
            {
                {
                    "data",
                    "{ users(guid: \"" + token.UserGuid +
                    "\") { participating_in { guid, sort_key, name, personal_colour } } }"
                }
            };

            var uri =
                $"https://{_appSettings.BaseUrl}/_api/1.0/graphql?ffauth_secret={token.Secret}&ffauth_device_id={_platformHelper.DeviceId}";
            var result = await _httpHelper.Fetch<UsersGraphQLDTO<ParticipatingInDTO>>(HttpMethod.Post, uri, body: data);

            // Every missing or empty level of the response becomes null, so callers cannot tell a
            // failed request from a user with no classes.
            if (result == null)
            {
                return null;
            }

            if (result.Data == null)
            {
                return null;
            }

            if (result.Data.Users == null)
            {
                return null;
            }

            if (result.Data.Users.Length == 0)
            {
                return null;
            }

            // The empty check above guarantees an element, so FirstOrDefault never yields null
            // here.
            return result.Data.Users.FirstOrDefault().ParticipatingIn;
        }
    }
}
