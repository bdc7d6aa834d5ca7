using System;
using System.Threading.Tasks;
using SQLite;

namespace BrateVik.Core.Data
{
    /// <summary>
    /// Creates one connection from the factory on first use and hands the same one to every call.
    /// </summary>
    public class SQLiteAsyncConnectionBuffer
    {
        private readonly Func<SQLiteAsyncConnection> factory;
        private readonly object connectionLock = new object();
        private SQLiteAsyncConnection connection;

        public SQLiteAsyncConnectionBuffer(Func<SQLiteAsyncConnection> factory)
        {
            this.factory = factory;
        }

        public Task<R> UsingDbAsync<R>(Func<SQLiteAsyncConnection, Task<R>> action)
        {
            lock (connectionLock)
            {
                connection ??= factory();
            }
            return action(connection);
        }
    }
}
