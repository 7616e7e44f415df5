/*
 * Stores tasks with their file and page attachments, and lets callers group writes between
 * BeginTransaction and CommitTransaction.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface ITasksRepository
    {
        Task<int> DeleteAllAsync();
        Task SaveAsync(Domain.TaskDomain domain);
        Task<Domain.TaskDomain[]> FetchAllAsync();
        Task<Domain.TaskDomain> FetchById(string id);


        Task<Domain.FileAttachment[]> FetchFileAttachments(string id);
        Task<Domain.PageAttachment[]> FetchPageAttachments(string id);
        Task<int> DeleteAsync(string id);
        Task SaveAsync(Domain.FileAttachment domain);
        Task SaveAsync(Domain.PageAttachment domain);

        /// <summary>
        /// These two are synchronous, unlike every other member here.
        /// </summary>
        void BeginTransaction();
        void CommitTransaction();
    }
}
