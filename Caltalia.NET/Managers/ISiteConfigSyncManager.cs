/*
 * Exposes a single awaitable Sync operation for the site configuration.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Managers
{
    public interface ISiteConfigSyncManager
    {
        Task Sync();
    }

}
