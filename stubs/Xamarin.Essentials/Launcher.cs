// Stand-in for Xamarin.Essentials Launcher on the device: the URI or file goes to another app on the handset (Handset.OpenedUris, Handset.OpenedFiles).
using System;
using System.Threading.Tasks;
using AndroidDevice;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Handset.OpenedUris.Enqueue(uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request)
        {
            Handset.OpenedFiles.Enqueue(request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public class OpenFileRequest
    {
        public string Title { get; set; }

        public ReadOnlyFile File { get; set; }
    }
}
