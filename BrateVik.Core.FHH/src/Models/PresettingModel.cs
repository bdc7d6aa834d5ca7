/*
 * Maps a Presettings row that pairs a presetting label with a Kv value. Reports receive the whole
 * table, unfiltered.
 */
using Newtonsoft.Json;
using SQLite;

namespace BrateVik.Core.FHH.Models
{
    [Table("Presettings")]
    public class PresettingModel
    {
        [Column("Id")]
        [PrimaryKey]
        [JsonIgnore]
        public int Id { get; set; }

        [Column("Presetting")]
        public string Presetting { get; set; }

        [Column("Kv")]
        public double Kv { get; set; }
    }
}
