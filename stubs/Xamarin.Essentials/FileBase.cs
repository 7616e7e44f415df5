// Stand-in for Xamarin.Essentials FileBase and its kinds on the device: a file by its full path.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public abstract class FileBase
    {
        internal FileBase(string fullPath, string contentType = null)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
            ContentType = contentType;
        }

        public string FullPath { get; }

        public string ContentType { get; set; }

        public string FileName { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath)
            : base(fullPath)
        {
        }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath)
            : base(fullPath)
        {
        }
    }
}
