/*
 * Stores messages: fetch all or by numeric id, save one, and delete all while returning a count.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface IMessagesRepository
    {
        Task<Domain.Message[]> FetchAllAsync();
        Task<Domain.Message> FetchById(long id);
        Task SaveAsync(Domain.Message domain);
        Task<int> DeleteAllAsync();
    }
}
