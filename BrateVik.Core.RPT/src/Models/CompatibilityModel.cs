/*
 * Links a sensor to a valve and, optionally, a variant; the three columns form the
 * CompatibilityLookup index in that order.
 */
using SQLite;

namespace BrateVik.Core.RPT.Models
{
    [Table("Compatibilities")]
    public class CompatibilityModel
    {
        [Column("SensorId")]
        [Indexed("CompatibilityLookup", 1)]
        public int SensorId { get; set; }

        [Column("ValveId")]
        [Indexed("CompatibilityLookup", 2)]
        public int ValveId { get; set; }

        [Column("VariantId")]
        [Indexed("CompatibilityLookup", 3)]
        public int? VariantId { get; set; }
    }
}
