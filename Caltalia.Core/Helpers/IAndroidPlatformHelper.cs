namespace Caltalia.Core.Helpers
{
    public interface IAndroidPlatformHelper : IPlatformHelper
    {
        /// <summary>
        /// Recreates the activity, so the app starts again from its first page.
        /// </summary>
        void RestartApp();
    }
}
