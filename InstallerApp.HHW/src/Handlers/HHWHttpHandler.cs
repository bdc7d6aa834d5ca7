/*
 * Serves hhw HTTP routes on a base handler that checks a local SQLite database. Outgoing calls use
 * an authorized HttpClient created on demand, and the config route hands off to a provider built
 * lazily around this handler.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BrateVik.Core.Data;
using BrateVik.Core.EW;
using BrateVik.Core.EW.Models;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Extensions;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.DIP.Factories;
using Newtonsoft.Json.Linq;
using SQLite;

namespace InstallerApp.HHW.Handlers
{
    [Handler("http", "hhw")]
    public class HHWHttpHandler : HttpWithLocalDataHandler
    {
        /// <summary>
        /// LazyFactory defers creating the authorized client until HttpClient is first read.
        /// </summary>
        private LazyFactory<HttpClient> AuthorizedHttpClientCache
            = LazyFactory.From<HttpClient>(AuthorizedHttpClientFactory.GetHttpClient);

        private readonly Lazy<IDCSEWProvider> hhwProviderCache;
        private IDCSEWProvider hhwProvider => hhwProviderCache.Value;
        
        public HHWHttpHandler()
        {
            // The provider receives this handler, so Lazy delays building it until the first route
            // needs it instead of running inside the constructor.
            hhwProviderCache = new Lazy<IDCSEWProvider>(() => new DCSEWProvider(this));
        }
        
        public override EmbeddedResourceProvider Providers
            => HHWModule.Providers;

        public override string Scope
            => HHWModule.Scope;

        [Route("config", "get", "post")]
        public async Task<JToken> GetConfig(HttpRequestDataModel request)
        {
            // A missing countryIso query parameter yields null, which GetConfiguration receives
            // unchanged.
            var countryIso = request
                .QueryParams
                .GetOrDefault("countryIso", null);
            
            // The app's camel-case serializer sets the casing of the JSON keys in the returned
            // configuration.
            return JToken.FromObject(await hhwProvider.GetConfiguration(countryIso), App.CamelCaseJsonSerializer);
        }

        protected override HttpClient HttpClient
            => AuthorizedHttpClientCache.Value;

        /// <summary>
        /// The local database counts as valid only when the configuration, country category and
        /// product field tables each hold at least one row; any empty table fails the check.
        /// </summary>
        protected override bool ValidateDb(SQLiteConnection db)
            => db.Table<ConfigurationModel>().Any()
            && db.Table<CountryCategoryModel>().Any()
            && db.Table<ProductFieldModel>().Any();
    }
}
