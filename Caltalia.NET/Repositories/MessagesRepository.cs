/*
 * Stores messages in the local database through the shared base repository, with lookup by Id and
 * the interface's DeleteAllAsync forwarded to the base.
 */
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    internal class MessagesRepository : BaseRepository<Message>, IMessagesRepository
    {
        public MessagesRepository(ILocalDatabase database) : base(database)
        {
        }

        public async Task<Message> FetchById(long id)
        {
            // Gives the first message with this Id, or null when none is stored.
            return await FirstOrDefaultAsync(t => t.Id == id);
        }

        Task<int> IMessagesRepository.DeleteAllAsync()
        {
            return DeleteAllAsync();
        }
    }
}
