/*
 * Rows of global settings. The first row read supplies the allowed product line and the category
 * used when a country has none.
 */
using SQLite;

namespace BrateVik.Core.EHW.Models
{
    [Table(TableName)]
    public class ConfigurationModel
    {
        public const string TableName = "Configurations";

        [Column("Id"), PrimaryKey]
        public int Id { get; set; }

        [Column("ProductLine")]
        public string ProductLine { get; set; }

        [Column("DefaultCategory")]
        public string DefaultCategory { get; set; }
    }
}
