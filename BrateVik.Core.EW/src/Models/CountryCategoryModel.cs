using SQLite;

namespace BrateVik.Core.EW.Models
{
	/// <summary>
	/// Class containing the definition of the database CountryCategories table
	/// </summary>
	[Table(TableName)]
	public class CountryCategoryModel
	{
		#region Database

		/// <summary>
		/// The table name related to this class
		/// </summary>
		public const string TableName = "CountryCategories";

		#endregion

		#region Properties

		/// <summary>
		/// The Id column
		/// </summary>
		[PrimaryKey]
		[Column("Id")]
		public int Id { get; set; }

		/// <summary>
		/// The CountryISO column
		/// </summary>
		[Indexed]
		[Column("CountryISO")]
		public string CountryISO { get; set; }

		/// <summary>
		/// Returned as is when the country has rows, so rows for other countries never mix in.
		/// </summary>
		[Column("CategoryId")]
		public string CategoryId { get; set; }

		/// <summary>
		/// Passed through unchanged. It is null for categories that fall back to the defaults.
		/// </summary>
		[Column("ProductType")]
		public string ProductType { get; set; }

		#endregion
	}
}
