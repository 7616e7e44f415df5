/*
 * Downloads every school-post message by paging through the v2 API 100 at a time and merges the
 * pages into one SchoolPostMessagesDTO. The first page's object is kept as the result, so every
 * field other than Messages comes from that page. Its Messages array is then replaced by the
 * merged list.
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
    public class SchoolPostMessagesWebHelper : BaseWebHelper, ISchoolPostMessagesWebHelper
    {
        private IHttpHelper _httpHelper;
        private IAppSettings _appSettings;

        public SchoolPostMessagesWebHelper(IHttpHelper httpHelper, IAppSettings appSettings,
            ITokenRepository tokenRepository, IPlatformHelper platformHelper)
            : base(tokenRepository, platformHelper)
        {
            _httpHelper = httpHelper;
            _appSettings = appSettings;
        }
        public async Task<SchoolPostMessagesDTO> FetchAsync()
        {
            var pageSize = 100;
            SchoolPostMessagesDTO firstPage = null;
            List<SchoolPostMessageDTO> messages = new List<SchoolPostMessageDTO>();

            // The loop has no fixed end. Each pass moves offset by pageSize, and the loop stops
            // only at a short page.
            for (var offset = 0; ; offset += pageSize)
            {
                // Each page's URL goes through BuildUrl again. The include parameter asks for each
                // message's textIntro.
                var url = await BuildUrl($"https://{_appSettings.BaseUrl}/api/v2/school-post/messages" +
                    $"?limit={pageSize}&offset={offset}&include=messages.textIntro");
                var dto = await _httpHelper.Fetch<SchoolPostMessagesDTO>(HttpMethod.Get, url, _appSettings.Cookies);

                // always keep the first returned object
                if (firstPage == null)
                {
                    firstPage = dto;
                }

                messages.AddRange(dto.Messages);
                // Example: with 230 messages, offsets 0, 100 and 200 return 100, 100 and 30
                // messages, and the third page ends the loop. When the total is an exact multiple
                // of 100, one extra request returns an empty page.
                if (dto.Messages.Length < pageSize)
                    break;
            }

            firstPage.Messages = messages.ToArray();
            return firstPage;
        }
    }
}
