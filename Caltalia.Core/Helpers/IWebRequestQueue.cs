namespace Caltalia.Core.Helpers
{
    /// <summary>
    /// Handed to the web helpers; requests are sent at once, so it holds nothing yet.
    /// </summary>
    public interface IWebRequestQueue
    {
    }
}
