/*
 * Maps a Valves row. BalancingTypeId ties each valve to one balancing type, and the provider uses
 * it to fill BalancingTypeModel.Valves.
 */
using SQLite;

namespace BrateVik.Core.HBT.Models
{
    [Table("Valves")]
    public class ValveModel : EntityBase
    {
        [Column("BalancingTypeId")]
        public int BalancingTypeId { get; set; }

        [Column("Image")]
        public string Image { get; set; }
        [Column("EffectiveKv")]
        public string EffectiveKv { get; set; }
        [Column("IgnorePresetting")]
        public bool IgnorePresetting { get; set; }
    }
}
