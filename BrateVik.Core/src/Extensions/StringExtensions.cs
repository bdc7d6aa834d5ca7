/*
 * Null-tolerant string helpers: emptiness tests, turning blank text into null, and splitting into
 * trimmed parts.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrateVik.Core.Extensions
{
    public static class StringExtensions
    {
        public static bool IsEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsNotEmpty(this string value) => !string.IsNullOrEmpty(value);

        public static string NullIfEmpty(this string value, bool trim)
        {
            // The trim runs before the emptiness check, so "  " becomes null when trim is set but
            // is returned as "  " when it is not.
            if (trim) value = value?.Trim();
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// Trimmed parts; empty ones are dropped when checkForEmpty is set.
        /// </summary>
        public static List<string> SplitToList(this string value, char separator, bool checkForEmpty)
        {
            // A null value splits as the empty string, so it gives [""] before the filter. For
            // example, "a, ,b" split on ',' gives ["a","","b"], or ["a","b"] with checkForEmpty.
            var parts = (value ?? string.Empty).Split(separator).Select(x => x.Trim());
            if (checkForEmpty) parts = parts.Where(x => x.Length > 0);
            return parts.ToList();
        }
    }
}
