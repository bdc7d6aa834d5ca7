/*
 * Each row pairs a source category with one suggested category. Rows sharing a FromCategory are
 * grouped into a single map entry.
 */
using SQLite;

namespace BrateVik.Core.EHW.Models
{
    [Table(TableName)]
    public class SuggestedCategoryModel
    {
        public const string TableName = "SuggestedCategories";

        [Column("Id"), PrimaryKey]
        public int Id { get; set; }

        [Column("FromCategory"), Indexed]
        public string FromCategory { get; set; }

        [Column("ToCategory")]
        public string ToCategory { get; set; }
    }
}
