namespace Caltalia.Core.Helpers
{
    public interface IFileViewer
    {
        /// <summary>
        /// Opens a local file in an app of the device that can show it.
        /// </summary>
        void OpenFile(string title, string filePath);
    }
}
