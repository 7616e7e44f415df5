/*
 * Fetches, saves and deletes all groups, and offers a RecalculateProperties step.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface IGroupsRepository
    {
        Task<Domain.Group[]> FetchAllAsync();
        Task SaveAsync(Domain.Group domain);
        Task<int> DeleteAllAsync();
        Task RecalculateProperties();
    }
}
