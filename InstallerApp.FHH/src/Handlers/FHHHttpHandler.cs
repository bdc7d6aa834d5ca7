/*
 * Serves the module's HTTP routes by reading query parameters, fetching room and report data
 * through a lazily built provider, and returning camel-cased JSON. The report routes turn a
 * missing manifold, pipe type or flooring type into a 400 that names the key. ValidateDb reports
 * whether the local SQLite data has rows in every table these routes read.
 */
using BrateVik.Core.Data;
using BrateVik.Core.FHH;
using BrateVik.Core.FHH.Models;
using BrateVik.Core.FHH.Models.Dtos;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.Core.Extensions;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Http;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace InstallerApp.FHH.Handlers
{
    [HandlerAttribute("http", ModuleConstants.SCOPE)]
    public class FHHHttpHandler : HttpWithLocalDataHandler
    {
        private readonly Lazy<IDCSFHHProvider> fhhProviderCache;

        private IDCSFHHProvider fhhProvider => fhhProviderCache.Value;

        public FHHHttpHandler() : base()
        {
            // The provider is created on first route use rather than in the constructor, and it
            // receives this handler as its argument.
            fhhProviderCache = new Lazy<IDCSFHHProvider>(() => new DCSFHHProvider(this));
        }

        public override EmbeddedResourceProvider Providers => FHHModule.Providers;

        public override string Scope => ModuleConstants.SCOPE;

        /// <summary>
        /// Returns an empty JSON object, {}, whatever the request holds.
        /// </summary>
        public override Task<JToken> UI(HttpRequestDataModel request)
        {
            return Task.FromResult(JToken.FromObject(new { }));
        }


        /// <summary>
        /// Provides the room properties data for a country
        /// </summary>
        [Route("room-properties", new[] { "get", "post" })]
        public async Task<JToken> GetRoomPropertiesData(HttpRequestDataModel request)
        {
            // An absent countryIso passes null to the provider.
            string countryIso = request.QueryParams.GetOrDefault("countryIso", default(string));

            var data = await fhhProvider.GetRoomPropertiesData(countryIso);

            // The camel-case serializer emits a property such as RoomName as roomName.
            return JToken.FromObject(data, App.CamelCaseJsonSerializer);
        }

        /// <summary>
        /// Provides data needed for showing a report for a single room
        /// </summary>
        [Route("report-generation-data", new[] { "get", "post" })]
        public async Task<JToken> GetReportGenerationData(HttpRequestDataModel request)
        {
            // Each absent parameter becomes null here, and the checks below answer 400 when the
            // provider finds nothing for it.
            string manifoldKey = request.QueryParams.GetOrDefault("manifoldKey", default(string));
            string pipeTypeKey = request.QueryParams.GetOrDefault("pipeTypeKey", default(string));
            string flooringTypeKey = request.QueryParams.GetOrDefault("flooringTypeKey", default(string));

            ReportGenerationDto data = await fhhProvider.GetReportGenerationData(manifoldKey, pipeTypeKey, flooringTypeKey);

            // The checks run in this order, so when several keys fail, only the manifold message
            // is reported, then the pipe type message.
            if (data.Manifold is null)
            {
                throw new RouteHandlerException(HttpStatusCode.BadRequest, $"Failed to find Manifold with key {manifoldKey}");
            }
            if (data.PipeType is null)
            {
                throw new RouteHandlerException(HttpStatusCode.BadRequest, $"Failed to find Pipe Type with key {pipeTypeKey}");
            }
            if (data.FlooringType is null)
            {
                throw new RouteHandlerException(HttpStatusCode.BadRequest, $"Failed to find Flooring Type with key {flooringTypeKey}");
            }

            return JToken.FromObject(data, App.CamelCaseJsonSerializer);
        }

        /// <summary>
        /// Works like the single-room route, but takes several flooring types and returns them
        /// together.
        /// </summary>
        [Route("rooms-report-generation-data", new[] { "get", "post" })]
        public async Task<JToken> GetRoomsReportGenerationData(HttpRequestDataModel request)
        {
            string manifoldKey = request.QueryParams.GetOrDefault("manifoldKey", default(string));
            string pipeTypeKey = request.QueryParams.GetOrDefault("pipeTypeKey", default(string));
            // Comma-separated keys, for example "a,b" becomes two keys. An absent parameter gives
            // no matching key, so the answer is the 400 below.
            string flooringTypeKeys = request.QueryParams.GetOrDefault("flooringTypeKeys", string.Empty);

            // The keys are passed without trimming, so "a, b" looks up " b" with its leading
            // space.
            RoomsReportGenerationDto data = await fhhProvider.GetRoomsReportGenerationData(manifoldKey, pipeTypeKey, flooringTypeKeys.Split(','));

            if (data.Manifold is null)
            {
                throw new RouteHandlerException(HttpStatusCode.BadRequest, $"Failed to find Manifold with key {manifoldKey}");
            }
            if (data.PipeType is null)
            {
                throw new RouteHandlerException(HttpStatusCode.BadRequest, $"Failed to find Pipe Type with key {pipeTypeKey}");
            }
            // Only an empty result fails. With "a,zz" where only a matches, the call succeeds with
            // one flooring type.
            if (!data.FlooringTypes.Any())
            {
                throw new RouteHandlerException(HttpStatusCode.BadRequest, $"Failed to find any Flooring Types with keys {flooringTypeKeys}");
            }

            return JToken.FromObject(data, App.CamelCaseJsonSerializer);
        }


        /// <summary>
        /// Returns true only when all nine tables have at least one row. The &amp;&amp; chain stops
        /// at the first empty table, so the tables after it are not queried.
        /// </summary>
        protected override bool ValidateDb(SQLiteConnection db)
        {
            return
                db.Table<ManifoldModel>().Any() &&
                db.Table<PipeTypeModel>().Any() &&
                db.Table<HeatLossValueModel>().Any() &&
                db.Table<CountryModel>().Any() &&
                db.Table<FlooringTypeModel>().Any() &&
                db.Table<PresettingModel>().Any() &&
                db.Table<KvCorrectionModel>().Any() &&
                db.Table<PipeDistanceFactorModel>().Any() &&
                db.Table<FlooringPipeSizeFactorModel>().Any();
        }
    }
}
