/*
 * Fetches the groups of the user in the stored token with a GraphQL POST. The reply is read
 * through GroupsGraphQLDTO, whose Data holds Groups directly, so no first-user unwrap is needed.
 * The token supplies the guid inside the query and the Secret in the query string.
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
    public class GroupsWebHelper : IGroupsWebHelper
    {
        private IAppSettings _appSettings;
        private IHttpHelper _httpHelper;
        private ITokenRepository _tokenRepository;
        private IPlatformHelper _platformHelper;

        public GroupsWebHelper(IAppSettings appSettings, IHttpHelper httpHelper, ITokenRepository tokenRepository,
            IPlatformHelper platformHelper)
        {
            _appSettings = appSettings;
            _httpHelper = httpHelper;
            _tokenRepository = tokenRepository;
            _platformHelper = platformHelper;
        }

        public async Task<GroupDTO[]> FetchAsync()
        {
            var token = await _tokenRepository.FetchAsync();

            // The user guid appears twice. It selects the groups, and it is passed as for_guid to
            // each member's targets, so targets are requested for that same user.
            var data = new Dictionary<string, string>
            {
                {
                    "data",
                    "{ groups(guid: \"" + token.UserGuid +
                    "\") { guid, sort_key, name, members { targets(for_guid: \"" + token.UserGuid +
                    "\") { target }, principal { evaluated_role, sort_key, name, guid } }, personal_colour } }"
                }
            };

            var uri =
                $"https://{_appSettings.BaseUrl}/_api/1.0/graphql?ffauth_secret={token.Secret}&ffauth_device_id={_platformHelper.DeviceId}";
            var result = await _httpHelper.Fetch<GroupsGraphQLDTO>(HttpMethod.Post, uri, body: data);

            // A null reply, null Data, null Groups or zero groups all return null, so callers
            // cannot tell an empty membership from a failed fetch.
            if (result == null)
            {
                return null;
            }

            if (result.Data == null)
            {
                return null;
            }

            if (result.Data.Groups == null)
            {
                return null;
            }

            if (result.Data.Groups.Length == 0)
            {
                return null;
            }

            // The array is returned as the reply orders it. Nothing here sorts it by sort_key.
            return result.Data.Groups;
        }
    }
}
