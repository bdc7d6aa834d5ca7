/*
 * One heat-loss value for a range of construction years in one country; rows under "*" serve as
 * the fallback for countries without rows.
 */
using SQLite;

namespace BrateVik.Core.RPT.Models
{
    [Table("HeatLosses")]
    public class HeatLossModel
    {
        [Column("ConstructionYearStart")]
        public int ConstructionYearStart { get; set; }

        [Column("ConstructionYearEnd")]
        public int ConstructionYearEnd { get; set; }

        [Column("HeatLossWattPerArea")]
        public int HeatLossWattPerArea { get; set; }

        [Column("Country")]
        public string Country { get; set; }
    }
}
