/*
 * Shared columns for keyed lookup tables: an integer Id kept out of JSON, a Type text and an
 * indexed Key. UpdateKeyFromType sets Key from Type through DescribedEntityHelper.StringToId. The
 * name constants let raw SQL reuse these column names.
 */
using BrateVik.Core.Helpers;
using Newtonsoft.Json;
using SQLite;

namespace BrateVik.Core.FHH.Models
{
    public abstract class EntityBase
    {
        public const string IdColumnName = "Id";
        public const string KeyColumnName = "Key";

        [Column("Id")]
        [PrimaryKey]
        [JsonIgnore]
        public int Id { get; set; }

        [Column("Type")]
        public string Type { get; set; }

        [Column("Key")]
        [Indexed]
        public string Key { get; set; }

        public void UpdateKeyFromType() => Key = GetKeyFromType(Type);

        public static string GetKeyFromType(string type) => DescribedEntityHelper.StringToId(type);
    }
}
