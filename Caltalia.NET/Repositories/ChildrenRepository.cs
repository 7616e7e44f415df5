/*
 * Stores Child records in the local database. It adds a lookup by Guid and exposes the base
 * class's delete-all through IChildrenRepository.
 */
using System.Threading.Tasks;
using Caltalia.NET.Domain;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;

namespace Caltalia.NET.Repositories
{
    public class ChildrenRepository : BaseRepository<Child>, IChildrenRepository
    {
        public ChildrenRepository(ILocalDatabase database) : base(database)
        {
        }

        public async Task<Child> FetchByIdAsync(string id)
        {
            // Yields the first child whose Guid equals id, or the default (null) when none
            // matches.
            return await FirstOrDefaultAsync(t => t.Guid == id);
        }

        Task<int> IChildrenRepository.DeleteAllAsync()
        {
            return base.DeleteAllAsync();
        }
    }
}
