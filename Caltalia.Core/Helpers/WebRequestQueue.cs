/*
 * Implements IWebRequestQueue, whose declaration has no members, with an empty class.
 */
namespace Caltalia.Core.Helpers
{
    public class WebRequestQueue : IWebRequestQueue
    {
    }
}
