/*
 * Stores tasks along with their file and page attachments, which live in their own tables keyed by
 * TaskId. Lookups return attachments by task id, and saves insert or replace them one row at a
 * time. The explicit interface members forward deletion and the transaction calls to the base
 * repository, so a caller can group many writes inside BeginTransaction and CommitTransaction.
 */
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class TasksRepository : BaseRepository<TaskDomain>, ITasksRepository
    {
        public TasksRepository(ILocalDatabase database) : base(database)
        {
            // The attachment tables are created synchronously so they exist before any fetch or
            // save.
            _database.CreateTableAsync<FileAttachment>().Wait();
            _database.CreateTableAsync<PageAttachment>().Wait();
        }

        public async Task<TaskDomain> FetchById(string id)
        {
            // Gives null when no task with this id is stored.
            return await FirstOrDefaultAsync(t => t.Id == id);
        }

        public async Task<FileAttachment[]> FetchFileAttachments(string id)
        {
            return await _database.WhereAsync<FileAttachment>(f => f.TaskId == id);
        }

        public async Task<PageAttachment[]> FetchPageAttachments(string id)
        {
            return await _database.WhereAsync<PageAttachment>(f => f.TaskId == id);
        }

        public async Task SaveAsync(FileAttachment domain)
        {
            // Inserts a new attachment, or replaces the stored one that has the same key.
            await _database.InsertOrReplaceAsync(domain);
        }

        public async Task SaveAsync(PageAttachment domain)
        {
            await _database.InsertOrReplaceAsync(domain);
        }

        Task<int> ITasksRepository.DeleteAllAsync()
        {
            return DeleteAllAsync();
        }

        void ITasksRepository.BeginTransaction()
        {
            // Starts a transaction on the base repository; the matching CommitTransaction call
            // must follow.
            BeginTransaction();
        }

        void ITasksRepository.CommitTransaction()
        {
            CommitTransaction();
        }
    }
}
