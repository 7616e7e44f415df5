/*
 * Checks for, downloads and opens a task response file, each identified by event guid, file
 * resource id and file name together.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Caltalia.NET.Helpers
{
    public interface ITaskResponseFileHelper
    {
        bool FileExists(string eventGuid, long fileResourceId, string fileName);
        Task DownloadFileAsync(string eventGuid, long fileResourceId, string fileName);
        Task OpenFileAsync(string eventGuid, long fileResourceId, string fileName);
    }
}
