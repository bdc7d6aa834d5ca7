/*
 * Serves the projects service through an HTTP handler that keeps an offline buffer of ProjectEntry
 * rows, registered under the http scheme and the projects-service scope. Requests go through an
 * authorized HttpClient obtained from a lazy factory, and entries are owned by the current user's
 * id. Each stored entry copies scope and clientId out of its JSON into columns, so local queries
 * can filter on them. Remote deletions and updates of local items are announced to the JS side as
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using InstallerApp;
using InstallerApp.Handlers.Core;
using InstallerApp.Helpers.DbHelpers;
using BrateVik.Core.Data;
using BrateVik.Core.Helpers;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.DIP;
using BrateVik.Mobile.DIP.Factories;
using BrateVik.Core.Extensions;
using SQLite;
using Newtonsoft.Json.Linq;

namespace InstallerApp.Handlers.Core
{
    [BrateVik.Mobile.Core.Handlers.Handler(serverScheme: "http", scope: "projects-service")]
    public class ProjectsHttpHandler : HttpWithOfflineBufferHandler<ProjectEntry>
    {
        /// <summary>
        /// HttpClient reads this factory's Value, so the authorized client is requested only when
        /// the handler first needs one.
        /// </summary>
        private readonly LazyFactory<HttpClient> AuthorizedHttpClientCache = LazyFactory.From(() => AuthorizedHttpClientFactory.GetHttpClient());

        public override EmbeddedResourceProvider Providers => AppModule.Providers;

        public override string Scope => "projects-service";

        public override string ApiScope => "global/services/projects";

        public override Task<string> GetOwnerId()
        {
            return AuthService.Current.GetUserId();
        }

        public override int GetUICompatibilityVersion()
        {
            return 1;
        }

        protected override HttpClient HttpClient => AuthorizedHttpClientCache.Value;


        public override async Task Handle_Sync(bool? overwrite, bool required = false, IJsRequestHandler jsRequestHandler = null)
        {

            //Handle_Sync is overriden because it is necessary to sync clients first
            //This ensures all client entries used are available.

            var clientsHandler = App.GetRegisteredHandler<ClientsHttpHandler>(serverScheme: "http", scope: "clients-service");
            // The clients sync is awaited before the base sync, so an exception there stops the
            // projects sync from running.
            await clientsHandler.Handle_Sync(overwrite, required, jsRequestHandler);

            await base.Handle_Sync(overwrite, required, jsRequestHandler);
        }

        public override async Task SetEntryData(ProjectEntry entry, JToken data, bool creatingLocally, bool updatingLocally)
        {
            await base.SetEntryData(entry, data, creatingLocally, updatingLocally);

            // The base handling runs first; with null data, the scope and client columns keep
            // their earlier values.
            if (data == null) return;

            // Value<string> yields null for a missing key, so that column is then cleared.
            entry.Scope = data.Value<string>("scope");
            entry.ClientId = data.Value<string>("clientId");
        }

        protected override async Task<AsyncTableQuery<ProjectEntry>> GetBaseQueryAll(SQLiteAsyncConnection db, string ownerId, Dictionary<string, string> queryParam = null, bool includeDeleted = false)
        {
            var q = await base.GetBaseQueryAll(db, ownerId, queryParam, includeDeleted);
            // Without query parameters, the base query is returned with no scope or client filter.
            if (queryParam == null) return q;


            // Any filters that are set are combined; for example, scope=a and clientId=b return
            // only rows that match both.
            queryParam.TryGetValue("scope", out string scope);
            queryParam.TryGetValue("clientId", out string clientId);
            

            if (scope.IsNotEmpty())
            {
                q = q.Where(x => x.Scope == scope);
            }
            
            if (clientId.IsNotEmpty())
            {
                q = q.Where(x => x.ClientId == clientId);
            }
            
            return q;
        }
        
        
        protected override void OnLocalItemsDeletedRemotely(string[] ids, IJsRequestHandler jsRequestHandler = null)
        {
            // The message name is built from the scheme and the scope, giving
            // native.host.http.projects-service.items-deleted for an http scheme; with no JS
            // handler, no message is sent.
            jsRequestHandler?.DispatchJsMessage($"native.host.{Descriptor.ServerScheme}.{Scope}.items-deleted", new
            {
                ids
            });
        }

        protected override void OnLocalItemsUpdatedRemotly(string[] ids, IJsRequestHandler jsRequestHandler = null)
        {
            jsRequestHandler?.DispatchJsMessage($"native.host.{Descriptor.ServerScheme}.{Scope}.items-updated", new
            {
                ids
            });
        }
    }
}
