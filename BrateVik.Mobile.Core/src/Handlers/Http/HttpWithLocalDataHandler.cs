/*
 * Guards the handler's database with a local reference copy. Before either connection getter hands
 * out a connection, the file is checked with the subclass's ValidateDb. A missing or invalid file
 * is replaced from the remote API. The download goes to a side file that is validated before it
 * moves over the live file, so a download that fails validation never replaces it. Failures
 * surface as 503 route errors.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using SQLite;

namespace BrateVik.Mobile.Core.Handlers.Http
{
    /// <summary>
    /// A handler that answers from a local SQLite file of reference data. The file is downloaded
    /// from the remote services (GET {ApiHost}/{ApiScope}/db) when it is missing or fails
    /// ValidateDb; a download that fails it too is refused.
    /// </summary>
    public abstract class HttpWithLocalDataHandler : HttpWithDbHandler
    {
        private readonly object localDataLock = new object();

        protected abstract bool ValidateDb(SQLiteConnection db);

        public override SQLiteConnection GetDbConnection()
        {
            EnsureLocalData();
            return base.GetDbConnection();
        }

        public override SQLiteAsyncConnection GetAsyncDbConnection()
        {
            EnsureLocalData();
            return base.GetAsyncDbConnection();
        }

        private void EnsureLocalData()
        {
            // One lock per handler instance keeps concurrent connection requests from downloading
            // or moving the file at the same time.
            lock (localDataLock)
            {
                var fileName = GetDbFullFileName();
                if (File.Exists(fileName) && IsValid(fileName)) return;

                var downloadFileName = fileName + ".download";
                try
                {
                    // The download is blocked on, because the connection getters that need it are
                    // synchronous.
                    var response = HttpClient.GetAsync(GetApiUrl("db")).GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                        throw new RouteHandlerException(HttpStatusCode.ServiceUnavailable, $"Local data of {Scope} could not be downloaded: {(int)response.StatusCode}");
                    File.WriteAllBytes(downloadFileName, response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                }
                catch (HttpRequestException e)
                {
                    throw new RouteHandlerException(HttpStatusCode.ServiceUnavailable, $"Local data of {Scope} could not be downloaded", e);
                }

                if (!IsValid(downloadFileName))
                {
                    File.Delete(downloadFileName);
                    throw new RouteHandlerException(HttpStatusCode.ServiceUnavailable, $"Local data of {Scope} is not valid");
                }
                // Overwrite is needed because an existing but invalid file may still be in place.
                File.Move(downloadFileName, fileName, true);
            }
        }

        private bool IsValid(string fileName)
        {
            try
            {
                // The file is opened read-only, so validation cannot change it; a file that fails
                // to open or query counts as invalid.
                using var db = new SQLiteConnection(fileName, SQLiteOpenFlags.ReadOnly);
                return ValidateDb(db);
            }
            catch (SQLiteException)
            {
                return false;
            }
        }
    }
}
