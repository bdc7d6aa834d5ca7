/*
 * Maps the TimerMappings link table, where each row names one replacement product Id for a timer
 * product Id. The composite ReplacementLookup index orders the timer column first, then the
 * replacement column.
 */
using SQLite;

namespace BrateVik.Core.TRT.Models
{
    [Table(TableName)]
    public class TimerMappingModel
    {
        public const string TableName = "TimerMappings";
        public const string TimerIdColumnName = nameof(TimerModelId);

        [Column(nameof(TimerModelId))]
        [Indexed(Name = "ReplacementLookup", Order = 0)]
        public int TimerModelId { get; set; }

        [Column(nameof(TimerReplacementModelId))]
        [Indexed(Name = "ReplacementLookup", Order = 1)]
        public int TimerReplacementModelId { get; set; }

    }
}
