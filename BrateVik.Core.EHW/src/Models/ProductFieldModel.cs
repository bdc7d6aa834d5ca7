/*
 * Each row decides which measurement inputs are shown for products whose path contains PthMdmPath.
 * The AdditionalCriteriaId list can narrow this to products with matching attribute values. Rows
 * are tried in table order, and the first one that qualifies wins.
 */
using SQLite;

namespace BrateVik.Core.EHW.Models
{
    [Table(TableName)]
    public class ProductFieldModel
    {
        public const string TableName = "ProductField";

        [Column("Id"), PrimaryKey]
        public int Id { get; set; }

        [Column("ProductGroup")]
        public string ProductGroup { get; set; }
        
        [Column("PthMdmPath")]
        public string PthMdmPath { get; set; }

        /// <summary>
        /// Semicolon-separated AdditionalCriteria ids. Null or empty means the row applies without
        /// further checks.
        /// </summary>
        [Column("AdditionalCriteriaId")]
        public string AdditionalCriteriaId { get; set; }

        [Column("ShowSerialNumber")]
        public bool ShowSerialNumber { get; set; }

        [Column("ShowConnectedOutput")]
        public bool ShowConnectedOutput { get; set; }

        [Column("ShowResistance")]
        public bool ShowResistance { get; set; }

        [Column("ShowInsulationResistance")]
        public bool ShowInsulationResistance { get; set; }
    }
}
