using System.Threading.Tasks;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public interface ITaskResponseRepository
    {
        Task SaveAsync(TaskResponse domain);
        Task<TaskResponse[]> FetchAsync(string childGuid, string taskId);
        /// <summary>
        /// Counts the non-archived tasks that have at least one unread response.
        /// </summary>
        Task<int> GetUnreadCountAsync();
    }
}
