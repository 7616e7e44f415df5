using System;
using System.IO;
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Helpers;
using Caltalia.Core.Repositories;
using SQLite;
using Xunit;

namespace Caltalia.Tests.Core
{
    /// <summary>
    /// These tests point LocalApplicationData (XDG_DATA_HOME) at a temporary folder, which is
    /// process-wide, so they run alone.
    /// </summary>
    [CollectionDefinition(nameof(LocalDataTests), DisableParallelization = true)]
    public class LocalDataCollection
    {
    }

    /// <summary>
    /// The repository base and the log on real files in a temporary LocalApplicationData.
    /// </summary>
    [Collection(nameof(LocalDataTests))]
    public class LocalDataTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "caltalia-core-" + Guid.NewGuid().ToString("N"));
        private readonly string _previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public LocalDataTests()
        {
            Directory.CreateDirectory(_folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previous);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task SaveReplacesByKeyWhereFindsRowsAndDeletesRemoveThem()
        {
            var database = new SQLiteDatabase();
            var repository = new RowRepository(database);
            Assert.Equal(Path.Combine(_folder, "Caltalia.db"), database.DatabaseFilePath);

            await repository.SaveAsync(new Row { Id = "1", Name = "Maths", Size = 20 });
            await repository.SaveAsync(new Row { Id = "2", Name = "Art", Size = 12 });
            await repository.SaveAsync(new Row { Id = "1", Name = "Science", Size = 25 });

            Assert.Equal(2, (await repository.FetchAllAsync()).Length);
            Assert.Equal("Science", (await repository.ById("1")).Name);
            Assert.Null(await repository.ById("3"));
            Assert.Equal(new[] { "2" }, Array.ConvertAll(await repository.SmallerThan(20), r => r.Id));

            Assert.Equal(1, await repository.DeleteAsync("2"));
            Assert.Equal(1, await database.DeleteAsync<Row>(r => r.Size > 20));
            Assert.Empty(await repository.FetchAllAsync());
        }

        [Fact]
        public async Task SingleRepositoryKeepsOneRowAndLogOutEmptiesTheDatabase()
        {
            var database = new SQLiteDatabase();
            var single = new SettingRepository(database);
            var rows = new RowRepository(database);
            Assert.Null(await single.Fetch());

            await single.Save(new Setting { Value = "first" });
            await single.Save(new Setting { Value = "second" });
            Assert.Equal(new[] { "second" }, Array.ConvertAll(await database.FetchAllAsync<Setting>(), s => s.Value));

            await rows.SaveAsync(new Row { Id = "1", Name = "Maths" });
            await database.InvalidateAndDelete();

            Assert.Null(await single.Fetch());
            Assert.Empty(await rows.FetchAllAsync());
            Assert.True(File.Exists(database.DatabaseFilePath));
        }

        [Fact]
        public void LogAppendsCallerLinesToTheLogFileAcrossClose()
        {
            var log = new Log();
            log.I("first");
            log.Close();
            log.E(new InvalidOperationException("broken"));
            log.Close();

            var lines = File.ReadAllLines(Path.Combine(_folder, "Caltalia.log"));
            Assert.Equal(2, lines.Length);
            Assert.Contains(" I LocalDataTests.LogAppendsCallerLinesToTheLogFileAcrossClose first", lines[0]);
            Assert.Contains(" E LocalDataTests.LogAppendsCallerLinesToTheLogFileAcrossClose System.InvalidOperationException: broken", lines[1]);
        }

        public class Row
        {
            [PrimaryKey]
            public string Id { get; set; }
            public string Name { get; set; }
            public int Size { get; set; }
        }

        public class Setting
        {
            public string Value { get; set; }
        }

        private class RowRepository : BaseRepository<Row>
        {
            public RowRepository(ILocalDatabase database) : base(database)
            {
            }

            public Task<Row> ById(string id) => FirstOrDefaultAsync(r => r.Id == id);

            public Task<Row[]> SmallerThan(int size) => WhereAsync(r => r.Size < size);
        }

        private class SettingRepository : BaseSingleRepository<Setting>
        {
            public SettingRepository(ILocalDatabase database) : base(database)
            {
            }

            public Task<Setting> Fetch() => FetchAsync();

            public Task Save(Setting setting) => SaveAsync(setting);
        }
    }
}
