/*
 * Stores task responses, with lookup by task and child and a count of active tasks that have
 * unread responses.
 */
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class TaskResponseRepository: BaseRepository<TaskResponse>, ITaskResponseRepository
    {
        public TaskResponseRepository(ILocalDatabase database) : base(database)
        {
        }

        public async Task<TaskResponse[]> FetchAsync(string childGuid, string taskId)
        {
            // A null childGuid drops the child filter, so the call returns the responses of all
            // children for the task.
            return await WhereAsync(t => t.TaskId == taskId && ((childGuid == null) || t.ChildGuid == childGuid));
        }

        public async Task<int> GetUnreadCountAsync()
        {
            // Selects each non-archived task that has at least one response with LatestRead false,
            // and DISTINCT keeps one row per task.
            var sql = @"
                SELECT DISTINCT TD.Id
                FROM TaskDomain TD
                INNER JOIN TaskResponse TR ON TR.TaskId = TD.Id
                WHERE TD.Archived = FALSE
                AND NOT TR.LatestRead
                ";

            var response = await _database.Select<TaskDomain>(sql);

            // A task with three unread responses adds 1, because the count is of tasks.
            return response.Count;
        }
    }
}
