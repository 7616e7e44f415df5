/*
 * Stores school post messages in the local database through the base repository and adds a lookup
 * by publication id.
 */
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class SchoolPostMessagesRepository : BaseRepository<SchoolPostMessage>, ISchoolPostMessagesRepository
    {
        public SchoolPostMessagesRepository(ILocalDatabase database) : base(database)
        {
        }

        public async Task<SchoolPostMessage> FetchById(long id)
        {
            // Matches on PubId rather than a row Id and gives null when no message matches.
            return await FirstOrDefaultAsync(t => t.PubId == id);
        }
    }
}
