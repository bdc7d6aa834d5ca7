/*
 * A keyed flooring row. Reports receive it whole, while the form gets only its Key.
 */
using SQLite;

namespace BrateVik.Core.FHH.Models
{
    [Table("FlooringTypes")]
    public class FlooringTypeModel : EntityBase
    {
        [Column("ThermalConductivity")]
        public double ThermalConductivity { get; set; }
    }
}
