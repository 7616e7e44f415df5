/*
 * Stores the links between tasks and classes, with lookup of every link for a task and the
 * interface's DeleteAllAsync forwarded to the base.
 */
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class TaskClassesRepository : BaseRepository<TaskClass>, ITaskClassesRepository
    {
        public TaskClassesRepository(ILocalDatabase database) : base(database)
        {
        }

        public async Task<TaskClass[]> FetchByTaskId(string id)
        {
            // Returns every TaskClass row for the task; the array is empty when none match.
            return await WhereAsync(t => t.TaskId == id);
        }

        Task<int> ITaskClassesRepository.DeleteAllAsync()
        {
            return DeleteAllAsync();
        }
    }
}
