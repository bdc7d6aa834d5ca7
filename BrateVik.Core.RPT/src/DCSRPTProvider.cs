/*
 * Reads valve, sensor, presetting, radiator and heat-loss data from SQLite and shapes it into
 * arrays and DTOs. Each public method passes a private Do method to UsingDbAsync, which hands it
 * to the shared connection buffer, so the Do methods only use the connection they are given.
 * Several Do methods start independent table reads together and await them with Task.WhenAll
 * before joining the rows in memory. Presetting and heat-loss lookups try the requested country
 * first and fall back to rows stored under the country code "*".
 */
using BrateVik.Core.Data;
using BrateVik.Core.RPT.Helpers;
using BrateVik.Core.RPT.Models;
using BrateVik.Core.RPT.Models.Dtos;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrateVik.Core.RPT
{
    public class DCSRPTProvider : IDCSRPTProvider
    {
        private readonly SQLiteAsyncConnectionBuffer sqliteAsyncConnectionBuffer;

        public DCSRPTProvider(ISQLiteDataProvider dbDataProvider)
        {
            // The connection factory is passed as a method group, so no connection is opened while
            // the provider is constructed.
            this.sqliteAsyncConnectionBuffer = new SQLiteAsyncConnectionBuffer(dbDataProvider.GetAsyncDbConnection);
        }

        public Task<SelectionDataDto> GetSelectionData(string countryIso = null)
        {
            return this.UsingDbAsync(db => this.DoGetSelectionData(db, countryIso));
        }
        public Task<PresettingBaseModel[]> GetPresettings(string sensorMediaKey, string valveKey, string variantKey, string countryIso)
        {
            return this.UsingDbAsync(db => this.DoGetPresettings(db, sensorMediaKey, valveKey, variantKey, countryIso));
        }
        public Task<RadiatorDto[]> GetRadiators()
        {
            return this.UsingDbAsync(db => this.DoGetRadiators(db));
        }
        public Task<HeatLossModel[]> GetHeatLosses(string countryIso)
        {
            return this.UsingDbAsync(db => this.DoGetHeatLosses(db, countryIso));
        }

        /// <summary>
        /// Every valve and sensor becomes a DTO; the country-filtered arrays are passed to ToDto
        /// alongside, not used to drop rows. For each valve, relation rows give its variants and
        /// compatibility rows give the sensor IDs per variant.
        /// </summary>
        private async Task<SelectionDataDto> DoGetSelectionData(SQLiteAsyncConnection db, string countryIso = null)
        {
            var valveDataArrayTask = db
                .Table<ValveModel>()
                .ToArrayAsync();
            var variantDataArrayTask = db
                .Table<ValveVariantModel>()
                .ToArrayAsync();
            var sensorMediaDataArrayTask = db
                .Table<SensorMediaModel>()
                .ToArrayAsync();
            var sensorDataArrayTask = db
                .Table<SensorModel>()
                .ToArrayAsync();
            var variationRelationArrayTask = db
                .Table<ValveVariationRelationModel>()
                .ToArrayAsync();
            var compatibilityDataArrayTask = db
                .Table<CompatibilityModel>()
                .ToArrayAsync();

            // The .Result reads below run only after all six tasks have completed, so they do not
            // block; a failed read makes WhenAll throw before any mapping happens.
            await Task.WhenAll(
                valveDataArrayTask,
                variantDataArrayTask,
                sensorMediaDataArrayTask,
                sensorDataArrayTask,
                variationRelationArrayTask,
                compatibilityDataArrayTask
            );

            var valveDataArray = valveDataArrayTask.Result;
            var countrySpecificValves = valveDataArray.FilterByCountry(countryIso);
            var variantDataArray = variantDataArrayTask.Result;
            // Keyed by the primary key Id, so the keys are unique and ToDictionary does not throw
            // on duplicates.
            var sensorMediaDict = sensorMediaDataArrayTask.Result.ToDictionary(x => x.Id, x => x);
            var sensorDataArray = sensorDataArrayTask.Result;
            var countrySpecificSensors = sensorDataArray.FilterByCountry(countryIso);
            var variationRelationsArray = variationRelationArrayTask.Result;
            var compatibilityDataArray = compatibilityDataArrayTask.Result;

            var result = new SelectionDataDto
            {
                Valves = valveDataArray.Select(v => v.ToDto(countrySpecificValves)).ToArray(),
                Variants = variantDataArray.Select(v => v.ToDto()).ToArray(),
                Sensors = sensorDataArray.Select(s => s.ToDto(sensorMediaDict, countrySpecificSensors)).ToArray()
            };

            foreach (var valve in result.Valves)
            {
                var variants = variationRelationsArray
                    .Where(x => x.ValveId == valve.Id)
                    .Select(v => new {
                        v.ValveVariationId,
                        v.IgnorePresetting
                    })
                    .ToArray();

                var compatibilityMap = compatibilityDataArray
                    .Where(x => x.ValveId == valve.Id)
                    .ToArray();

                // Example: relations (valve 7, variant 2) and (valve 7, variant 3) with
                // compatibility rows (sensor 10, valve 7, variant 2) and (sensor 11, valve 7,
                // variant 3) give Variants [{2, [10]}, {3, [11]}]; a compatibility row whose
                // VariantId matches no relation is left out.
                valve.Variants = variants
                    .Select(variant => new VariantSensorIdMap
                    {
                        VariantId = variant.ValveVariationId,
                        IgnorePresetting = variant.IgnorePresetting,
                        SensorIds = compatibilityMap
                            .Where(c => c.VariantId == variant.ValveVariationId)
                            .Select(c => c.SensorId)
                            .ToArray()
                    })
                    .ToArray();

                // Only valves with no variant relations get SensorIds here, taken from every
                // compatibility row of the valve whatever its VariantId; in the example above that
                // would be [10, 11], with Variants empty.
                if (!variants.Any())
                {
                    valve.SensorIds = compatibilityMap
                        .Select(c => c.SensorId)
                        .ToArray();
                }
            }

            return result;
        }
        /// <summary>
        /// Returns null when the sensor media or valve key resolves to no row, but an empty array
        /// when the keys resolve and neither the country nor "*" has rows. A missing variant key is
        /// allowed and stays null.
        /// </summary>
        private async Task<PresettingBaseModel[]> DoGetPresettings(SQLiteAsyncConnection db, string sensorMediaKey, string valveKey, string variantKey, string countryIso)
        {
            var (sensorMediaId, valveId, variantId) = await this.DoGetIdFromKeys(db, sensorMediaKey, valveKey, variantKey);
            if (!sensorMediaId.HasValue || !valveId.HasValue) { return null; }

            // The SQL compares ValveVariantId with IS, which in SQLite also matches NULL, so a
            // null variantId selects rows stored without a variant. Arguments bind positionally in
            // this order.
            var result = await db.QueryAsync<PresettingBaseModel>(
                PresettingModel.Query,
                sensorMediaId,
                valveId,
                variantId,
                countryIso
            );

            // Global "*" rows are used only when the country query returned nothing; the two sets
            // are never merged.
            if (result.Count == 0)
            {
                var globalIso = "*";
                result = await db.QueryAsync<PresettingBaseModel>(
                    PresettingModel.Query,
                    sensorMediaId,
                    valveId,
                    variantId,
                    globalIso
                );
            }

            return result.ToArray();
        }
        private async Task<RadiatorDto[]> DoGetRadiators(SQLiteAsyncConnection db)
        {
            var radiatorTypeMetadataArrayTask = db
                .Table<RadiatorTypeMetadataModel>()
                .ToArrayAsync();
            var radiatorFactorArrayTask = db
                .Table<RadiatorFactorModel>()
                .ToArrayAsync();

            await Task.WhenAll(radiatorTypeMetadataArrayTask, radiatorFactorArrayTask);

            var radiatorTypeMetadataArray = radiatorTypeMetadataArrayTask.Result;
            var radiatorFactorArray = radiatorFactorArrayTask.Result;

            // Example: factors (type 1, "h", 300) and (type 1, "h", 600) become one dropdown named
            // Height, unit mm, with two values. A stored factor type other than the four
            // RadiatorFactorType codes makes the Map indexer throw KeyNotFoundException.
            var radiatorFactorsDict = radiatorFactorArray
                .GroupBy(r => r.RadiatorTypeId)
                .ToDictionary(r => r.Key, r => r
                    .GroupBy(f => f.FactorType)
                    .Select(fg => new RadiatorDimensionDropdownDto
                    {
                        Name = RadiatorFactorType.Map[fg.Key],
                        ValueUnit = RadiatorFactorType.GetUnit(fg.Key),
                        Values = fg
                            .Select(f => f.ToDto())
                            .ToArray()
                    })
                    .ToArray()
                );

            var result = radiatorTypeMetadataArray
                .Select(r => r.ToDto(radiatorFactorsDict))
                .ToArray();

            return result;
        }
        /// <summary>
        /// Same fallback as presettings: the result is empty only when both the country rows and
        /// the "*" rows are empty.
        /// </summary>
        private async Task<HeatLossModel[]> DoGetHeatLosses(SQLiteAsyncConnection db, string countryIso)
        {
            var result = await db.Table<HeatLossModel>().Where(x => x.Country == countryIso).ToArrayAsync();
            if (!result.Any())
            {
                var globalIso = "*";
                result = await db.Table<HeatLossModel>().Where(x => x.Country == globalIso).ToArrayAsync();
            }
            return result.ToArray();
        }

        /// <summary>
        /// The three lookups run concurrently; each element is null when its key is empty after
        /// normalization or matches no row.
        /// </summary>
        private async Task<(int? sensorMediaId, int? valveTypeId, int? variantTypeId)> DoGetIdFromKeys(SQLiteAsyncConnection db, string sensorMediaKey, string valveKey, string variantKey)
        {
            var sensorMediaTask = this.DoGetIdFromKey<SensorMediaModel>(db, sensorMediaKey);
            var valveTask = this.DoGetIdFromKey<ValveModel>(db, valveKey);
            var variantTask = this.DoGetIdFromKey<ValveVariantModel>(db, variantKey);

            await Task.WhenAll(sensorMediaTask, valveTask, variantTask);

            return (
                sensorMediaTask.Result,
                valveTask.Result,
                variantTask.Result
            );
        }
        private async Task<int?> DoGetIdFromKey<EntityType>(SQLiteAsyncConnection db, string key) where EntityType : EntityBase, new()
        {
            var entity = await this.DoGetEntity<EntityType>(db, key);
            return entity?.Id;
        }
        /// <summary>
        /// Normalizes the caller's key with the same StringToId helper EntityBase uses to build
        /// stored keys, so both sides compare in one form. Key is indexed but not unique, so with
        /// shared keys the first row returned wins.
        /// </summary>
        private async Task<EntityType> DoGetEntity<EntityType>(SQLiteAsyncConnection db, string key) where EntityType : EntityBase, new()
        {
            key = BrateVik.Core.Helpers.DescribedEntityHelper.StringToId(key);

            if (string.IsNullOrEmpty(key)) return null;
            return await db.Table<EntityType>().FirstOrDefaultAsync(x => x.Key == key);
        }
        private Task<TResult> UsingDbAsync<TResult>(Func<SQLiteAsyncConnection, Task<TResult>> action)
        {
            return this.sqliteAsyncConnectionBuffer.UsingDbAsync(action);
        }
    }
}
