/*
 * Builds random strings from a character pool chosen per call, drawing each character on its own
 * from the shared Random.
 */
using System;
using System.Linq;

namespace BrateVik.Core.Helpers
{
    public static class RandomGenerator
    {
        private const string LowerCase = "abcdefghijklmnopqrstuvwxyz";
        private const string UpperCase = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string Digits = "0123456789";

        /// <summary>
        /// Lower-case letters, plus upper-case letters and digits where asked.
        /// </summary>
        public static string String(int length, bool upperCase, bool digits)
        {
            // With upperCase and digits both set, the pool has 26 + 26 + 10 = 62 characters; with
            // neither, it has only the 26 lower-case letters.
            var chars = LowerCase + (upperCase ? UpperCase : "") + (digits ? Digits : "");
            return new string(Enumerable.Range(0, length).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
        }
    }
}
