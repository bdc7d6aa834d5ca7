/*
 * PresettingModel adds lookup columns that are excluded from JSON, while the base class holds only
 * the three selected columns, so query results map onto PresettingBaseModel.
 */
using Newtonsoft.Json;
using SQLite;

namespace BrateVik.Core.RPT.Models
{
    [Table("Presetting")]
    public class PresettingModel : PresettingBaseModel
    {
        /// <summary>
        /// Takes four positional parameters in order: sensor media Id, valve type Id, variant Id
        /// and country code. The variant is compared with IS, so a null argument matches stored
        /// NULLs.
        /// </summary>
        public static string Query = "\r\n                SELECT\r\n                    Presetting,\r\n                    KvValve,\r\n                    Flow\r\n                FROM\r\n                    Presetting\r\n                WHERE\r\n                    SensorMediaId = ?\r\n                    AND\r\n                    ValveTypeId = ?\r\n                    AND\r\n                    ValveVariantId is ?\r\n                    AND\r\n                    CountryIso = ?\r\n                ORDER BY \r\n                    Presetting\r\n                ";

        public const string TableName = "Presetting";

        [JsonIgnore]
        [Indexed("PresettingLookup", 1)]
        public int SensorMediaId { get; set; }

        [JsonIgnore]
        [Indexed("PresettingLookup", 2)]
        public int ValveTypeId { get; set; }

        [JsonIgnore]
        [Indexed("PresettingLookup", 3)]
        public int? ValveVariantId { get; set; }

        [JsonIgnore]
        [Indexed("PresettingLookup", 4)]
        public string CountryIso { get; set; }
    }

    public class PresettingBaseModel
    {
        public string Presetting { get; set; }

        /// <summary>
        /// A null Flow or KvValve is omitted from serialized JSON rather than written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? Flow { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? KvValve { get; set; }
    }
}
