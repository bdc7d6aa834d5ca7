/*
 * One row per criterion: an Id listed in ProductField.AdditionalCriteriaId, the attribute key
 * PIMRefId, and its expected value.
 */
using SQLite;

namespace BrateVik.Core.EHW.Models
{
    [Table(TableName)]
    public class AdditionalCriteriaModel
    {
        public const string TableName = "AdditionalCriteria";

        [Column("Id"), PrimaryKey]
        public int Id { get; set; }

        [Column("PIMRefId")]
        public string PIMRefId { get; set; }

        [Column("Value")]
        public string Value { get; set; }
    }
}
