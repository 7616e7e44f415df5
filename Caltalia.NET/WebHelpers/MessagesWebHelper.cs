/*
 * Reads the stored user's messages and sets the read or archived flag of a single message, all
 * through the same GraphQL endpoint. Every method first loads the token. Its user guid goes into
 * the query or mutation text, and its Secret and the platform DeviceId go into the query string.
 * FetchAsync unwraps the first user of the reply. The two update methods post a mutation with Send
 * and read nothing back.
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
    public class MessagesWebHelper : IMessagesWebHelper
    {
        private IAppSettings _appSettings;
        private IHttpHelper _httpHelper;
        private ITokenRepository _tokenRepository;
        private IPlatformHelper _platformHelper;

        public MessagesWebHelper(IAppSettings appSettings, IHttpHelper httpHelper, ITokenRepository tokenRepository,
            IPlatformHelper platformHelper)
        {
            _appSettings = appSettings;
            _httpHelper = httpHelper;
            _tokenRepository = tokenRepository;
            _platformHelper = platformHelper;
        }

        public async Task<MessageDTO[]> FetchAsync()
        {
            var token = await _tokenRepository.FetchAsync();
            // The query asks for id among the message fields. That id is the value UpdateRead and
            // UpdateArchived take to address one message.
            var data = new Dictionary<string, string>
            {
                {
                    "data",
                    "{ users(guid: \"" + token.UserGuid +
                    "\") { messages { from { guid, name }, sent, archived, id, single_to { guid, name }, all_recipients, read, body } } }"
                }
            };

            var uri =
                $"https://{_appSettings.BaseUrl}/_api/1.0/graphql?ffauth_secret={token.Secret}&ffauth_device_id={_platformHelper.DeviceId}";
            var result = await _httpHelper.Fetch<UsersGraphQLDTO<MessagesDTO>>(HttpMethod.Post, uri, body: data);

            // A null reply, null Data, or null or empty Users each return null.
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

            // Only the first user's messages are returned.
            return result.Data.Users.First().Messages;
        }

        /// <summary>
        /// Builds a mutation for one id. For example, id 42 with read true gives ids: [42] and
        /// new_read: true. The bool is written out as a lowercase literal because C# bool.ToString
        /// would give True.
        /// </summary>
        public async Task UpdateRead(long id, bool read)
        {
            var token = await _tokenRepository.FetchAsync();
            var data = new Dictionary<string, string>
            {
                {
                    "data",
                    "mutation M { result: messages( ids: [" + id + "], user_guid: \"" +
                    token.UserGuid + "\", new_read: " + (read ? "true" : "false") + " ) { } }"
                }
            };

            var url =
                $"https://{_appSettings.BaseUrl}/_api/1.0/graphql?ffauth_secret={token.Secret}&ffauth_device_id={_platformHelper.DeviceId}";
            // No result is read back, so the caller must fetch again to see the changed flag.
            await _httpHelper.Send(HttpMethod.Post, url, body: data);
        }

        /// <summary>
        /// Uses the same mutation shape as UpdateRead but sets new_archive instead. For example,
        /// archived false gives new_archive: false.
        /// </summary>
        public async Task UpdateArchived(long id, bool archived)
        {
            var token = await _tokenRepository.FetchAsync();
            var data = new Dictionary<string, string>
            {
                {
                    "data",
                    "mutation M { result: messages( ids: [" + id + "], user_guid: \"" +
                    token.UserGuid + "\", new_archive: " + (archived ? "true" : "false") + " ) { } }"
                }
            };

            var url =
                $"https://{_appSettings.BaseUrl}/_api/1.0/graphql?ffauth_secret={token.Secret}&ffauth_device_id={_platformHelper.DeviceId}";
            await _httpHelper.Send(HttpMethod.Post, url, body: data);
        }
    }
}
