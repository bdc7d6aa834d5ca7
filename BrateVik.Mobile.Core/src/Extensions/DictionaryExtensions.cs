/*
 * A dictionary lookup that falls back to the given default when the dictionary is null, the key is
 * null or the key is absent.
 */
using System.Collections.Generic;

namespace BrateVik.Mobile.Core.Extensions
{
    public static class DictionaryExtensions
    {
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            return dictionary != null && key != null && dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }
}
