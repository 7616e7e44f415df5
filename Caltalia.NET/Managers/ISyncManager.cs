/*
 * Exposes a single awaitable Sync operation that takes no arguments.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Managers
{
    public interface ISyncManager
    {
        Task Sync();
    }

}
