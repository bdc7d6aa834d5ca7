using SQLite;

namespace BrateVik.Core.EW.Models
{
	/// <summary>
	/// Class containing the definition of the database ProductCableLengths table
	/// </summary>
	[Table(TableName)]
	public class ProductCableLengthModel
	{
		#region Database

		/// <summary>
		/// The table name related to this class
		/// </summary>
		public const string TableName = "ProductCableLengths";

		#endregion

		#region Properties
		
		/// <summary>
		/// One limit pair per product, since the product id is the key.
		/// </summary>
		[PrimaryKey]
		[Column("ProductId")]
		public string ProductId { get; set; }

		/// <summary>
		/// Stored as a plain int, so a missing limit reads as 0 and never reaches the nullable DTO
		/// as null.
		/// </summary>
		[Column("MinLength")]
		public int MinLength { get; set; }

		[Column("MaxLength")]
		public int MaxLength { get; set; }

		#endregion
	}
}
