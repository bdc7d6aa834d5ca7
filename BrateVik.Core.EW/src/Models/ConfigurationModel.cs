using SQLite;

namespace BrateVik.Core.EW.Models
{
    /// <summary>
    /// Class containing the definition of the database Configurations table
    /// </summary>
    [Table(TableName)]
    public class ConfigurationModel
	{
		#region Database

		/// <summary>
		/// The table name related to this class
		/// </summary>
		public const string TableName = "Configurations";

		#endregion

		#region Properties

		/// <summary>
		/// The Id column
		/// </summary>
		[PrimaryKey]
		[Column("Id")]
		public int Id { get; set; }
        
		/// <summary>
		/// Rows with an empty ProductLine are ignored. Duplicate values are returned only once.
		/// </summary>
		[Column("ProductLine")]
		public string ProductLine { get; set; }
        
		/// <summary>
		/// Used only when a country has no CountryCategories rows. Null values are skipped.
		/// </summary>
		[Column("DefaultCategory")]
		public string DefaultCategory { get; set; }
		#endregion
    }
}
