/*
 * Exposes the app version as a display string.
 */
namespace Caltalia.NET.ViewModels.Settings
{
    public interface IVersionPageModel
    {
        string AppVersionString { get; }
    }
}
