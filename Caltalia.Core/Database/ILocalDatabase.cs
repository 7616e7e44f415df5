using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Caltalia.Core.Database
{
    /// <summary>
    /// The app's local database: one table per domain type, rows keyed by their [PrimaryKey].
    /// </summary>
    public interface ILocalDatabase
    {
        /// <summary>
        /// The database file, which the feedback mail attaches.
        /// </summary>
        string DatabaseFilePath { get; }

        /// <summary>
        /// Creates the table for T, or adds the columns it lacks.
        /// </summary>
        Task CreateTableAsync<T>() where T : new();
        Task<T[]> FetchAllAsync<T>() where T : new();
        Task<T[]> WhereAsync<T>(Expression<Func<T, bool>> predicate) where T : new();
        Task<int> CountAsync<T>() where T : new();
        /// <summary>
        /// Runs a query and maps its columns onto T by name.
        /// </summary>
        Task<List<T>> Select<T>(string sql) where T : new();

        /// <summary>
        /// Inserts the row, or replaces the row with the same primary key.
        /// </summary>
        Task<int> InsertOrReplaceAsync(object item);
        /// <summary>
        /// Leaves item as the only row of its table, in one transaction.
        /// </summary>
        Task ReplaceAllAsync<T>(T item) where T : new();
        Task<int> DeleteAsync<T>(object primaryKey) where T : new();
        Task<int> DeleteAsync<T>(Expression<Func<T, bool>> predicate) where T : new();
        Task<int> DeleteAllAsync<T>() where T : new();

        /// <summary>
        /// Writes after BeginTransaction are kept together until CommitTransaction.
        /// </summary>
        void BeginTransaction();
        void CommitTransaction();

        /// <summary>
        /// Log-out: closes the database, deletes its file and starts an empty one with the same
        /// tables.
        /// </summary>
        Task InvalidateAndDelete();
    }
}
