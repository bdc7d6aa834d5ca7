/*
 * Keeps a per-owner local SQLite copy of entries of type T and reconciles it with a remote HTTP
 * service. The routes first require a non-empty owner id and apply changes to the local table by
 * setting Local_* flags. They then call Handle_Sync, which runs Sync on a connection from the
 * shared buffer. Sync runs one at a time under syncLock. It asks the server which ids changed
 * since the moment stored in the owner's InfoRow, settles conflicts with local edits, uploads
 * local deletes and edits, downloads remote updates, purges deleted rows, and stores the new
 * moment and UI compatibility version. InitDb runs before any connection is returned, so both
 * tables exist before use.
 */
using BrateVik.Core.Data;
using BrateVik.Core.Extensions;
using BrateVik.Core.Helpers;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Models;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace InstallerApp.Handlers.Core
{
    /// <summary>
    /// The new() constraint lets Sync create a fresh row for an id it downloads from the server
    /// that has no local row yet.
    /// </summary>
    public abstract class HttpWithOfflineBufferHandler<T> : HttpWithDbHandler where T : OfflineBufferEntry, new()
    {
        /// <summary>
        /// Scopes every query and names the InfoRow key; an empty result makes every route fail
        /// with Unauthorized.
        /// </summary>
        public abstract Task<string> GetOwnerId();
        /// <summary>
        /// Sent as uiVersion; when it differs from the version stored in InfoRow, Sync also fetches
        /// the difference between the two versions' full action lists.
        /// </summary>
        public abstract int GetUICompatibilityVersion();
        /// <summary>
        /// Called only after a sync has written the downloads and InfoRow, with the ids the server
        /// reported as updated.
        /// </summary>
        protected abstract void OnLocalItemsUpdatedRemotly(string[] ids, IJsRequestHandler jsRequestHandler = null);
        /// <summary>
        /// Called after a sync with the remotely deleted ids, excluding ids this handler uploaded
        /// as its own deletions.
        /// </summary>
        protected abstract void OnLocalItemsDeletedRemotely(string[] ids, IJsRequestHandler jsRequestHandler = null);

        #region cache
        /// <summary>
        /// Throttle for optional syncs: for the same owner, a non-required, non-overwrite sync is
        /// skipped if the last one finished less than 10 seconds ago.
        /// </summary>
        private TimeSpan optionalSyncTimeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Starting at MinValue makes the first optional sync always pass the timeout check.
        /// </summary>
        private DateTime lastSyncMoment = DateTime.MinValue;
        /// <summary>
        /// Owner of the last finished sync; a different owner forces a sync regardless of the
        /// throttle.
        /// </summary>
        private string lastSyncOwenrId;
        /// <summary>
        /// Created with a count of 1, so concurrent Sync calls run one after another.
        /// </summary>
        private AsyncLock syncLock = new(1, 1);
        private SQLiteAsyncConnectionBuffer _Connection;
        /// <summary>
        /// Built lazily and given GetAsyncDbConnection as its factory, so its connections go
        /// through InitDb and query tracing.
        /// </summary>
        public SQLiteAsyncConnectionBuffer Connection => _Connection ??= new(GetAsyncDbConnection);
        #endregion

        #region db startup
        /// <summary>
        /// Guards the one-time creation of the two tables.
        /// </summary>
        private object InitDbLock = new();

        /// <summary>
        /// Override to true to log every SQL statement, prefixed with the concrete handler's type
        /// name.
        /// </summary>
        public virtual bool TraceDbQueries => false;
        #endregion

        #region db methods
        public override SQLiteConnection GetDbConnection()
        {
            InitDb();
            return base.GetDbConnection();
        }

        public override SQLiteAsyncConnection GetAsyncDbConnection()
        {
            InitDb();
            var db = base.GetAsyncDbConnection();
            if (TraceDbQueries)
            {
                var typeName = GetType().Name;
                // The type name is read once outside the lambda so each trace line reuses it.
                db.Tracer = q => App.LogInfo($"{typeName} QUERY: {q}");
                db.Trace = true;
            }
            return db;
        }

        /// <summary>
        /// Checked both before and inside the lock, so once set, later calls return without taking
        /// the lock.
        /// </summary>
        bool dbIsInit;
        private void InitDb()
        {
            if (dbIsInit) return;
            lock (InitDbLock)
            {
                if (dbIsInit) return;
                var dbFileName = GetDbFullFileName();

                App.LogInfo($"dbFileName: {dbFileName}");
                IOHelper.CreateDirectoryIfNotExists(Path.GetDirectoryName(dbFileName));

                // A short-lived synchronous connection used only to create the entry table and the
                // InfoRow table; it is disposed before the flag is set.
                using (var Connection = new SQLiteConnection(dbFileName, true))
                {
                    Connection.CreateTable<T>();
                    Connection.CreateTable<InfoRow>();
                }
                // Set only after both tables are created, so an exception leaves it false and the
                // next call retries.
                dbIsInit = true;
            }
        }
        #endregion

        #region consturctor
        public HttpWithOfflineBufferHandler()
        {
            // Any connectivity change while the host reports being online starts an optional sync
            // with no overwrite choice.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (App.Host.IsOffline) return;
            Handle_Sync(overwrite: null);
        }
        #endregion

        #region general handlers
        [Route("all/count", "get", "post")]
        public virtual async Task<JToken> Handle_AllCount(HttpRequestDataModel request, IJsRequestHandler jsRequestHandler)
        {
            await Handle_ValidatedOwnerId();
            await Handle_Sync(request, jsRequestHandler);
            return await GetAllEntriesCount(request?.QueryParams);
        }

        [Route("all", "get", "post")]
        public virtual async Task<JToken> Handle_All(HttpRequestDataModel request, IJsRequestHandler jsRequestHandler)
        {
            await Handle_ValidatedOwnerId();
            await Handle_Sync(request, jsRequestHandler);
            var entries = (await GetAllEntries(request?.QueryParams));
            // Returns the stored JSON of each matching entry under data, and count equals the
            // number of entries returned.
            return JToken.FromObject(new { data = entries.Select(e => e.Data).ToArray(), count = entries.Length });
        }

        [Route("get", "get", "post")]
        public virtual async Task<JToken> Handle_Get(HttpRequestDataModel request, IJsRequestHandler jsRequestHandler)
        {
            await Handle_ValidatedOwnerId();
            // The id may be a server Id or a local Locale_Id, because GetEntry matches either.
            var id = request.GetQueryParam("id");
            await Handle_Sync(request, jsRequestHandler);
            var entry = await GetEntry(id);
            if (object.Equals(entry, null)) throw new RouteHandlerException(HttpStatusCode.BadRequest);
            return entry.Data;
        }

        [Route("create", "get", "post")]
        public virtual async Task<JToken> Handle_Create(HttpRequestDataModel request, IJsRequestHandler jsRequestHandler)
        {
            await Handle_ValidatedOwnerId();
            // The entry is stored first with a temporary L_ id; the required sync then uploads it
            // as a create.
            var entry = await CreateEntry(request.Data);
            await Handle_Sync(request, required: true, jsRequestHandler);
            // The in-memory entry usually has no server Id yet, so the lookup falls back to
            // Locale_Id, which the synced row keeps.
            entry = await GetEntry(entry.Id ?? entry.Locale_Id);
            return entry.Data;
        }

        [Route("update", "get", "post")]
        public virtual async Task<JToken> Handle_Update(HttpRequestDataModel request, IJsRequestHandler jsRequestHandler)
        {
            await Handle_ValidatedOwnerId();
            var data = request.Data;
            string id = GetEntryDataId(data);
            if (data is null || id.IsEmpty()) throw new RouteHandlerException(HttpStatusCode.BadRequest, "Invalid Id or data");
            // Only updateData=true clears the flag passed below; in every other case, the stored
            // entry's nested data property replaces the incoming one.
            bool preserveDataProp = request.GetQueryParam("updateData")?.ToLower() == "true";
            var entry = await UpdateEntry(id, request.Data, preserveDataProp: !preserveDataProp);
            if (object.Equals(entry, null)) throw new RouteHandlerException(HttpStatusCode.BadRequest);
            await Handle_Sync(request, required: true, jsRequestHandler);
            entry = await GetEntry(entry.Id ?? entry.Locale_Id);
            if (object.Equals(entry, null)) throw new RouteHandlerException(HttpStatusCode.BadRequest, "Invalid Id");
            return entry.Data;
        }

        [Route("delete", "get", "post")]
        public virtual async Task<JToken> Handle_Delete(HttpRequestDataModel request, IJsRequestHandler jsRequestHandler)
        {
            await Handle_ValidatedOwnerId();
            // Ids come from the body's ids array; a missing body or array yields an empty list and
            // a BadRequest.
            var ids = request?.Data?["ids"]?.Values<string>() ?? Array.Empty<string>();
            if (!ids.Any()) throw new RouteHandlerException(HttpStatusCode.BadRequest);
            // Each delete only flags the row; the flagged rows are sent to the server and removed
            // during the sync.
            foreach (var id in ids) await DeleteEntry(id);
            await Handle_Sync(request, required: true, jsRequestHandler);
            return true;
        }

        public virtual async Task Handle_ValidatedOwnerId()
        {
            if ((await GetOwnerId()).IsEmpty()) throw new RouteHandlerException(HttpStatusCode.Unauthorized);
        }
        #endregion

        #region sync handlers
        public Task Handle_Sync(HttpRequestDataModel request, IJsRequestHandler jsRequestHandler) => Handle_Sync(request, null, jsRequestHandler);

        public Task Handle_Sync(HttpRequestDataModel request, bool? required, IJsRequestHandler jsRequestHandler)
        {
            bool? overwriteData = null;
            // Accepts "true" or "false" in any case after trimming; anything else leaves null,
            // which makes a merge conflict abort the sync.
            var overwriteDataStr = request?.GetQueryParam("overwriteData")?.Trim().ToLower();
            if (overwriteDataStr == "true") overwriteData = true;
            else if (overwriteDataStr == "false") overwriteData = false;

            // An explicit required argument wins; otherwise only the query value required=true
            // makes the sync required, and a null request gives false.
            required = required ?? request?.GetQueryParam("required")?.ToLower() == "true";
            return Handle_Sync(overwriteData, required.Value, jsRequestHandler);
        }

        public virtual Task Handle_Sync(bool? overwrite, bool required = false, IJsRequestHandler jsRequestHandler = null)
        {
            // The Conflict exception is passed as a factory so Sync builds it only when an
            // unresolved conflict is found.
            return Connection.UsingDbAsync(async db => await Sync(db, overwrite, required, () => new RouteHandlerException(HttpStatusCode.Conflict), jsRequestHandler));
        }
        #endregion

        #region sync methods
        /// <summary>
        /// Returns true when a sync ran to the end, and false when the host is offline, the sync
        /// was throttled, a request timed out, or an optional sync failed.
        /// </summary>
        protected virtual async Task<bool> Sync(SQLiteAsyncConnection db, bool? overwrite, bool required, Func<Exception> conflictException, IJsRequestHandler jsRequestHandler = null)
        {
            // Checked before taking the lock so an offline call never waits behind a running sync.
            if (App.Host.IsOffline) return false;
            using (var Lock = await syncLock.LockAsync())
            {
                // Lets the conflict exception skip the generic catch below and reach the caller
                // unchanged.
                bool conflictRaised = false;
                try
                {
                    var remoteDeletedIds = new List<string>();
                    var localChangedItems = new List<T>();
                    var remoteUpdatedIds = new List<string>();
                    var remoteDeletedIdsCount = 0;

                    bool needToSync = false;
                    var ownerId = await GetOwnerId();
                    // Example: required false, overwrite null, same owner, last sync 4 seconds
                    // ago, so 4 < 10 and the sync is skipped; overwrite false does not force a
                    // sync.
                    needToSync = required || overwrite.GetValueOrDefault() || (lastSyncOwenrId != ownerId) || lastSyncMoment.Add(optionalSyncTimeout) < DateTime.Now;
                    if (!needToSync) return false;

                    // The owner's InfoRow holds the last server action moment and the UI version
                    // used for it; on the first sync it is null.
                    var infoRow = await db.FindAsync<InfoRow>(ownerId);
                    string lastActionMoment = infoRow?.LastActionMoment;
                    // The stored version drives the delta query; without a stored row, the current
                    // version is used.
                    int uICompatibilityVersion = infoRow?.LastUICompatibilityVersion ?? GetUICompatibilityVersion();
                    DateTime? latestRemoteActionMoments = null;

                    try
                    {
                        (remoteUpdatedIds, remoteDeletedIds, latestRemoteActionMoments) = await GetRemoteActionsOverview(lastActionMoment, uICompatibilityVersion);

                        // Ids found in the new version's full list but absent from the old
                        // version's full list are added to the delta.
                        if (uICompatibilityVersion != GetUICompatibilityVersion())
                        {
                            //also include the diff actions since last UI req version sync
                            var curUICV = await GetRemoteActionsOverview(null, uICompatibilityVersion);
                            var diff = await GetRemoteActionsOverview(null, GetUICompatibilityVersion());
                            var diffDeletedIds = diff.deleted.Except(curUICV.deleted);
                            var diffUpdatedIds = diff.updated.Except(curUICV.updated);
                            remoteDeletedIds = remoteDeletedIds.Concat(diffDeletedIds).ToList();
                            remoteUpdatedIds = remoteUpdatedIds.Concat(diffUpdatedIds).ToList();
                        }

                        // Drops empty ids and duplicates that the merge of both lists can produce.
                        remoteDeletedIds = remoteDeletedIds.Where(x => (x.IsNotEmpty())).Distinct().ToList();
                        remoteUpdatedIds = remoteUpdatedIds.Where(x => (x.IsNotEmpty())).Distinct().ToList();
                    }
                    catch (RouteHandlerException routeEx) when (routeEx.StatueCode == HttpStatusCode.RequestTimeout)
                    {
                        // A timeout while asking for the overview ends quietly; lastSyncMoment is
                        // unchanged, so the next call retries.
                        return false;
                    }

                    //resolve merge conflicts between not updated entries and resolvable remotely updated entries
                    var allEntries = await GetBaseQueryAll(db, ownerId, includeDeleted: true);
                    // Rows waiting for upload, including locally deleted ones, but not rows
                    // created and deleted locally before they ever got a server Id.
                    localChangedItems = await allEntries
                        .Where(e => e.Local_Updated == true)
                        .Where(e => !(e.Local_Deleted && e.Local_Created && e.Id == null)) //ignore temp entries
                        .ToListAsync();

                    // A remote deletion wins over a local edit, so that edit is not uploaded.
                    if (remoteDeletedIds.Any()) localChangedItems.Where(e => remoteDeletedIds.Contains(e.Id)).ToList().ForEach(e => localChangedItems.Remove(e));
                    // A remote update wins over a local deletion; the row is downloaded again and
                    // its deleted flag cleared.
                    if (remoteUpdatedIds.Any()) localChangedItems.Where(e => e.Local_Deleted && remoteUpdatedIds.Contains(e.Id)).ToList().ForEach(e => localChangedItems.Remove(e));
                    // The rest are conflicts: changed locally and updated remotely since the last
                    // sync.
                    var mergeConflictedItems = localChangedItems.Where(e => remoteUpdatedIds.Contains(e.Id)).ToList();
                    if (mergeConflictedItems.Any())
                    {
                        // With overwrite false the remote version is kept and the local change
                        // dropped; with true the local change is uploaded and the download
                        // skipped.
                        if (overwrite is bool b)
                        {
                            if (b == false) mergeConflictedItems.ForEach(e => localChangedItems.Remove(e));
                            else mergeConflictedItems.ForEach(e => remoteUpdatedIds.Remove(e.Id));
                        }
                        else
                        {
                            //cancel sync here
                            conflictRaised = true;
                            // Thrown inside the using block, so the sync lock is released and
                            // nothing has been uploaded or saved.
                            throw conflictException();
                        }
                    }

                    //upload local changes
                    var localDeletedChangedItems = localChangedItems.Where(x => x.Local_Deleted).ToList();
                    var localNotDeletedChangedItems = localChangedItems.Except(localDeletedChangedItems).ToList();
                    if (localDeletedChangedItems.Any())
                    {
                        var localDeletedIds = localDeletedChangedItems.Select(x => x.Id).ToArray();
                        // All local deletions go out in a single delete request.
                        await Send("POST", new HttpRequestDataModel() { Endpoint = "delete", Data = JObject.FromObject(new { ids = localDeletedIds }) });
                    }
                    foreach (var e in localNotDeletedChangedItems)
                    {
                        // An entry without a server Id is sent to create, any other to update,
                        // each with the same fixed query parameters.
                        var request = new HttpRequestDataModel() { Endpoint = e.Id.IsEmpty() ? "create" : "update", Data = e.Data, QueryParams = new() { { "overwriteData", "true" }, { "updateData", "true" }, { "1DENT1TY_1N$ERT", "on" } } };
                        var entryData = await Send("POST", request);
                        // The server's response replaces the local data; with both flags false,
                        // SetEntryData copies in the server Id, and the row is saved as no longer
                        // locally updated.
                        await SetEntryData(e, entryData, false, false);
                        await SaveEntry(e, locallyUpdated: false);
                        var entryUpdatedDate = GetEntryDataUpdateDate(entryData);
                        // The moment only moves forward. If no remote moment is known (null), the
                        // upload's date becomes the moment.
                        if (latestRemoteActionMoments is null || latestRemoteActionMoments < entryUpdatedDate) latestRemoteActionMoments = entryUpdatedDate;
                    }

                    //download remote changes
                    if (remoteUpdatedIds.Any())
                    {
                        // One all request fetches every remotely updated id, joined with commas.
                        var request = new HttpRequestDataModel() { Endpoint = "all", QueryParams = new() { { "ids", string.Join(",", remoteUpdatedIds) } } };
                        var data = await Send("GET", request);
                        var entriesData = data.Value<JArray>("data").ToList();
                        foreach (var entryData in entriesData)
                        {
                            var id = GetEntryDataId(entryData);
                            // Matched by server Id; a missing row is created with Locale_Id equal
                            // to the server Id.
                            var e = await db.Table<T>().FirstOrDefaultAsync(e => e.Id == id);
                            if (e is null)
                            {
                                e = new T
                                {
                                    Id = id,
                                    Locale_Id = id,
                                    OwnerId = ownerId
                                };
                            }

                            //clear any deleted flag (handled remotely)
                            e.Local_Deleted = false;
                            await SetEntryData(e, entryData, creatingLocally: false, updatingLocally: false);
                            await SaveEntry(e, locallyUpdated: false);
                            var entryUpdatedDate = GetEntryDataUpdateDate(entryData);
                            // Moves the moment forward only when one is already known; with a null
                            // moment the lifted comparison is false.
                            if (latestRemoteActionMoments < entryUpdatedDate) latestRemoteActionMoments = entryUpdatedDate;
                        }
                    }

                    remoteDeletedIdsCount = remoteDeletedIds.Count();
                    var query = allEntries;
                    // Runs over all of the owner's rows, deleted ones included, removing remote
                    // deletions and rows flagged locally deleted, whose deletion was uploaded
                    // above.
                    await query.DeleteAsync(e => (remoteDeletedIdsCount > 0 && remoteDeletedIds.Contains(e.Id)) || (e.Local_Deleted));
                    if (infoRow is null)
                    {
                        infoRow = new InfoRow
                        {
                            OwenrId = ownerId
                        };
                        // The first sync for an owner inserts the row before the update below
                        // fills it.
                        await db.InsertAsync(infoRow);
                    }
                    // Stored as a UTC string with milliseconds; null when no moment is known, so
                    // the next overview asks without a start date.
                    infoRow.LastActionMoment = latestRemoteActionMoments?.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
                    // Storing the current version means the next sync skips the version diff.
                    infoRow.LastUICompatibilityVersion = GetUICompatibilityVersion();
                    await db.UpdateAsync(infoRow);

                    //update memory in-app sync date (time it checked, no action state)
                    lastSyncOwenrId = ownerId;
                    // Held only in memory, so after a restart the first optional sync always runs.
                    lastSyncMoment = DateTime.Now;

                    //client side event handlers with remote data
                    var ids = remoteDeletedIds.Except(localDeletedChangedItems.Select(x => x.Id)).ToArray();
                    if (ids.Any()) OnLocalItemsDeletedRemotely(ids, jsRequestHandler);
                    if (remoteUpdatedIds.Any()) OnLocalItemsUpdatedRemotly(remoteUpdatedIds.ToArray(), jsRequestHandler);
                }
                catch (RouteHandlerException timeoutEx) when (timeoutEx.StatueCode == HttpStatusCode.RequestTimeout)
                {
                    // A timeout after the overview, during upload or download, also ends quietly
                    // with false.
                    return false;
                }
                catch (Exception ex) when (!conflictRaised)
                {
                    // The logged message joins the non-empty parts with " - "; for example, a
                    // server message X and no exception message give "Sync failed - X".
                    string message = "Sync failed";
                    string serverMessage = null;
                    string exceptionMessage = null;
                    if (ex is RouteHandlerException routeEx)
                    {
                        // Errors while reading the server's error data are ignored so they never
                        // replace the original failure.
                        try
                        {
                            var errorData = routeEx.HandlerError?["data"];
                            serverMessage = errorData?.Value<string>("message");
                            exceptionMessage = errorData?.Value<string>("exceptionMessage");
                        }
                        catch
                        {
                        }
                    }
                    var syncEx = new RouteHandlerException(HttpStatusCode.InternalServerError, string.Join(" - ", new[] { message, serverMessage, exceptionMessage }.Where(x => x.IsNotEmpty())), ex);
                    App.LogError(syncEx.ToString());
                    // An optional sync only logs and returns false; a required one rethrows as a
                    // 500 with the original exception inside.
                    if (!required) return false;
                    throw syncEx;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the actions dictionary keyed by EntityAction; a missing dictionary or missing key
        /// yields empty lists, so callers never get null lists.
        /// </summary>
        async Task<(List<string> updated, List<string> deleted, DateTime? moment)> GetRemoteActionsOverview(string lastActionMoment, int uICompatibilityVersion)
        {
            var request = new HttpRequestDataModel()
            {
                Endpoint = "actions-overview",
                QueryParams = new()
                {
                    { "startDate", lastActionMoment.NullIfEmpty(true) },
                    { "uiVersion", uICompatibilityVersion.ToString() },
                }
            };
            var data = await Send("GET", request);
            var actions = (data["actions"]?.ToObject<Dictionary<EntityAction, List<string>>>()) ?? new();
            actions.TryGetValue(EntityAction.Deleted, out var remoteDeletedIds);
            actions.TryGetValue(EntityAction.Updated, out var remoteUpdatedIds);
            remoteDeletedIds = remoteDeletedIds ?? new();
            remoteUpdatedIds = remoteUpdatedIds ?? new();
            // The server's moment is preferred; without it, the previous moment is parsed again, a
            // parse failure gives MinValue, and with no previous moment the result stays null.
            DateTime? moment = data.Value<DateTime?>("lastActionMoment");
            if (!moment.HasValue && lastActionMoment.IsNotEmpty())
            {
                //fall back to the last known moment
                try
                {
                    // Wrapping the string in a JToken reuses Json.NET's date parsing for the
                    // stored value.
                    moment = JToken.FromObject(new { x = lastActionMoment }).Value<DateTime?>("x")?.ToUniversalTime();
                }
                catch {
                    moment = DateTime.MinValue;
                }
            }
            return (remoteUpdatedIds, remoteDeletedIds, moment);
        }
        #endregion

        #region db helper methods
        protected Task<R> UsingAllQuery<R>(Dictionary<string, string> queryParam, Func<AsyncTableQuery<T>, Task<R>> action)
        {
            // Takes a connection from the shared buffer and runs the query action on it.
            return Connection.UsingDbAsync((db) => UsingAllQuery<R>(db, queryParam, action));
        }

        protected async Task<R> UsingAllQuery<R>(SQLiteAsyncConnection db, Dictionary<string, string> queryParam, Func<AsyncTableQuery<T>, Task<R>> action)
        {
            var query = await GetBaseQueryAll(db, queryParam);
            return await action(query);
        }

        protected async Task<AsyncTableQuery<T>> GetBaseQueryAll(SQLiteAsyncConnection db, Dictionary<string, string> queryParam = null, bool includeDeleted = false)
        {
            var ownerId = await GetOwnerId();
            return await GetBaseQueryAll(db, ownerId, queryParam, includeDeleted);
        }

        /// <summary>
        /// Virtual so a subclass can add filters; the base query keeps only the owner's rows and,
        /// unless includeDeleted is set, hides rows flagged locally deleted.
        /// </summary>
        protected virtual Task<AsyncTableQuery<T>> GetBaseQueryAll(SQLiteAsyncConnection db, string ownerId, Dictionary<string, string> queryParam = null, bool includeDeleted = false)
        {
            var query = db.Table<T>().Where(r => r.OwnerId == ownerId);
            if (queryParam?.TryGetValue("ids", out string idsStr) == true && idsStr.IsNotEmpty())
            {
                var entriyIds = idsStr.SplitToList(',', checkForEmpty: true);
                // The ids filter matches Locale_Id, which downloaded rows set equal to their
                // server Id.
                if (entriyIds.Any()) query = query.Where(r => entriyIds.Contains(r.Locale_Id));
            }
            if (!includeDeleted) query = query.Where(r => r.Local_Deleted != true);
            // Nothing is awaited here; the query is wrapped in a completed task.
            return Task.FromResult(query);
        }

        public Task<T[]> GetAllEntries(Dictionary<string, string> queryParam = null)
        {
            return UsingAllQuery(queryParam, q => q.ToArrayAsync());
        }

        public Task<int> GetAllEntriesCount(Dictionary<string, string> queryParam = null)
        {
            return UsingAllQuery(queryParam, q => q.CountAsync());
        }

        protected Task<T> GetEntry(string id, Dictionary<string, string> queryParam = null)
        {
            // An empty id returns null without touching the database.
            if (id.IsEmpty()) return Task.FromResult((T)null);
            // Built on the base query, so rows of other owners and locally deleted rows are never
            // found.
            return UsingAllQuery(queryParam, q =>
                q.FirstOrDefaultAsync(x => x.Id == id || x.Locale_Id == id)
            );
        }

        public async Task<T> CreateEntry(JToken data)
        {
            var ownerId = await GetOwnerId();
            // A new entry has no server Id yet; its Locale_Id is "L_" plus 8 random characters,
            // and it is flagged as locally created.
            var entry = new T()
            {
                OwnerId = ownerId,
                Locale_Id = "L_" + RandomGenerator.String(8, false, true),
                Local_Created = true
            };
            await SetEntryData(entry, data, creatingLocally: true, updatingLocally: true);
            await SaveEntry(entry);
            return entry;
        }

        public async Task<T> UpdateEntry(string id, JToken data, bool preserveDataProp)
        {
            var entry = await GetEntry(id);
            if (entry is null) return null;
            if (preserveDataProp)
            {
                // The stored nested data property replaces the incoming one, when the stored entry
                // has one.
                var dataProp = entry.Data["data"];
                if (dataProp is not null) data["data"] = dataProp;
            }
            await SetEntryData(entry, data, creatingLocally: false, updatingLocally: true);
            await SaveEntry(entry);
            return entry;
        }

        public virtual async Task DeleteEntry(string id)
        {
            var entry = await GetEntry(id);
            if (entry is null) return;
            // A soft delete: the row stays hidden from queries until a sync uploads the deletion
            // and removes it.
            entry.Local_Deleted = true;
            await SaveEntry(entry);
        }

        public async Task SaveEntry(T entry, bool locallyUpdated = true)
        {
            await Connection.UsingDbAsync(async db => { await SaveEntry(db, entry, locallyUpdated); return true; });
        }

        public virtual async Task SaveEntry(SQLiteAsyncConnection db, T entry, bool locallyUpdated = true)
        {
            // Every save stamps Local_ChangeMoment in UTC; locallyUpdated, true by default, marks
            // the row for upload and overrides the flag SetEntryData set.
            entry.Local_Updated = locallyUpdated;
            entry.Local_ChangeMoment = DateTime.UtcNow;
            // An EntryId of 0 is treated as a row not yet stored and inserted; any other value
            // replaces the stored row.
            if (entry.EntryId == 0) await db.InsertAsync(entry);
            else await db.InsertOrReplaceAsync(entry);
        }
        #endregion

        #region data structure methods (nodejs table + dataJObject format)
        /// <summary>
        /// Mutates data in place. Local creates stamp the id and creation date, and local updates
        /// stamp the update date. A server Id is copied in only for remote data on an entry that
        /// does not yet have one. A local update keeps the created flag of an entry that the server
        /// has not seen yet.
        /// </summary>
        public virtual Task SetEntryData(T entry, JToken data, bool creatingLocally, bool updatingLocally)
        {
            var now = DateTime.UtcNow;
            if (creatingLocally)
            {
                // A local create stamps the temporary Locale_Id into the JSON, so routes can find
                // the entry by it.
                SetEntryDataId(data, entry.Locale_Id);
                SetEntryDataCreateDate(data, now);
            }
            else if (entry.Id.IsEmpty() && !updatingLocally)
            {
                string entryDataId = GetEntryDataId(data);
                if (entryDataId.IsNotEmpty()) entry.Id = entryDataId;
            }
            if (updatingLocally)
            {
                SetEntryDataUpdateDate(data, now);
            }
            entry.Data = data;
            // Example: a remote download passes false and false, which clears the flag; a local
            // edit of a never-synced create keeps it true.
            entry.Local_Created = creatingLocally || (updatingLocally && entry.Local_Created);
            entry.Local_Updated = updatingLocally;
            return Task.CompletedTask;
        }

        protected virtual void SetEntryDataId(JToken data, string id)
        {
            if (data is null) return;
            data["id"] = id;
        }

        protected virtual string GetEntryDataId(JToken data)
        {
            if (data is null) return null;
            // The default layout keeps the id, created and updated values at the top level of the
            // entry's JSON; subclasses override these methods for other layouts.
            return data.Value<string>("id");
        }

        protected virtual void SetEntryDataCreateDate(JToken data, DateTime date)
        {
            if (data is null) return;
            data["created"] = date;
        }

        protected virtual void SetEntryDataUpdateDate(JToken data, DateTime date)
        {
            if (data is null) return;
            data["updated"] = date;
        }

        protected virtual DateTime GetEntryDataUpdateDate(JToken data)
        {
            if (data is null) return DateTime.MinValue;
            // Used by Sync to advance the stored action moment after each upload or download.
            return data.Value<DateTime>("updated");
        }
        #endregion
    }
}
