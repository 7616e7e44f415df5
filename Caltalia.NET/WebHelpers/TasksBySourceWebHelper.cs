/*
 * Fetches tasks changed since a date, filtered by the task sources already stored locally. It also
 * marks tasks read, loads mark and grade events, and downloads attachments. FetchAsync works in
 * two steps: it posts one filter per known source to get id records, sorts them by last-modified
 * time, then requests the full tasks in pages of fifty. Calls whose URL comes from BuildUrl send
 * the app settings cookies. Mark-as-read and attachment calls instead put the token secret and
 * device id in the query string.
 */
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Domain;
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
    public class TasksBySourceWebHelper : BaseWebHelper, ITasksWebHelper
    {
        private IHttpHelper _httpHelper;
        private IFileHelper _fileHelper;
        private IAppSettings _appSettings;

        private ITasksRepository _tasksRepository;

        /// <summary>
        /// Maximum ids in one byAllIds request. FetchAsync splits the id list into chunks of this
        /// size, so 120 ids make requests of 50, 50 and 20.
        /// </summary>
        private const int _pageSize = 50;

        public TasksBySourceWebHelper(
            IHttpHelper httpHelper,
            IFileHelper fileHelper,
            IAppSettings appSettings,
            ITokenRepository tokenRepository,
            ITasksRepository tasksRepository,
            IPlatformHelper platformHelper) : base(tokenRepository, platformHelper)
        {
            _httpHelper = httpHelper;
            _fileHelper = fileHelper;
            _appSettings = appSettings;
            _tasksRepository = tasksRepository;
        }

        public async Task<TaskDTO[]> FetchAsync(DateTime date)
        {
            var url = await BuildUrl("https://" + _appSettings.BaseUrl + "/api/v2/apps/tasks/allIds/fromDate");

            // Reduces the stored tasks to their distinct Source values in ascending order;
            // grouping and then taking the first item's Source gives the same values as Distinct.
            var sources = (await _tasksRepository.FetchAllAsync()).GroupBy(c => c.Source)
                .Select(c => c.FirstOrDefault().Source)
                .OrderBy(c => c);

            List<GetTaskIdsDtoWithSource> requestData = new List<GetTaskIdsDtoWithSource>();

            // if no source is identified, fetch all tasks.
            if (!sources.Any())
            {
                // SpecifyKind only relabels date as UTC without shifting it, so a local time is
                // sent as if it were already UTC. TasksV2ApiWebHelper differs here, because it
                // converts with ToUniversalTime.
                requestData.Add(new GetTaskIdsDtoWithSource
                {
                    ModifiedAfter = NodaTime.Instant.FromDateTimeUtc(DateTime.SpecifyKind(date, DateTimeKind.Utc))
                });
            }
            else
            {
                // Adds one filter entry per source, each with the same ModifiedAfter; the whole
                // list goes out in a single request.
                foreach (var s in sources)
                {
                    requestData.Add(new GetTaskIdsDtoWithSource
                    {
                        ModifiedAfter = Instant.FromDateTimeUtc(DateTime.SpecifyKind(date, DateTimeKind.Utc)),
                        Source = s
                    });
                }
            }

            // Posts the filters as the body with the app cookies. A null or empty result makes
            // FetchAsync return null rather than an empty array.
            var ids = await _httpHelper.Fetch<TaskId[]>(HttpMethod.Post, url, _appSettings.Cookies, null, requestData);
            if (ids == null || ids.Any() == false)
            {
                return null;
            }
            else
            {
                // Orders the id records by LastModified, so the earliest-modified ids go into the
                // first page.
                ids = ids.OrderBy(id => id.LastModified).ToArray();

                var idsList = ids.ToList();


                url = await BuildUrl("https://" + _appSettings.BaseUrl + "/api/v2/apps/tasks/byAllIds");

                List<TaskDTO> tasksDtos = new List<TaskDTO>();
                while (idsList.Any())
                {

                    // Each pass moves the next fifty ids, or fewer, into the request and removes
                    // them, so the loop ends once the list is empty. Math.Min keeps RemoveRange in
                    // range on a last, shorter page.
                    var requestTaskData = new TaskByAllIdsOptions();


                    // fetch in page sizes
                    requestTaskData.Ids = idsList.Take(_pageSize).ToList();
                    // remove the fetched items
                    idsList.RemoveRange(0, Math.Min(_pageSize, idsList.Count));



                    // Pages are requested one after another, and each page's tasks are appended in
                    // page order.
                    var page = await _httpHelper.Fetch<TaskDTO[]>(HttpMethod.Post, url, _appSettings.Cookies, null, requestTaskData);
                    tasksDtos.AddRange(page);
                }

                return tasksDtos.ToArray();

            }
        }

        /// <summary>
        /// Marks a task read for one user and event version by posting a form field named data
        /// whose value is a JSON string. It uses the _api/1.0 endpoint and authenticates through
        /// the token secret and device id in the query string rather than cookies.
        /// </summary>
        public async Task MarkAsRead(string taskId, long eventVersionId, string userGuid)
        {
            var token = await _tokenRepository.FetchAsync();
            var url = $"https://{_appSettings.BaseUrl}/_api/1.0/tasks/{taskId}/mark_as_read?ffauth_secret={token.Secret}&ffauth_device_id={_platformHelper.DeviceId}";
            // Built by concatenation. For example, guid abc and version 7 give {"recipient":{
            // "type":"user", "guid":"abc"},"eventVersionId":7}.
            var data = "{\"recipient\":{ \"type\":\"user\", \"guid\":\"" + userGuid + "\"},\"eventVersionId\":" + eventVersionId + "}";

            var dictionaryData = new Dictionary<string, string>
            {
                { "data", data }
            };

            await _httpHelper.Send(HttpMethod.Post, url, null, dictionaryData);

        }

        /// <summary>
        /// Reads all mark and grade events for one student on one task from the v2 endpoint, sent
        /// with the app cookies.
        /// </summary>
        public async Task<MarkedRubricDTO[]> FetchMarkedRubric(string taskId, string userGuid)
        {
            var url = await BuildUrl("https://" + _appSettings.BaseUrl + "/api/v2/tasks/" + taskId + "/students/" + userGuid + "/markandgradeevents");

            return await _httpHelper.Fetch<MarkedRubricDTO[]>(HttpMethod.Get, url, _appSettings.Cookies, null);
        }

        /// <summary>
        /// Downloads an attachment and saves it under LocalApplicationData. Nothing is written when
        /// FetchByteArray returns null.
        /// </summary>
        public async Task DownloadFileAsync(string taskId, long resourceId, string fileName)
        {
            var token = await _tokenRepository.FetchAsync();
            var url = string.Format("https://{0}/_api/1.0/tasks/{1}/attachments/{2}?ffauth_device_id={3}&ffauth_secret={4}&released=yes",
                _appSettings.BaseUrl, taskId, resourceId, _platformHelper.DeviceId, token.Secret);

            var bytes = await _httpHelper.FetchByteArray(HttpMethod.Get, url);
            if (bytes != null)
            {
                // For example, task 12, resource 34 and file notes.pdf give 12-34-notes.pdf in
                // that folder.
                var path = _fileHelper.PathCombine(_fileHelper.LocalApplicationData, $"{taskId}-{resourceId}-{fileName}");
                // Rejects a name whose resolved path leaves the folder, such as a fileName with
                // ../../ segments, before anything is written.
                if (!IsInsideFolder(_fileHelper.LocalApplicationData, path))
                {
                    throw new ArgumentException("Invalid attachment file name.", nameof(fileName));
                }
                _fileHelper.WriteAllBytes(path, bytes);
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks that path starts with the folder plus a
        /// trailing separator, so a sibling such as data2 does not pass as inside data. A null or
        /// empty folder means the current directory. The comparison is ordinal, so a path that
        /// differs only in letter case counts as outside.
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
