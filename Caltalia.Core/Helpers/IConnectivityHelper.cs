namespace Caltalia.Core.Helpers
{
    /// <summary>
    /// Registered for the platform; nothing asks it anything yet.
    /// </summary>
    public interface IConnectivityHelper
    {
    }
}
