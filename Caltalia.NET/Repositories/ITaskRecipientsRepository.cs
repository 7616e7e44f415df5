/*
 * Stores task recipients: delete all or by task id, save, fetch all, and read a last-response date
 * that may be null.
 */
using System;
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface ITaskRecipientsRepository
    {
        Task<int> DeleteAllAsync();
        Task<int> DeleteAllByTaskIdAsync(string id);
        Task SaveAsync(Domain.TaskRecipient domain);
        Task<Domain.TaskRecipient[]> FetchAllAsync();
        Task<DateTime?> GetLastResponseDate();
    }
}
