namespace Caltalia.Core.Repositories
{
    /// <summary>
    /// Registered for the web request queue; it stores nothing yet.
    /// </summary>
    public interface IWebRequestRepository
    {
    }
}
