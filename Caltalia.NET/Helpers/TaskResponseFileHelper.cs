/*
 * Downloads a task response file from the school server into app-local storage, and checks for or
 * opens that local copy. All three public methods share LocalFilePath, so a file is looked up and
 * opened under the same name it was saved under. DownloadFileAsync fetches a token first and
 * writes only when bytes came back.
 */
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Caltalia.NET.Helpers
{
    public class TaskResponseFileHelper : ITaskResponseFileHelper
    {
        private IFileHelper _fileHelper;
        private IPlatformHelper _platformHelper;
        private IHttpHelper _httpHelper;
        private ITokenRepository _tokenRepository;
        private IFileViewer _fileViewer;
        private IAppSettings _appSettings;

        public TaskResponseFileHelper(
            IFileHelper fileHelper,
            IPlatformHelper platformHelper,
            IHttpHelper httpHelper,
            ITokenRepository tokenRepository,
            IFileViewer fileViewer,
            IAppSettings appSettings)
        {
            _fileHelper = fileHelper;
            _platformHelper = platformHelper;
            _httpHelper = httpHelper;
            _tokenRepository = tokenRepository;
            _fileViewer = fileViewer;
            _appSettings = appSettings;
        }

        public bool FileExists(string eventGuid, long fileResourceId, string fileName)
        {
            return _fileHelper.FileExists(LocalFilePath(eventGuid, fileResourceId, fileName));
        }

        private string LocalFilePath(string eventGuid, long fileResourceId, string fileName)
        {
            // Builds eventGuid-resourceId-name. For example, guid abc, id 42 and "docs/report.pdf"
            // give "abc-42-report.pdf". The inner GetFileName strips folders from the supplied
            // name; the outer one drops anything up to a separator in the combined string.
            var localName = System.IO.Path.GetFileName(string.Format("{0}-{1}-{2}",
                eventGuid,
                fileResourceId,
                System.IO.Path.GetFileName(fileName)));
            return _fileHelper.PathCombine(_fileHelper.LocalApplicationData, localName);
        }

        public async Task DownloadFileAsync(string eventGuid, long fileResourceId, string fileName)
        {
            var token = await _tokenRepository.FetchAsync();
            // The device id and token secret are passed as query parameters, and released=yes is
            // always included.
            var url = string.Format(
              "https://{0}/_api/1.0/tasks/responses/{1}/latest/files/{2}?ffauth_device_id={3}&ffauth_secret={4}&released=yes",
              _appSettings.BaseUrl,
              eventGuid,
              fileResourceId,
              _platformHelper.DeviceId,
              token.Secret);

            var result = await _httpHelper.FetchByteArray(HttpMethod.Get, url);
            // A null result leaves any existing local copy untouched, so FileExists keeps
            // reporting the earlier download.
            if (result != null)
            {
                _fileHelper.WriteAllBytes(
                LocalFilePath(eventGuid, fileResourceId, fileName),
                result);
            }
        }

        /// <summary>
        /// Runs synchronously inside the returned task and opens the file by path, so
        /// DownloadFileAsync must have written it first.
        /// </summary>
        public async Task OpenFileAsync(string eventGuid, long fileResourceId, string fileName)
        {
            var filePath = LocalFilePath(eventGuid, fileResourceId, fileName);
            _fileViewer.OpenFile(fileName, filePath);
        }
    }
}
