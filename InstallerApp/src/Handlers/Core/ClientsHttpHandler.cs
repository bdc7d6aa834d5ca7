/*
 * Registers an HTTP handler for the clients-service scope whose entries live in a "Clients" SQLite
 * table through the offline-buffer base class, with requests sent through an authorized
 * HttpClient. Remote deletions and updates of local items are passed to the JS side as scoped
 * messages, and deleting a client also deletes its projects through the projects handler.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.DIP;
using BrateVik.Mobile.DIP.Factories;
using System.Net.Http;
using System.Threading.Tasks;
using SQLite;
using System.Collections.Generic;

namespace InstallerApp.Handlers.Core
{
    [Table("Clients")]
    public class ClientEntry: OfflineBufferEntry
    {
    }

    [Handler("http", "clients-service")]
    public class ClientsHttpHandler: HttpWithOfflineBufferHandler<ClientEntry>
    {
        public override EmbeddedResourceProvider Providers => AppModule.Providers;

        public override string Scope => "clients-service";

        public override string ApiScope => "global/services/clients";

        public override Task<string> GetOwnerId() => AuthService.Current.GetUserId();


        public override int GetUICompatibilityVersion() => 0;

        private LazyFactory<HttpClient> AuthorizedHttpClientCache = LazyFactory.From(AuthorizedHttpClientFactory.GetHttpClient);

        protected override HttpClient HttpClient => AuthorizedHttpClientCache.Value;

        protected override void OnLocalItemsDeletedRemotely(string[] ids, IJsRequestHandler jsRequestHandler = null)
        {
            // The event name combines ServiceName and Scope, giving
            // "native.host.<ServiceName>.clients-service.items-deleted" with an { ids } payload;
            // with no handler passed, nothing is dispatched.
            jsRequestHandler?.DispatchJsMessage($"native.host.{ServiceName}.{Scope}.items-deleted", new { ids });
        }

        protected override void OnLocalItemsUpdatedRemotly(string[] ids, IJsRequestHandler jsRequestHandler = null)
        {
            jsRequestHandler?.DispatchJsMessage($"native.host.{ServiceName}.{Scope}.items-updated", new { ids});
        }

        public override async Task DeleteEntry(string id)
        {
            await base.DeleteEntry(id);

            var projectsHandler = App.GetRegisteredHandler<ProjectsHttpHandler>("http", "projects-service");

            // The client is deleted first, then each project whose clientId matches is deleted by
            // its Locale_Id, one at a time.
            foreach (var project in await projectsHandler.GetAllEntries(new Dictionary<string, string>() { { "clientId", id } }))
            {
                await projectsHandler.DeleteEntry(project.Locale_Id);
            }

        }
    }
    
}
