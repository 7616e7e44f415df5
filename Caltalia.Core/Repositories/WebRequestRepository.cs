/*
 * Implements IWebRequestRepository, whose declaration has no members, with an empty class.
 */
namespace Caltalia.Core.Repositories
{
    public class WebRequestRepository : IWebRequestRepository
    {
    }
}
