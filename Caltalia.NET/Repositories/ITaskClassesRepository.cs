/*
 * Stores task-to-class links: delete all, save one, fetch by task id, or fetch all.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface ITaskClassesRepository
    {
        Task<int> DeleteAllAsync();
        Task SaveAsync(Domain.TaskClass domain);
        Task<Domain.TaskClass[]> FetchByTaskId(string id);
        Task<Domain.TaskClass[]> FetchAllAsync();
    }
}
