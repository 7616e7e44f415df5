/*
 * Saves class preferences, fetches all of them, and deletes all while returning a count.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface IClassPreferencesRepository
    {
        Task SaveAsync(Domain.ClassPreference domain);
        Task<Domain.ClassPreference[]> FetchAllAsync();
        Task<int> DeleteAllAsync();
    }
}
