/*
 * Maps one BalancingParameters row, which holds the setting values for one combination of
 * balancing type, valve and size. The three ids form the composite Lookup index in that order and
 * serve the provider's three-way filter. The nullable values are serialized to JSON through
 * DecimalPointConverter.
 */
using BrateVik.Core.JsonConverters;
using Newtonsoft.Json;
using SQLite;
using System.Linq;

namespace BrateVik.Core.HBT.Models
{
    [Table("BalancingParameters")]
    public class BalancingParametersModel
    {
        [Column("BalancingTypeId"), Indexed("Lookup", 1)]
        public int BalancingTypeId { get; set; }
        [Column("ValveId"), Indexed("Lookup", 2)]
        public int ValveId { get; set; }
        [Column("SizeId"), Indexed("Lookup", 3)]
        public int SizeId { get; set; }

        [Column("HandleSetting"), JsonConverter(typeof(DecimalPointConverter))]
        public double? HandleSetting { get; set; }

        [Column("KvValve"), JsonConverter(typeof(DecimalPointConverter))]
        public double? KvValve { get; set; }    // may be empty

        [Column("KvSignal"), JsonConverter(typeof(DecimalPointConverter))]
        public double? KvSignal { get; set; }   // may be empty

        [Column("A"), JsonConverter(typeof(DecimalPointConverter))]
        public double? A { get; set; }
    }
}
