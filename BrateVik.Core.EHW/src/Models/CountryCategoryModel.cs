/*
 * Maps a country ISO code to a category. Lookups use a trimmed, lower-cased code, so stored codes
 * must be lower-case to be found.
 */
using SQLite;

namespace BrateVik.Core.EHW.Models
{
    [Table(TableName)]
    public class CountryCategoryModel
    {
        public const string TableName = "CountryCategories";

        [Column("Id"), PrimaryKey]
        public int Id { get; set; }

        [Column("CountryISO"), Indexed]
        public string CountryISO { get; set; }
        
        [Column("CategoryId")]
        public string CategoryId { get; set; }
    }
}
