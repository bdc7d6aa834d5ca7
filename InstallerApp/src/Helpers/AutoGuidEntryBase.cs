using System;
using System.Security.Cryptography;
using System.Text;

namespace InstallerApp.Helpers
{
    /// <summary>
    /// An entry whose Guid is derived from its database, entity and id, so it is the same every
    /// time.
    /// </summary>
    public abstract class AutoGuidEntryBase
    {
        public abstract string DbName { get; }

        public abstract string EntityName { get; }

        public abstract int EntryId { get; }

        public Guid EntryGuid => new Guid(MD5.HashData(Encoding.UTF8.GetBytes($"{DbName}/{EntityName}/{EntryId}")));
    }

    public static class DateTimeExtensions
    {
        /// <summary>
        /// Milliseconds since 1970-01-01 UTC; a date of unspecified kind is taken as UTC.
        /// </summary>
        public static long ToUnixEpochTimestamp(this DateTime date) => new DateTimeOffset(date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date, TimeSpan.Zero).ToUnixTimeMilliseconds();
    }
}
