/*
 * A key-value route handler for a scope. The get and set routes take the key from the query, and
 * set takes the value from the body. Keys the subclass marks as JSON file keys get a file named
 * after the key. All other keys share one JSON object file, which is rewritten on every set. One
 * async lock per instance serializes every read and write, so a read-modify-write of the shared
 * file cannot interleave with another.
 */
using System.IO;
using System.Threading.Tasks;
using BrateVik.Core.Helpers;
using BrateVik.Mobile.Core.Models;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Handlers
{
    /// <summary>
    /// Key-value storage of a scope: JSON file storage keys live in a file of their own,
    /// "&lt;key&gt;.json", the others together in "store.json", both in the scope's IO folder.
    /// </summary>
    public abstract class StoreHandler : HandlerBase
    {
        private const string StoreFileName = "store.json";

        private readonly AsyncLock storeLock = new AsyncLock(1, 1);

        [Route("get", "get", "post")]
        public Task<JToken> Handle_Get(HttpRequestDataModel request) => GetValue(request.GetQueryParam("key"));

        [Route("set", "get", "post")]
        public async Task<JToken> Handle_Set(HttpRequestDataModel request)
        {
            await Set(request.GetQueryParam("key"), request.Data);
            return true;
        }

        public virtual bool IsJsonFileStorageKey(string key) => false;

        public async Task<JToken> GetValue(string key)
        {
            using (await storeLock.LockAsync())
            {
                if (IsJsonFileStorageKey(key)) return ReadJson(GetStorePath(key + ".json"));
                // A missing store file or an absent key reads as null.
                return ReadJson(GetStorePath(StoreFileName))?[key];
            }
        }

        public async Task Set(string key, JToken value)
        {
            using (await storeLock.LockAsync())
            {
                if (IsJsonFileStorageKey(key))
                {
                    File.WriteAllText(GetStorePath(key + ".json"), (value ?? JValue.CreateNull()).ToString());
                    return;
                }
                var path = GetStorePath(StoreFileName);
                // A missing file, or one whose content is not a JSON object, starts a new object,
                // dropping whatever the file held.
                var store = ReadJson(path) as JObject ?? new JObject();
                store[key] = value;
                File.WriteAllText(path, store.ToString());
            }
        }

        private string GetStorePath(string fileName) => App.GetFilePath(App.GetIOScope(Scope), fileName);

        private static JToken ReadJson(string path) => File.Exists(path) ? JToken.Parse(File.ReadAllText(path)) : null;
    }
}
