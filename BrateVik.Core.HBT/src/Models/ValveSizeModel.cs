/*
 * Maps a ValvesSizes link row joining one valve to one size. The composite index leads with
 * ValveId, which fits the provider's lookup by valve.
 */
using SQLite;

namespace BrateVik.Core.HBT.Models
{
    [Table("ValvesSizes")]
    public class ValveSizeModel
    {
        [Column("ValveId")]
        [Indexed("ValveSizeIndex", 1)]
        public int ValveId { get; set; }
        [Column("SizeId")]
        [Indexed("ValveSizeIndex", 2)]
        public int SizeId { get; set; }
    }
}
