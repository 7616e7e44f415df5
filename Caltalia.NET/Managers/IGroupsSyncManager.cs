/*
 * Exposes a single awaitable Sync operation for groups.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Managers
{
    public interface IGroupsSyncManager
    {

        Task Sync();
    }
}
