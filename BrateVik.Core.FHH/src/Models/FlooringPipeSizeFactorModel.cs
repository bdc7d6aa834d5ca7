/*
 * Maps a FlooringPipeSizeFactors row of three factor values tied to a pipe center distance. The
 * provider loads the whole table for reports and also draws the form's distinct
 * PipeCenterDistances choices from it.
 */
using Newtonsoft.Json;
using SQLite;

namespace BrateVik.Core.FHH.Models
{
    [Table("FlooringPipeSizeFactors")]
    public class FlooringPipeSizeFactorModel
    {
        [Column("Id")]
        [PrimaryKey]
        [JsonIgnore]
        public int Id { get; set; }

        [Column("PipeCenterDistance")]
        public double PipeCenterDistance { get; set; }

        [Column("FloorCoveringInsulanceFactor")]
        public double FloorCoveringInsulanceFactor { get; set; }

        [Column("FlooringFactor")]
        public double FlooringFactor { get; set; }

        [Column("PipeSizeFactor")]
        public double PipeSizeFactor { get; set; }
    }
}
