using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Caltalia.Core.Database;

namespace Caltalia.Core.Repositories
{
    /// <summary>
    /// Stores rows of T in the local database; saving replaces the row with the same primary key.
    /// The table is created when the repository is built.
    /// </summary>
    public abstract class BaseRepository<T> where T : new()
    {
        protected ILocalDatabase _database;

        protected BaseRepository(ILocalDatabase database)
        {
            _database = database;
            _database.CreateTableAsync<T>().Wait();
        }

        public Task<T[]> FetchAllAsync()
        {
            return _database.FetchAllAsync<T>();
        }

        public virtual Task SaveAsync(T domain)
        {
            return _database.InsertOrReplaceAsync(domain);
        }

        /// <summary>
        /// Deletes by primary key and returns the number of rows deleted.
        /// </summary>
        public Task<int> DeleteAsync(string id)
        {
            return _database.DeleteAsync<T>(id);
        }

        protected Task<int> DeleteAllAsync()
        {
            return _database.DeleteAllAsync<T>();
        }

        protected Task<int> CountAsync()
        {
            return _database.CountAsync<T>();
        }

        protected Task<T[]> WhereAsync(Expression<Func<T, bool>> predicate)
        {
            return _database.WhereAsync(predicate);
        }

        /// <summary>
        /// Null when no row matches.
        /// </summary>
        protected async Task<T> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate)
        {
            return (await _database.WhereAsync(predicate)).FirstOrDefault();
        }

        protected void BeginTransaction()
        {
            _database.BeginTransaction();
        }

        protected void CommitTransaction()
        {
            _database.CommitTransaction();
        }
    }
}
