/*
 * Stores task recipients, with bulk deletion by task, a query for the most recent response time,
 * and the interface's DeleteAllAsync forwarded to the base.
 */
using System.Linq;
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class TaskRecipientsRepository : BaseRepository<TaskRecipient>, ITaskRecipientsRepository
    {
        public TaskRecipientsRepository(ILocalDatabase database) : base(database)
        {
        }

        public async Task<int> DeleteAllByTaskIdAsync(string id)
        {
            // The matching rows are read first so that each can be deleted by its CompoundId key.
            var recipients = await _database.WhereAsync<TaskRecipient>(tr => tr.TaskId == id);
            foreach (var recipient in recipients)
            {
                await _database.DeleteAsync<TaskRecipient>(recipient.CompoundId);
            }

            // The result is the number of recipients that were found and deleted, 0 when the task
            // had none.
            return recipients.Length;
        }

        public async Task<System.DateTime?> GetLastResponseDate()
        {
            var all = await FetchAllAsync();
            
            // Sorts all stored recipients by LastResponse, newest first, and takes that first
            // value.
            return all.OrderByDescending(r => r.LastResponse).Select(r => r.LastResponse).FirstOrDefault();
        }

        Task<int> ITaskRecipientsRepository.DeleteAllAsync()
        {
            return DeleteAllAsync();
        }
    }
}
