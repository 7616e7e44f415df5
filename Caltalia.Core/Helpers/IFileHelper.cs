using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Caltalia.Core.Helpers
{
    /// <summary>
    /// File access for the app's own files, which live in LocalApplicationData.
    /// </summary>
    public interface IFileHelper
    {
        string LocalApplicationData { get; }
        string PathCombine(string path1, string path2);
        bool FileExists(string path);
        /// <summary>
        /// The path of a stored file name (or of an earlier full path) in today's data folder,
        /// which may move when the app is updated. Null stays null.
        /// </summary>
        string CurrentLocalPathForFilePath(string filePath);
        Task<Stream> OpenReadAsync(FileResult fileResult);
        Stream OpenWrite(string path);
        void WriteAllBytes(string path, byte[] bytes);
    }
}
