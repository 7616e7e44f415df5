// Stand-in for Xamarin.Essentials FileBase and its kinds on the device: a file by its full path.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public abstract class FileBase
    {
        internal FileBase(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    /// <summary>
    /// The device's picker has nothing to give, so none is made.
    /// </summary>
    public class FileResult : FileBase
    {
        private FileResult()
            : base(null)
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
