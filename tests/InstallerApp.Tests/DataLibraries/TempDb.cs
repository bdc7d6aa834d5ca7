using System;
using System.IO;
using BrateVik.Core.Data;
using SQLite;

namespace InstallerApp.Tests.DataLibraries
{
    /// <summary>A temp SQLite file holding the tables and rows a test gives it.</summary>
    internal sealed class TempDb : ISQLiteDataProvider, IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), $"dl-{Guid.NewGuid():N}.db3");
        private SQLiteAsyncConnection connection;

        public int ConnectionRequests { get; private set; }

        /// <summary>Creates the table of T (also when no rows are given) and inserts the rows.</summary>
        public TempDb With<T>(params T[] rows) where T : new()
        {
            using var db = new SQLiteConnection(path);
            db.CreateTable<T>();
            db.InsertAll(rows);
            return this;
        }

        public SQLiteAsyncConnection GetAsyncDbConnection()
        {
            ConnectionRequests++;
            return connection ??= new SQLiteAsyncConnection(path);
        }

        public void Dispose()
        {
            connection?.CloseAsync().GetAwaiter().GetResult();
            File.Delete(path);
        }
    }
}
