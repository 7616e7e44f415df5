/*
 * Stores Bookmark records in the local database. It adds a lookup by Guid and exposes the base
 * class's delete-all through IBookmarksRepository.
 */
using System.Threading.Tasks;
using Caltalia.NET.Domain;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;

namespace Caltalia.NET.Repositories
{
    public class BookmarksRepository : BaseRepository<Bookmark>, IBookmarksRepository
    {
        public BookmarksRepository(ILocalDatabase database) : base(database)
        {
        }

        public async Task<Bookmark> FetchById(string id)
        {
            // Yields the first bookmark whose Guid equals id, or the default (null) when none
            // matches.
            return await FirstOrDefaultAsync(t => t.Guid == id);
        }

        Task<int> IBookmarksRepository.DeleteAllAsync()
        {
            return base.DeleteAllAsync();
        }
    }
}
