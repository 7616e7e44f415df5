using System.Threading.Tasks;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public interface ITaskResponseRepository
    {
        Task SaveAsync(TaskResponse domain);
        Task<TaskResponse[]> FetchAsync(string childGuid, string taskId);
        /// <summary>
        /// Counts the responses that have not been read.
        /// </summary>
        Task<int> GetUnreadCountAsync();
    }
}
