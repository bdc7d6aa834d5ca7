/*
 * Maps a HeatLossValues row. The provider keeps only rows whose CountryId matches the chosen
 * country, and Id and CountryId stay out of JSON.
 */
using Newtonsoft.Json;
using SQLite;

namespace BrateVik.Core.FHH.Models
{
    [Table("HeatLossValues")]
    public class HeatLossValueModel
    {
        [Column("Id")]
        [PrimaryKey]
        [JsonIgnore]
        public int Id { get; set; }

        [Column("CountryId")]
        [JsonIgnore]
        public int CountryId { get; set; }

        [Column("HeatLoss")]
        public int HeatLoss { get; set; }

        [Column("Note")]
        public string Note { get; set; }
    }
}
