/*
 * Sensor media rows need only the shared Id, Type and Key columns.
 */
using SQLite;

namespace BrateVik.Core.RPT.Models
{
    [Table("SensorMedia")]
    public class SensorMediaModel : EntityBase
    {
    }
}
