using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace Caltalia.Core.Database
{
    /// <summary>
    /// ILocalDatabase over sqlite-net, in Caltalia.db in LocalApplicationData.
    /// </summary>
    public class SQLiteDatabase : ILocalDatabase
    {
        private readonly SQLiteAsyncConnection _connection;
        /// <summary>
        /// The tables created so far, made again after InvalidateAndDelete.
        /// </summary>
        private readonly ConcurrentDictionary<Type, bool> _tables = new ConcurrentDictionary<Type, bool>();

        public SQLiteDatabase()
        {
            DatabaseFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Caltalia.db");
            // Without FullMutex sqlite-net keeps its connection lock, so Lock() below really
            // excludes the other calls on the shared connection.
            _connection = new SQLiteAsyncConnection(DatabaseFilePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
        }

        public string DatabaseFilePath { get; }

        public Task CreateTableAsync<T>() where T : new()
        {
            _tables[typeof(T)] = true;
            return _connection.CreateTableAsync<T>();
        }

        public Task<T[]> FetchAllAsync<T>() where T : new()
        {
            return _connection.Table<T>().ToArrayAsync();
        }

        public Task<T[]> WhereAsync<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            return _connection.Table<T>().Where(predicate).ToArrayAsync();
        }

        public Task<int> CountAsync<T>() where T : new()
        {
            return _connection.Table<T>().CountAsync();
        }

        public Task<List<T>> Select<T>(string sql) where T : new()
        {
            return _connection.QueryAsync<T>(sql);
        }

        public Task<int> InsertOrReplaceAsync(object item)
        {
            return _connection.InsertOrReplaceAsync(item);
        }

        /// <summary>
        /// A savepoint, so inside an open BeginTransaction it joins that transaction.
        /// </summary>
        public Task ReplaceAllAsync<T>(T item) where T : new()
        {
            return Task.Run(() => Locked(connection => connection.RunInTransaction(() =>
            {
                connection.DeleteAll<T>();
                connection.Insert(item);
            })));
        }

        public Task<int> DeleteAsync<T>(object primaryKey) where T : new()
        {
            return _connection.DeleteAsync<T>(primaryKey);
        }

        public Task<int> DeleteAsync<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            return _connection.Table<T>().DeleteAsync(predicate);
        }

        public Task<int> DeleteAllAsync<T>() where T : new()
        {
            return _connection.DeleteAllAsync<T>();
        }

        /// <summary>
        /// The transaction lives on the shared connection, so every write until the commit, from
        /// any repository, belongs to it.
        /// </summary>
        public void BeginTransaction()
        {
            Locked(connection => connection.BeginTransaction());
        }

        public void CommitTransaction()
        {
            Locked(connection => connection.Commit());
        }

        /// <summary>
        /// Runs the action on the shared connection while holding its lock.
        /// </summary>
        private void Locked(Action<SQLiteConnection> action)
        {
            var connection = _connection.GetConnection();
            using (connection.Lock())
            {
                action(connection);
            }
        }

        /// <summary>
        /// CloseAsync also drops the connection from sqlite-net's pool, so the next call opens a
        /// new file rather than the deleted one.
        /// </summary>
        public async Task InvalidateAndDelete()
        {
            await _connection.CloseAsync();
            File.Delete(DatabaseFilePath);
            await _connection.CreateTablesAsync(CreateFlags.None, _tables.Keys.ToArray());
        }
    }
}
