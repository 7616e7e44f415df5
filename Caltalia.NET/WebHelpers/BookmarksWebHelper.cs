/*
 * Fetches the bookmarks of the user named by the stored token. FetchAsync reads the token, puts
 * its user guid into a GraphQL query sent as a POST body under the key "data", and puts the
 * token's Secret and the platform DeviceId in the query string. It then unwraps the first user of
 * the reply. The token's fields are read with no null check, so a token must be available before
 * the call.
 */
using System;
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
    public class BookmarksWebHelper : IBookmarksWebHelper
    {
        private IAppSettings _appSettings;
        private IHttpHelper _httpHelper;
        private ITokenRepository _tokenRepository;
        private IPlatformHelper _platformHelper;

        public BookmarksWebHelper(IAppSettings appSettings, IHttpHelper httpHelper, ITokenRepository tokenRepository,
            IPlatformHelper platformHelper)
        {
            _appSettings = appSettings;
            _httpHelper = httpHelper;
            _tokenRepository = tokenRepository;
            _platformHelper = platformHelper;
        }

        public async Task<BookmarkDTO[]> FetchAsync()
        {
            var token = await _tokenRepository.FetchAsync();
            // The guid sits between the escaped quotes of the guid argument: guid abc gives
            // users(guid: "abc"). The field list decides which BookmarkDTO properties the reply
            // can fill.
            var data = new Dictionary<string, string>
            {
                {
                    "data",
                    "{ users(guid: \"" + token.UserGuid +
                    "\") { bookmarks { simple_url, deletable, position, read, from { guid, name }, type, title, is_form, form_answered, breadcrumb, guid, created } } }"
                }
            };

            var uri =
                $"https://{_appSettings.BaseUrl}/_api/1.0/graphql?ffauth_secret={token.Secret}&ffauth_device_id={_platformHelper.DeviceId}";
            var result = await _httpHelper.Fetch<UsersGraphQLDTO<BookmarksDTO>>(HttpMethod.Post, uri,
                body: data);

            // A null result, null Data, null Users or an empty Users array each return null rather
            // than an empty array, so callers must treat null as nothing fetched.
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

            // The query names one guid, so any further users in the reply are ignored.
            return result.Data.Users.First().Bookmarks;
        }
    }
}
