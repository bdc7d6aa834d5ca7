using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Mobile.Core;
using SQLite;

namespace InstallerApp.Helpers.DbHelpers
{
    /// <summary>
    /// Copies an old database file to the migrated path and runs there every registered migration
    /// above its user_version, up to version, in order, storing each version reached.
    /// </summary>
    public class SQLiteDbMigrator : ISQLiteDbMigrator
    {
        private readonly string dbPath;
        private readonly int version;
        private readonly string migratedDbBaseName;
        /// <summary>
        /// Sorted by target version, so Migrate applies upgrades in ascending order; registering
        /// the same version twice keeps the last factory.
        /// </summary>
        private readonly SortedDictionary<int, Func<ISQLiteDbMigration>> migrations = new SortedDictionary<int, Func<ISQLiteDbMigration>>();

        public SQLiteDbMigrator(string dbPath, int version, string migratedDbBaseName)
        {
            this.dbPath = dbPath;
            this.version = version;
            this.migratedDbBaseName = migratedDbBaseName;
        }

        public SQLiteAsyncConnection Db { get; private set; }

        public void LogInfo(string info) => LogText("INFO", info);

        public void LogText(string level, string text) => App.LogInfo($"[{level}] {Path.GetFileName(dbPath)}: {text}");

        public void RegisterMigration<T>(int version) where T : ISQLiteDbMigration, new() => migrations[version] = () => new T();

        /// <summary>
        /// Always throws, wrapping the cause so the message names the database path while
        /// InnerException keeps the original exception.
        /// </summary>
        public void ThrowError(Exception ex) => throw new Exception($"Migration of {dbPath} failed: {ex.Message}", ex);

        public async Task Migrate()
        {
            // When the source file is missing there is no copy, no connection and no error, and Db
            // keeps whatever value it had.
            if (!File.Exists(dbPath)) return;
            // Overwrites any earlier copy, so each run starts again from the unmigrated source
            // file.
            File.Copy(dbPath, migratedDbBaseName, true);
            Db = new SQLiteAsyncConnection(migratedDbBaseName);
            try
            {
                // Off as on Android: enforced, the rebuilds' copies fail and their drops cascade into child rows.
                await Db.ExecuteAsync("PRAGMA foreign_keys = OFF");
                var current = await Db.ExecuteScalarAsync<int>("PRAGMA user_version");
                // Example: with user_version 2, version 5 and migrations 1, 3, 4 and 6 registered,
                // 3 runs and then 4, leaving user_version at 4.
                foreach (var migration in migrations.Where(m => m.Key > current && m.Key <= version))
                {
                    LogInfo($"Migrating from version {current} to {migration.Key}");
                    try
                    {
                        await migration.Value().Upgrade(this);
                        // Written after each upgrade, so if a later upgrade fails, user_version
                        // still names the last one that finished.
                        await Db.ExecuteAsync($"PRAGMA user_version = {migration.Key}");
                        current = migration.Key;
                    }
                    catch (Exception ex)
                    {
                        // The wrapped exception ends the loop, and the finally block still closes
                        // the connection.
                        ThrowError(ex);
                    }
                }
            }
            finally
            {
                await Db.CloseAsync();
            }
        }
    }

    /// <summary>
    /// A migration that only upgrades.
    /// </summary>
    public abstract class SQLiteDbUpgrade : ISQLiteDbMigration
    {
        public abstract Task Upgrade(ISQLiteDbMigrator migrator);

        public virtual Task Downgrade(ISQLiteDbMigrator migrator) => throw new NotSupportedException($"{GetType().Name} has no downgrade");
    }

    public static class SQLiteDbInfo
    {
        public static async Task<bool> TableExists(SQLiteAsyncConnection db, string table)
        {
            // Uses SQLite's default case-sensitive comparison, so a table named Foo is not found
            // when asked for as foo.
            return await db.ExecuteScalarAsync<int>("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = ?", table) > 0;
        }
    }

    public static class SQLiteDbTableInfo
    {
        /// <summary>
        /// PrimaryKey is 0 for a column outside the primary key; otherwise it is the column's
        /// 1-based position within that key.
        /// </summary>
        public class ColumnInfo
        {
            [Column("cid")]
            public int Cid { get; set; }

            [Column("name")]
            public string Name { get; set; }

            [Column("type")]
            public string Type { get; set; }

            [Column("notnull")]
            public bool NotNull { get; set; }

            [Column("dflt_value")]
            public string DefaultValue { get; set; }

            [Column("pk")]
            public int PrimaryKey { get; set; }
        }

        public static Task<List<ColumnInfo>> GetColumnInfo(SQLiteAsyncConnection db, string table)
        {
            // A table that does not exist gives an empty list, not an error.
            return db.QueryAsync<ColumnInfo>("SELECT * FROM pragma_table_info(?)", table);
        }
    }
}
