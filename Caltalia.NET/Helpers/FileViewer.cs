using System;
using Caltalia.Core.Helpers;
using Xamarin.Essentials;

namespace Caltalia.NET.Helpers
{
    /// <summary>
    /// The shared viewer, used when the platform registers none: hands the file to the device
    /// launcher. The caller does not wait for it; a failure is logged.
    /// </summary>
    public class FileViewer : IFileViewer
    {
        private readonly ILog _log;

        public FileViewer(ILog log)
        {
            _log = log;
        }

        public async void OpenFile(string title, string filePath)
        {
            _log.I(filePath);
            try
            {
                await Launcher.OpenAsync(new OpenFileRequest { Title = title, File = new ReadOnlyFile(filePath) });
            }
            catch (Exception ex)
            {
                _log.E(ex);
            }
        }
    }
}
