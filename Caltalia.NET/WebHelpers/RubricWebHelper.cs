/*
 * Fetches the rubric of one task with a GET to the v2 tasks API. The URL is passed through the
 * inherited BuildUrl before use, and the configured cookies are sent with the request.
 */
using System.Threading.Tasks;
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.NET.WebHelpers.DTO;

namespace Caltalia.NET.WebHelpers
{
    public class RubricWebHelper : BaseWebHelper, IRubricWebHelper
    {
        private IHttpHelper _httpHelper;
        private IAppSettings _appSettings;

        public RubricWebHelper(IHttpHelper httpHelper, IAppSettings appSettings, ITokenRepository tokenRepository,
            IPlatformHelper platformHelper) : base(tokenRepository, platformHelper)
        {
            _httpHelper = httpHelper;
            _appSettings = appSettings;
        }

        public async Task<RubricDTO> FetchAsync(string taskId)
        {
            // taskId becomes a path segment, so taskId 7 gives /api/v2/tasks/7/rubric before
            // BuildUrl runs.
            var url = await BuildUrl("https://" + _appSettings.BaseUrl + "/api/v2/tasks/" + taskId + "/rubric");
            return await _httpHelper.Fetch<RubricDTO>(System.Net.Http.HttpMethod.Get, url, _appSettings.Cookies);
        }
    }
}
