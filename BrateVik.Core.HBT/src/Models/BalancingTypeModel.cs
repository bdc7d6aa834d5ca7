/*
 * Maps a BalancingTypes row. Valves is not a column and is filled by the provider.
 */
using SQLite;

namespace BrateVik.Core.HBT.Models
{
    [Table("BalancingTypes")]
    public class BalancingTypeModel : EntityBase
    {
        [Ignore]
        public ValveModel[] Valves { get; set; }
    }
}
