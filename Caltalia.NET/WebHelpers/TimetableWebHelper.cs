/*
 * Fetches the signed-in user's timetable events between two times through a GraphQL endpoint. The
 * token supplies the user guid for the query and the secret for the URL. The query is posted as a
 * form field named data, and the reply is unwrapped from GraphQLDTO.
 */
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.NET.WebHelpers.DTO;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Caltalia.NET.WebHelpers
{
    public class TimetableWebHelper : ITimetableWebHelper
    {
        private IAppSettings _appSettings;
        private IHttpHelper _httpHelper;
        private ITokenRepository _tokenRepository;
        private IPlatformHelper _platformHelper;

        public TimetableWebHelper(
            IAppSettings appSettings,
            IHttpHelper httpHelper,
            ITokenRepository tokenRepository,
            IPlatformHelper platformHelper)
        {
            _appSettings = appSettings;
            _httpHelper = httpHelper;
            _tokenRepository = tokenRepository;
            _platformHelper = platformHelper;
        }

        public async Task<EventDTO[]> FetchAsync(DateTime start, DateTime end)
        {
            var token = await _tokenRepository.FetchAsync();

            // The "s" format writes the time without an offset and Z is appended, so start and end
            // are sent as UTC whatever their Kind; a local 9:00 goes out as 09:00Z.
            var query = "{ events(start: \"" + start.ToString("s") + "Z\", for_guid: \"" + token.UserGuid + "\", end: \"" + end.ToString("s") + "Z\") { end, location, start, subject, description, guid, attendees { role, principal { guid, name } } }}";
            var data = new Dictionary<string, string>
            {
                { "data", query }
            };
            var fetchResult = await _httpHelper.Fetch<GraphQLDTO<EventsDTO>>(HttpMethod.Post, "https://" + _appSettings.BaseUrl + "/_api/1.0/graphql?ffauth_secret=" + token.Secret + "&ffauth_device_id=" + _platformHelper.DeviceId, null, data);

            // Returns null both when the fetch yields nothing and when the response has no data
            // object.
            if (fetchResult == null)
            {
                return null;
            }

            if (fetchResult.Data == null)
            {
                return null;
            }

            return fetchResult.Data.Events;
        }

    }
}
