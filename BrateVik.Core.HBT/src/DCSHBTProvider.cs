/*
 * Reads HBT lookup data from a SQLite database and assembles it into model arrays and view models.
 * Every public method hands a lambda to UsingDbAsync, which passes it to a
 * SQLiteAsyncConnectionBuffer, so each query in one call runs on the connection that buffer
 * supplies. String keys are normalized with DescribedEntityHelper.StringToId and matched against
 * the Key column, while numeric ids go straight into the queries. The view-model builders return
 * null when a requested entity is missing rather than a partly filled object.
 */
using BrateVik.Core.HBT.Models;
using BrateVik.Core.HBT.Models.Dtos;
using BrateVik.Core.Data;
using BrateVik.Core.Helpers;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrateVik.Core.HBT
{
    public class DCSHBTProvider : IDCSHBTProvider
    {
        private readonly SQLiteAsyncConnectionBuffer sqliteAsyncConnectionBuffer;

        public DCSHBTProvider(ISQLiteDataProvider dbDataProvider)
        {
            // The connection getter is passed as a delegate, not called here, so the buffer
            // decides when a connection is obtained.
            this.sqliteAsyncConnectionBuffer = new SQLiteAsyncConnectionBuffer(dbDataProvider.GetAsyncDbConnection);
        }

        public Task<BalancingTypeModel[]> GetBalancingTypes()
        {
            return this.UsingDbAsync(db => this.DoGetBalancingType(db));
        }

        public Task<SizeSelectionViewModel> GetSizeSelectionViewModel(string valveKey)
        {
            return this.UsingDbAsync(async (db) =>
            {
                var valve = await this.DoGetEntity<ValveModel>(db, valveKey);
                // An empty or unknown key yields null. Sizes are queried only once the valve id is
                // known.
                if (valve == null) return null;

                var v = new SizeSelectionViewModel();
                v.Valve = valve;
                v.Sizes = await this.DoGetSizes(db, valve.Id);
                return v;
            });
        }

        public Task<SizeModel[]> GetSizes(int valveId)
        {
            return this.UsingDbAsync((db) => this.DoGetSizes(db, valveId));
        }

        public Task<BalancingViewModel> GetBalancingViewModel(string balancingTypeKey, string valveKey, string sizeKey)
        {
            return this.UsingDbAsync(async (db) =>
            {
                Task<BalancingTypeModel> balancingType = this.DoGetEntity<BalancingTypeModel>(db, balancingTypeKey);
                Task<ValveModel> valve = this.DoGetEntity<ValveModel>(db, valveKey);
                Task<SizeModel> size = this.DoGetEntity<SizeModel>(db, sizeKey);

                // All three lookups are started together and awaited as one. Reading Result
                // afterwards does not block because each task has already completed.
                await Task.WhenAll(balancingType, valve, size);
                
                // If any key fails to resolve, null is returned and the parameter query is
                // skipped.
                if (balancingType.Result == null || valve.Result == null || size.Result == null)
                {
                    return null;
                }

                var v = new BalancingViewModel();
                v.Valve = valve.Result;
                v.BalancingType = balancingType.Result;
                v.Size = size.Result;
                // This query needs all three resolved ids, so it can only run after WhenAll.
                v.BalancingParameters = await this.DoGetBalancingParameters(db, balancingType.Result.Id, valve.Result.Id, size.Result.Id);
                return v;
            });
        }

        public Task<BalancingParametersModel[]> GetBalancingParameters(int balancingTypeId, int valveId, int sizeId)
        {
            return this.UsingDbAsync(db => this.DoGetBalancingParameters(db, balancingTypeId, valveId, sizeId));
        }

        public Task<PICVDto[]> GetAllPICVs()
        {
            // Ordering is done in the query, by CategoryId and then ProductType. The conversion to
            // DTOs happens in memory afterwards and also computes the settings list and the
            // flow-type abbreviation.
            return UsingDbAsync(async db =>
                (await db.Table<PICVModel>()
                    .OrderBy(v => v.CategoryId).ThenBy(v => v.ProductType) // order for visual grouping
                    .ToArrayAsync())
                    .Select(v => v.ToDto()).ToArray());
        }






        #region db related methods



        private async Task<int?> DoGetIdFromKey<EntityType>(SQLiteAsyncConnection db, string key)
            where EntityType : EntityBase, new()
        {
            var entity = await this.DoGetEntity<EntityType>(db, key);
            // Null when the key is empty after normalization or when no row matches.
            return entity?.Id;
        }

        private async Task<EntityType> DoGetEntity<EntityType>(SQLiteAsyncConnection db, string key)
            where EntityType : EntityBase, new()
        {
            // This is the same conversion EntityBase applies to Name when it derives Key, so the
            // incoming key is brought into the stored form before matching.
            key = DescribedEntityHelper.StringToId(key);
            // Returns null without querying when nothing is left of the key.
            if (string.IsNullOrEmpty(key)) return default(EntityType);
            return await db.Table<EntityType>().FirstOrDefaultAsync(x => x.Key == key);
        }

        private Task<EntityType> DoGetEntity<EntityType>(SQLiteAsyncConnection db, int id) 
            where EntityType : EntityBase, new()
        {
            return db.Table<EntityType>().FirstOrDefaultAsync(x => x.Id == id);
        }

        private Task<BalancingParametersModel[]> DoGetBalancingParameters(SQLiteAsyncConnection db, int balancingTypeId, int valveId, int sizeId)
        {
            // A row must match all three ids. The result is an empty array when none do.
            return db.Table<BalancingParametersModel>()
                .Where(b => b.BalancingTypeId == balancingTypeId && b.ValveId == valveId && b.SizeId == sizeId)
                .ToArrayAsync();
        }

        /// <summary>
        /// Runs one query for the types and then one query per type for its valves, one after
        /// another. Valves is not a stored column, so it is filled only here.
        /// </summary>
        private async Task<BalancingTypeModel[]> DoGetBalancingType(SQLiteAsyncConnection db)
        {
            var balancingTypeArray = await db.Table<BalancingTypeModel>().ToArrayAsync();
            foreach (var balancingType in balancingTypeArray)
            {
                balancingType.Valves = await db.Table<ValveModel>().Where(v => v.BalancingTypeId == balancingType.Id).ToArrayAsync();
            }
            return balancingTypeArray;
        }

        /// <summary>
        /// Works as a two-step join: link rows give the size ids, then the Sizes rows with those
        /// ids are read. For example, if valve 7 links to sizes 2 and 5, the result is Sizes 2 and
        /// 5. Duplicate link rows do not duplicate sizes. A valve with no links gives an empty
        /// array.
        /// </summary>
        private async Task<SizeModel[]> DoGetSizes(SQLiteAsyncConnection db, int valveId)
        {
            var valveSizes = await db.Table<ValveSizeModel>().Where(vs => vs.ValveId == valveId).ToArrayAsync();
            var sizeIdArray = valveSizes.Select(vs => vs.SizeId).ToArray();
            var sizes = await db.Table<SizeModel>().Where(s => Enumerable.Contains(sizeIdArray, s.Id)).ToArrayAsync();
            return sizes;
        }

        private Task<TResult> UsingDbAsync<TResult>(Func<SQLiteAsyncConnection, Task<TResult>> action)
        {
            // Every database access in this class funnels through this single point.
            return this.sqliteAsyncConnectionBuffer.UsingDbAsync(action);
        }

        #endregion
    }
}
