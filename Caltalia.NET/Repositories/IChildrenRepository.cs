/*
 * Stores children: fetch all or by guid, save one, and delete all while returning a count.
 */
using Caltalia.NET.Domain;
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface IChildrenRepository
    {
        Task<Child[]> FetchAllAsync();
        Task SaveAsync(Child domain);
        Task<int> DeleteAllAsync();
        Task<Child> FetchByIdAsync(string guid);
    }
}
