using SQLite;

namespace BrateVik.Core.EW.Models
{
	/// <summary>
	/// Class containing the definition of the database WarrantyTypes table
	/// </summary>
	[Table(TableName)]
	public class WarrantyTypeModel
	{
		#region Database

		/// <summary>
		/// The table name related to this class
		/// </summary>
		public const string TableName = "WarrantyTypes";

		#endregion

		#region Properties
		
		/// <summary>
		/// No key is declared, so a code number may appear in several rows. Each row is returned.
		/// </summary>
		[Column("CodeNumber")]
		public string CodeNumber { get; set; }

		/// <summary>
		/// Passed through unchanged.
		/// </summary>
		[Column("Warranty")]
		public string Warranty { get; set; }

		#endregion
	}
}
