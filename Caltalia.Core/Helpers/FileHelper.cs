/*
 * Implements IFileHelper with thin wrappers over System.IO and Xamarin.Essentials, each method
 * forwarding to a single framework call. LocalApplicationData is read from the environment on each
 * access and is never cached, so every path built from it uses the folder current at that moment.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Caltalia.Core.Helpers
{
    public class FileHelper : IFileHelper
    {
        public string LocalApplicationData => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public string PathCombine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public string CurrentLocalPathForFilePath(string filePath)
        {
            // Only the file name survives: a stored full path such as old/folder/photo.jpg becomes
            // photo.jpg under the current LocalApplicationData.
            return filePath == null ? null : Path.Combine(LocalApplicationData, Path.GetFileName(filePath));
        }

        public Task<Stream> OpenReadAsync(FileResult fileResult)
        {
            return fileResult.OpenReadAsync();
        }

        public Stream OpenWrite(string path)
        {
            return File.OpenWrite(path);
        }

        public void WriteAllBytes(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
        }
    }
}
