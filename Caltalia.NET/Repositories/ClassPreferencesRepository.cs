/*
 * Stores ClassPreference records in the local database and adds no queries of its own.
 */
using System.Threading.Tasks;
using Caltalia.NET.Domain;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;

namespace Caltalia.NET.Repositories
{
    public class ClassPreferencesRepository : BaseRepository<ClassPreference>, IClassPreferencesRepository
    {
        public ClassPreferencesRepository(ILocalDatabase database) : base(database)
        {
        }
        /// <summary>
        /// The interface's delete-all hands the call straight to the base class and passes its int
        /// result through unchanged.
        /// </summary>
        Task<int> IClassPreferencesRepository.DeleteAllAsync()
        {
            return base.DeleteAllAsync();
        }
    }
}
