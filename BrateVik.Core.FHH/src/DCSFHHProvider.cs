/*
 * Loads floor-heating reference tables from SQLite and packs them into the DTOs that a
 * room-properties form and the report builders consume. Each public method hands a query delegate
 * to UsingDbAsync, which passes it to a connection buffer built once in the constructor, so no
 * method opens or holds a connection itself. Inside each delegate, every table read is started
 * first and all are awaited together with Task.WhenAll, and only then are their results read and
 * combined. The two report methods share GetBaseReportGenerationData for the rows every room needs
 * and add flooring rows on top.
 */
using BrateVik.Core.Data;
using BrateVik.Core.FHH.Models;
using BrateVik.Core.FHH.Models.Dtos;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrateVik.Core.FHH
{
    /// <summary>
    /// Keeps no state besides the connection buffer, and each call rereads its tables instead of
    /// caching them.
    /// </summary>
    public class DCSFHHProvider : IDCSFHHProvider
    {
        private readonly SQLiteAsyncConnectionBuffer sqliteAsyncConnectionBuffer;

        public DCSFHHProvider(ISQLiteDataProvider dbDataProvider)
        {
            // GetAsyncDbConnection is passed as a method group, so the delegate goes to the buffer
            // and the method is not called here.
            sqliteAsyncConnectionBuffer = new SQLiteAsyncConnectionBuffer(dbDataProvider.GetAsyncDbConnection);
        }

        /// <summary>
        /// countryISO must not be null, because it is trimmed and lowercased before lookup; an
        /// unknown code falls back to the "global" country.
        /// </summary>
        public Task<RoomPropertiesDto> GetRoomPropertiesData(string countryISO)
            => UsingDbAsync<RoomPropertiesDto>(
                db => DoGetRoomPropertiesData(db, countryISO)
            );

        /// <summary>
        /// A key that matches no row leaves the matching DTO property null instead of failing the
        /// call.
        /// </summary>
        public Task<ReportGenerationDto> GetReportGenerationData(string manifoldKey, string pipeTypeKey, string flooringTypeKey)
            => UsingDbAsync<ReportGenerationDto>(
                db => DoGetReportGenerationData(db, manifoldKey, pipeTypeKey, flooringTypeKey)
            );
        
        /// <summary>
        /// Loads the shared manifold, pipe and factor data once for several flooring keys, so a
        /// report with many rooms needs no per-room queries.
        /// </summary>
        public Task<RoomsReportGenerationDto> GetRoomsReportGenerationData(string manifoldKey, string pipeTypeKey, string[] flooringTypeKeys)
            => UsingDbAsync<RoomsReportGenerationDto>(
                db => DoGetRoomsReportGenerationData(db, manifoldKey, pipeTypeKey, flooringTypeKeys)
            );

        /// <summary>
        /// Reads six whole tables. Only heat loss values are filtered afterwards, in memory, by the
        /// chosen country.
        /// </summary>
        private async Task<RoomPropertiesDto> DoGetRoomPropertiesData(SQLiteAsyncConnection db, string countryISO)
        {
            var manifoldDataArrayTask = db
                .Table<ManifoldModel>()
                .ToArrayAsync();

            var flooringPipeSizeFactorDataArrayTask = db
                .Table<FlooringPipeSizeFactorModel>()
                .ToArrayAsync();

            var pipeTypeDataArrayTask = db
                .Table<PipeTypeModel>()
                .ToArrayAsync();

            var flooringTypeDataArrayTask = db
                .Table<FlooringTypeModel>()
                .ToArrayAsync();

            var heatLossValueDataArrayTask = db
                .Table<HeatLossValueModel>()
                .ToArrayAsync();

            var countryDataArrayTask = db
                .Table<CountryModel>()
                .ToArrayAsync();

            // A failing read faults this method here. The .Result reads below run only on
            // completed tasks, so they do not block.
            await Task.WhenAll(
                manifoldDataArrayTask,
                flooringPipeSizeFactorDataArrayTask,
                pipeTypeDataArrayTask,
                flooringTypeDataArrayTask,
                heatLossValueDataArrayTask,
                countryDataArrayTask
            );

            var manifoldDataArray = manifoldDataArrayTask.Result;
            var flooringPipeSizeFactorDataArray = flooringPipeSizeFactorDataArrayTask.Result;
            var pipeTypeDataArray = pipeTypeDataArrayTask.Result;
            var flooringTypeDataArray = flooringTypeDataArrayTask.Result;
            var heatLossValueDataArray = heatLossValueDataArrayTask.Result;
            var countryDataArray = countryDataArrayTask.Result;

            // PipeCenterDistances keeps each distance once, so factor rows at 0.1, 0.1 and 0.15
            // yield 0.1 and 0.15. DefaultValues are fixed literals, not read from the database, so
            // the "fhf" and "tile" keys are not checked against the loaded manifold and flooring
            // rows.
            var result = new RoomPropertiesDto
            {
                // Manifolds selection
                Manifolds = manifoldDataArray
                    .Select(m => m.ToDto())
                    .ToArray(),
                // Pipe distance
                PipeCenterDistances = flooringPipeSizeFactorDataArray
                    .Select(f => f.PipeCenterDistance)
                    .Distinct()
                    .ToArray(),
                // Feeding pipe diameter
                PipeTypes = pipeTypeDataArray
                    .Select(p => p.ToDto())
                    .ToArray(),
                // Flooring type
                FlooringTypes = flooringTypeDataArray
                    .Select(f => f.Key)
                    .ToArray(),
                // Default values
                DefaultValues = new DefaultValuesDto
                {
                    ManifoldKey = "fhf",
                    RoomTemperature = 20,
                    PipeCenterDistance = 0.3,
                    TemperatureDifference = 5,
                    ConcreteLayerThickness = 60,
                    RoomArea = 1,
                    FlooringKey = "tile",
                    FlooringHeight = 5,
                    FeedPipeDistance = 10
                }
            };

            // The input is trimmed and lowercased and then compared exactly, so stored ISOCode
            // values must be lowercase to match. For example, " DE " becomes "de", and if no row
            // has "de" the lookup switches to "global".
            if (!countryDataArray.Select(c => c.ISOCode).Contains(countryISO.Trim().ToLower()))
                countryISO = "global";

            // First throws when neither the requested code nor "global" is in Countries, so a
            // "global" row must exist. Trim and ToLower leave "global" unchanged.
            var countryData = countryDataArray.First(c => c.ISOCode == countryISO.Trim().ToLower());

            // Heat loss values
            var localHeatLossValueDataArray = heatLossValueDataArray
                .Where(h => h.CountryId == countryData.Id)
                .ToArray();
            // Holds only the heat loss rows whose CountryId equals the chosen country's Id, and it
            // is empty if that country has none.
            result.HeatLossValues = localHeatLossValueDataArray;
            // Heat loss values offset
            result.HeatLossOffset = countryData.BathroomHeatLossOffset;

            return result;
        }

        /// <summary>
        /// Starts the shared base load and the single flooring lookup together. FlooringType is
        /// null when flooringTypeKey matches no row.
        /// </summary>
        private async Task<ReportGenerationDto> DoGetReportGenerationData(SQLiteAsyncConnection db, string manifoldKey, string pipeTypeKey, string flooringTypeKey)
        {
            var baseReportGenerationDataTask = GetBaseReportGenerationData(db, manifoldKey, pipeTypeKey);

            var flooringTypeDataTask = db
                .Table<FlooringTypeModel>()
                .FirstOrDefaultAsync(f => f.Key == flooringTypeKey);

            await Task.WhenAll(
                baseReportGenerationDataTask,
                flooringTypeDataTask
            );

            // The constructor copies each base property by reference, so its arrays are shared
            // with the base object and not duplicated.
            var result = new ReportGenerationDto(baseReportGenerationDataTask.Result)
            {
                FlooringType = flooringTypeDataTask.Result
            };

            return result;
        }

        private async Task<RoomsReportGenerationDto> DoGetRoomsReportGenerationData(SQLiteAsyncConnection db, string manifoldKey, string pipeTypeKey, string[] flooringTypeKeys)
        {
            var baseReportGenerationDataTask = GetBaseReportGenerationData(db, manifoldKey, pipeTypeKey);

            // Contains becomes a filter on Key, so unknown keys are absent from the result. A
            // repeated key still gives only one entry per matching row.
            var flooringTypeDataArrayTask = db
                .Table<FlooringTypeModel>()
                .Where(f => Enumerable.Contains(flooringTypeKeys, f.Key))
                .ToArrayAsync();

            await Task.WhenAll(
                baseReportGenerationDataTask,
                flooringTypeDataArrayTask
            );

            var result = new RoomsReportGenerationDto(baseReportGenerationDataTask.Result)
            {
                FlooringTypes = flooringTypeDataArrayTask.Result
            };

            return result;
        }

        /// <summary>
        /// Loads the rows common to every room for one manifold and pipe type. Presettings and both
        /// factor tables come back whole, while Kv corrections are limited to the given pipe type.
        /// </summary>
        private async Task<ReportGenerationDtoBase> GetBaseReportGenerationData(SQLiteAsyncConnection db, string manifoldKey, string pipeTypeKey)
        {
            var manifoldDataTask = db
                .Table<ManifoldModel>()
                .FirstOrDefaultAsync(m => m.Key == manifoldKey);

            var pipeTypeDataTask = db
                .Table<PipeTypeModel>()
                .FirstOrDefaultAsync(p => p.Key == pipeTypeKey);

            var presettingDataArrayTask = db
                .Table<PresettingModel>()
                .ToArrayAsync();

            // Raw SQL joins KvCorrections to PipeTypes on PipeTypeId and keeps the rows whose pipe
            // type Key equals pipeTypeKey, which is bound through the ? parameter. If that pipe
            // type has Id 3, the rows with PipeTypeId 3 are returned. Table and column names come
            // from the model constants, so renaming them there also changes this query.
            var kvCorrectionDataListTask = db
                .QueryAsync<KvCorrectionModel>($@"Select K.* From {KvCorrectionModel.TableName} As K Join {PipeTypeModel.TableName} As P On P.Id = K.{KvCorrectionModel.PipeTypeIdColumnName} Where P.{EntityBase.KeyColumnName} = ?", pipeTypeKey);

            var pipeDistanceFactorDataArrayTask = db
                .Table<PipeDistanceFactorModel>()
                .ToArrayAsync();

            var flooringPipeSizeFactorDataArrayTask = db
                .Table<FlooringPipeSizeFactorModel>()
                .ToArrayAsync();

            await Task.WhenAll(
                manifoldDataTask,
                pipeTypeDataTask,
                presettingDataArrayTask,
                kvCorrectionDataListTask,
                pipeDistanceFactorDataArrayTask,
                flooringPipeSizeFactorDataArrayTask
            );

            // The Kv correction list is turned into an array, which is empty when pipeTypeKey
            // matches no pipe type. Manifold and PipeType are null when their keys match nothing.
            var result = new ReportGenerationDtoBase
            {
                Manifold = manifoldDataTask.Result,
                PipeType = pipeTypeDataTask.Result,
                Presettings = presettingDataArrayTask.Result,
                KvCorrections = kvCorrectionDataListTask.Result?.ToArray(),
                PipeDistanceFactors = pipeDistanceFactorDataArrayTask.Result,
                FlooringPipeSizeFactors = flooringPipeSizeFactorDataArrayTask.Result
            };

            return result;
        }

        /// <summary>
        /// Every public query passes through here, so the buffer alone decides how connections are
        /// handled.
        /// </summary>
        private Task<TResult> UsingDbAsync<TResult>(Func<SQLiteAsyncConnection, Task<TResult>> action)
            => sqliteAsyncConnectionBuffer.UsingDbAsync(action);
    }
}
