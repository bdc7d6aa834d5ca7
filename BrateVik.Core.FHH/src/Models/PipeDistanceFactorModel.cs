/*
 * Maps a PipeDistanceFactors row that pairs a flooring insulation value with a factor. Reports
 * receive the whole table, unfiltered.
 */
using Newtonsoft.Json;
using SQLite;

namespace BrateVik.Core.FHH.Models
{
    [Table("PipeDistanceFactors")]
    public class PipeDistanceFactorModel
    {
        [Column("Id")]
        [PrimaryKey]
        [JsonIgnore]
        public int Id { get; set; }

        [Column("FlooringInsulation")]
        public double FlooringInsulation { get; set; }

        [Column("PipeDistanceFactor")]
        public double PipeDistanceFactor { get; set; }
    }
}
