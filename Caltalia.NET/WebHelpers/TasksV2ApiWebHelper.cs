/*
 * Implements the same interface as TasksBySourceWebHelper, but without the tasks repository.
 * FetchAsync posts a single watermark to get plain integer ids changed since a date, sorts them
 * ascending, and loads the full tasks in pages of fifty through byIds. MarkAsRead,
 * FetchMarkedRubric and DownloadFileAsync build the same requests and file paths as in that class.
 */
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.NET.WebHelpers.DTO;
using NodaTime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Caltalia.NET.WebHelpers
{
    public class TasksV2ApiWebHelper : BaseWebHelper, ITasksWebHelper
    {
        private IHttpHelper _httpHelper;
        private IFileHelper _fileHelper;
        private IAppSettings _appSettings;

        /// <summary>
        /// Ids per byIds request, so 101 ids give pages of 50, 50 and 1.
        /// </summary>
        private const int _pageSize = 50;

        public TasksV2ApiWebHelper(
            IHttpHelper httpHelper,
            IFileHelper fileHelper,
            IAppSettings appSettings,
            ITokenRepository tokenRepository,
            IPlatformHelper platformHelper) : base(tokenRepository, platformHelper)
        {
            _httpHelper = httpHelper;
            _fileHelper = fileHelper;
            _appSettings = appSettings;
        }

        public async Task<TaskDTO[]> FetchAsync(DateTime date)
        {
            var url = await BuildUrl("https://" + _appSettings.BaseUrl + "/api/v2/apps/tasks/ids/filterby");
            // ToUniversalTime converts a Local or Unspecified date to UTC, treating Unspecified as
            // local. This gives the Utc Kind that NodaTime's FromDateTimeUtc requires.
            var watermarkDto = new WatermarkDTO
            {
                watermark = NodaTime.Instant.FromDateTimeUtc(date.ToUniversalTime())
            };
            // A null or empty id array ends the call with null, not an empty array.
            var ids = await _httpHelper.Fetch<int[]>(HttpMethod.Post, url, _appSettings.Cookies, null, watermarkDto);
            if (ids == null || ids.Any() == false)
            {
                return null;
            }
            else
            {
                // Sorts the ids ascending in place, so the first page requests the lowest ids.
                Array.Sort(ids);

                var idsList = ids.ToList();


                url = await BuildUrl("https://" + _appSettings.BaseUrl + "/api/v2/apps/tasks/byIds");

                List<TaskDTO> tasksDtos = new List<TaskDTO>();
                while (idsList.Any())
                {

                    // Each pass moves the next fifty ids, or fewer, into the request and removes
                    // them. Math.Min keeps RemoveRange valid on the last, shorter page.
                    var dto = new IdsDTO();


                    // fetch in page sizes
                    dto.Ids = idsList.Take(_pageSize).ToArray();
                    // remove the fetched items
                    idsList.RemoveRange(0, Math.Min(_pageSize, idsList.Count));



                    // Requests run one at a time, and each page's tasks are appended in page
                    // order.
                    var page = await _httpHelper.Fetch<TaskDTO[]>(HttpMethod.Post, url, _appSettings.Cookies, null, dto);
                    tasksDtos.AddRange(page);
                }

                return tasksDtos.ToArray();

            }
        }

        /// <summary>
        /// Posts a form field named data that holds a JSON recipient and event version to the 1.0
        /// endpoint, authenticated by the token secret and device id in the query string.
        /// </summary>
        public async Task MarkAsRead(string taskId, long eventVersionId, string userGuid)
        {
            var token = await _tokenRepository.FetchAsync();
            var url = $"https://{_appSettings.BaseUrl}/_api/1.0/tasks/{taskId}/mark_as_read?ffauth_secret={token.Secret}&ffauth_device_id={_platformHelper.DeviceId}";
            var data = "{\"recipient\":{ \"type\":\"user\", \"guid\":\"" + userGuid + "\"},\"eventVersionId\":" + eventVersionId + "}";

            var dictionaryData = new Dictionary<string, string>
            {
                { "data", data }
            };

            await _httpHelper.Send(HttpMethod.Post, url, null, dictionaryData);
        }

        /// <summary>
        /// Returns the student's mark and grade events for the task from the v2 endpoint, sent with
        /// the app cookies.
        /// </summary>
        public async Task<MarkedRubricDTO[]> FetchMarkedRubric(string taskId, string userGuid)
        {
            var url = await BuildUrl("https://" + _appSettings.BaseUrl + "/api/v2/tasks/" + taskId + "/students/" + userGuid + "/markandgradeevents");

            return await _httpHelper.Fetch<MarkedRubricDTO[]>(HttpMethod.Get, url, _appSettings.Cookies, null);
        }

        /// <summary>
        /// Saves the attachment as taskId-resourceId-fileName in LocalApplicationData. It throws
        /// ArgumentException if that name resolves outside the folder, and writes nothing if the
        /// download returns null.
        /// </summary>
        public async Task DownloadFileAsync(string taskId, long resourceId, string fileName)
        {
            var token = await _tokenRepository.FetchAsync();
            var url = string.Format("https://{0}/_api/1.0/tasks/{1}/attachments/{2}?ffauth_device_id={3}&ffauth_secret={4}&released=yes",
                _appSettings.BaseUrl, taskId, resourceId, _platformHelper.DeviceId, token.Secret);

            var bytes = await _httpHelper.FetchByteArray(HttpMethod.Get, url);
            if (bytes != null)
            {
                var path = _fileHelper.PathCombine(_fileHelper.LocalApplicationData, $"{taskId}-{resourceId}-{fileName}");
                if (!IsInsideFolder(_fileHelper.LocalApplicationData, path))
                {
                    throw new ArgumentException("Invalid attachment file name.", nameof(fileName));
                }
                _fileHelper.WriteAllBytes(path, bytes);
            }
        }

        /// <summary>
        /// Appends a separator to the resolved folder before the ordinal prefix test, so
        /// /data/app2/x is not taken as inside /data/app.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

    }
}
