/*
 * Reads timer products, their categories and timer-to-replacement mapping rows from SQLite and
 * turns them into DTOs. Each public method passes its query delegate to UsingDbAsync, which hands
 * it to a SQLiteAsyncConnectionBuffer built from the data provider's connection factory. Inside a
 * delegate, the table reads start together and are awaited with Task.WhenAll. The matching then
 * runs in memory over the loaded arrays.
 */
using BrateVik.Core.Data;
using BrateVik.Core.TRT.Models;
using BrateVik.Core.TRT.Models.Dtos;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrateVik.Core.TRT
{
    public class DCSTRTProvider : IDCSTRTProvider
    {
        private readonly SQLiteAsyncConnectionBuffer sqliteAsyncConnectionBuffer;

        public DCSTRTProvider(ISQLiteDataProvider dbDataProvider)
        {
            // The method group GetAsyncDbConnection is passed rather than an opened connection, so
            // the buffer decides when a connection is obtained.
            this.sqliteAsyncConnectionBuffer = new SQLiteAsyncConnectionBuffer(dbDataProvider.GetAsyncDbConnection);
        }

        public Task<TimerDto[]> GetTimers()
        {
            return this.UsingDbAsync(db => DoGetTimers(db));
        }

        public Task<ReplacementDto> GetReplacements(string timerKey)
        {
            return this.UsingDbAsync(db => DoGetReplacements(db, timerKey));
        }

        private async Task<TimerDto[]> DoGetTimers(SQLiteAsyncConnection db)
        {
            // The inner join keeps only timers that have at least one mapping row; a timer with
            // several mappings is listed once.
            var productArrayTask = db.QueryAsync<ProductModel>("Select T.* From Timers AS T Join TimerMappings AS TM ON TM.TimerModelId = T.Id");
            // All categories are loaded at once so that each timer can resolve its category in
            // memory rather than with one query per timer.
            var categoryArrayTask = db.Table<CategoryModel>().ToArrayAsync();
            await Task.WhenAll(productArrayTask, categoryArrayTask);

            // A timer whose CategoryId matches no loaded category still appears, with null
            // Category and CategoryKey.
            var result = productArrayTask.Result.DistinctBy(p => p.Id).Select(p => p.ToTimerDto(categoryArrayTask.Result)).ToArray();

            return result;
        }

        /// <summary>
        /// Reads the whole Timers and TimerMappings tables and filters them in memory. It returns
        /// null when no product has the given key, and it takes the first product if several share
        /// that key.
        /// </summary>
        private async Task<ReplacementDto> DoGetReplacements(SQLiteAsyncConnection db, string timerKey)
        {
            var productArrayTask = db.Table<ProductModel>().ToArrayAsync();
            var timerMapTask = db.Table<TimerMappingModel>().ToArrayAsync();
            await Task.WhenAll(productArrayTask, timerMapTask);
            var productArray = productArrayTask.Result;
            var timerMap = timerMapTask.Result;

            var timer = productArray.FirstOrDefault(p => p.Key == timerKey);
            if (timer == null)
            {
                return null;
            }

            // For example, mapping rows (1,5), (1,7) and (2,5) with timer Id 1 give [5, 7].
            // Replacements then come out in Timers table order, and an Id with no product row is
            // dropped.
            var replacementIdArray = timerMap.Where(m => m.TimerModelId == timer.Id).Select(m => m.TimerReplacementModelId).ToArray();
            var replacementArray = productArray.Where(p => replacementIdArray.Contains(p.Id)).ToArray();

            var result = new ReplacementDto
            {
                Timer = timer.ToTimerDto(),
                Replacements = replacementArray
                    .Select(r => r.ToReplacementDto(timer))
                    .ToArray()
            };

            return result;
        }

        private Task<TResult> UsingDbAsync<TResult>(Func<SQLiteAsyncConnection, Task<TResult>> action)
        {
            return this.sqliteAsyncConnectionBuffer.UsingDbAsync(action);
        }
    }
}
