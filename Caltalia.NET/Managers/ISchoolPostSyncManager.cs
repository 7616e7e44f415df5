/*
 * Exposes a single awaitable Sync operation for school post data.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Managers
{
    public interface ISchoolPostSyncManager
    {
        Task Sync();
    }

}
