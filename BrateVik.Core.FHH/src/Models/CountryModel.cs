/*
 * Maps a Countries row. Its ISOCode is matched against a lowercased input, and
 * BathroomHeatLossOffset may be null.
 */
using Newtonsoft.Json;
using SQLite;

namespace BrateVik.Core.FHH.Models
{
    [Table("Countries")]
    public class CountryModel
    {
        [Column("Id")]
        [PrimaryKey]
        public int Id { get; set; }

        [Column("ISOCode")]
        public string ISOCode { get; set; }

        [Column("BathroomHeatLossOffset")]
        public int? BathroomHeatLossOffset { get; set; }
    }
}
