/*
 * Rows of cable length limits. Because ProductId is the primary key, each product has at most one
 * min/max pair.
 */
using SQLite;

namespace BrateVik.Core.EHW.Models
{
    [Table(TableName)]
    public class ProductCableLengthModel
    {
        public const string TableName = "ProductCableLengths";

        [Column("ProductId"), PrimaryKey]
        public string ProductId { get; set; }

        [Column("MinLength")]
        public int MinLength { get; set; }
        
        [Column("MaxLength")]
        public int MaxLength { get; set; }
    }
}
