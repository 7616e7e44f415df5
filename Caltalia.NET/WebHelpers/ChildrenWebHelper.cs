/*
 * Fetches the children linked to the user in the stored token through the GraphQL endpoint, and
 * keeps each child's profile picture as a PNG file under local application data.
 * FetchProfileImageAsync checks for the file and writes it through ProfilePicPath, so both steps
 * use the same path. A picture is downloaded once per guid and then reused. Both methods read the
 * token fresh on each call and send its Secret with the platform DeviceId in the query string.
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
    public class ChildrenWebHelper : IChildrenWebHelper
    {
        private IAppSettings _appSettings;
        private IHttpHelper _httpHelper;
        private ITokenRepository _tokenRepository;
        private IFileHelper _fileHelper;
        private IPlatformHelper _platformHelper;

        /// <summary>
        /// Colons are removed to build the file name: guid a:b:c maps to abc.png. Two guids that
        /// differ only in their colons share one file.
        /// </summary>
        private string ProfilePicPath(string userGuid)
        {
            return _fileHelper.PathCombine(_fileHelper.LocalApplicationData, userGuid.Replace(":", "") + ".png");
        }

        public ChildrenWebHelper(IAppSettings appSettings, IHttpHelper httpHelper, ITokenRepository tokenRepository,
            IFileHelper fileHelper, IPlatformHelper platformHelper)
        {
            _appSettings = appSettings;
            _httpHelper = httpHelper;
            _tokenRepository = tokenRepository;
            _fileHelper = fileHelper;
            _platformHelper = platformHelper;
        }

        public async Task<ChildDTO[]> FetchAsync()
        {
            var token = await _tokenRepository.FetchAsync();

            var data = new Dictionary<string, string>
            {
                {"data", "{ users(guid: \"" + token.UserGuid + "\") { children { guid, name, sort_key } } }"}
            };

            var uri =
                $"https://{_appSettings.BaseUrl}/_api/1.0/graphql?ffauth_secret={token.Secret}&ffauth_device_id={_platformHelper.DeviceId}";
            var result = await _httpHelper.Fetch<UsersGraphQLDTO<ChildrenDTO>>(HttpMethod.Post, uri, body: data);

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

            // Every missing or empty layer of the reply returns null, not an empty array.
            if (result.Data.Users.Length == 0)
            {
                return null;
            }

            // Only the first user's children are returned, because the query names a single guid.
            return result.Data.Users.First().Children;
        }

        public async Task FetchProfileImageAsync(string guid)
        {
            // If the file already exists, the download is skipped, so a picture already on disk is
            // not refreshed by this method.
            if (!_fileHelper.FileExists(ProfilePicPath(guid)))
            {
                var token = await _tokenRepository.FetchAsync();


                // The picture is requested with POST. The child's guid, medium size, and the
                // token's Secret and DeviceId all go in the query string.
                var bytes =
                    await _httpHelper.FetchByteArray(HttpMethod.Post,
                        "https://" + _appSettings.BaseUrl + "/profilepic.aspx?guid=" + guid + "&pa=on&size=medium&ffauth_secret=" + token.Secret + "&ffauth_device_id=" + _platformHelper.DeviceId);
                // The bytes are written to the same path the existence check used, so the next
                // call for this guid finds the file and returns at once.
                _fileHelper.WriteAllBytes(ProfilePicPath(guid), bytes);
            }
        }
    }
}
