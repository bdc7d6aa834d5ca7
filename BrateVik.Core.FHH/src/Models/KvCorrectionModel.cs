/*
 * Maps a KvCorrections row that pairs a flow with a correction value for one pipe type. TableName
 * and PipeTypeIdColumnName serve both the attributes and the provider's raw join query, which
 * keeps the two in step.
 */
using Newtonsoft.Json;
using SQLite;

namespace BrateVik.Core.FHH.Models
{
    [Table(TableName)]
    public class KvCorrectionModel
    {
        public const string TableName = "KvCorrections";
        public const string PipeTypeIdColumnName = "PipeTypeId";

        [Column("Id")]
        [PrimaryKey]
        [JsonIgnore]
        public int Id { get; set; }

        [Column(PipeTypeIdColumnName)]
        [JsonIgnore]
        public int PipeTypeId { get; set; }

        [Column("Flow")]
        public double Flow { get; set; }

        [Column("CorrectionValue")]
        public double CorrectionValue { get; set; }
    }
}
