using System;
using System.Threading.Tasks;
using SQLite;

namespace InstallerApp.Helpers.DbHelpers
{
    public interface ISQLiteDbMigrator
    {
        /// <summary>
        /// The targeted database.
        /// </summary>
        SQLiteAsyncConnection Db { get; }

        /// <summary>
        /// Log inforation. 
        /// </summary>
        void LogInfo(string info);

        /// <summary>
        /// Log text.
        /// </summary>
        void LogText(string level, string text);

        /// <summary>
        /// Migrates the database.
        /// </summary>
        /// <returns>Returns the completion task.</returns>
        Task Migrate();

        /// <summary>
        /// Registers a migration.
        /// </summary>
        /// <param name="version">The version number of the migration.</param>
        /// <typeparam name="T">The type that contains the upgrading and downgrading code.</typeparam>
        void RegisterMigration<T>(int version) where T:ISQLiteDbMigration, new();

        /// <summary>
        /// Throws an error.
        /// </summary>
        /// <param name="ex">The exception to rethrow, possibly wrapped.</param>
        void ThrowError(Exception ex);
    }
}
