using System.Linq;
using System.Threading.Tasks;
using Caltalia.Core.Database;

namespace Caltalia.Core.Repositories
{
    /// <summary>
    /// Stores one row of T, with or without a primary key: saving replaces whatever row was there.
    /// </summary>
    public abstract class BaseSingleRepository<T> where T : new()
    {
        protected ILocalDatabase _database;

        protected BaseSingleRepository(ILocalDatabase database)
        {
            _database = database;
            _database.CreateTableAsync<T>().Wait();
        }

        /// <summary>
        /// Null when nothing has been saved.
        /// </summary>
        protected async Task<T> FetchAsync()
        {
            return (await _database.FetchAllAsync<T>()).FirstOrDefault();
        }

        protected Task SaveAsync(T domain)
        {
            return _database.ReplaceAllAsync(domain);
        }
    }
}
