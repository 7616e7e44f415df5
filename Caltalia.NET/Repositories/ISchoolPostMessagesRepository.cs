/*
 * Saves school post messages and fetches them all, or one by numeric id.
 */
using Caltalia.NET.Domain;
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface ISchoolPostMessagesRepository
    {
        Task SaveAsync(SchoolPostMessage domain);
        Task<SchoolPostMessage[]> FetchAllAsync();
        Task<SchoolPostMessage> FetchById(long id);

    }
}
