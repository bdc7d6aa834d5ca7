using SQLite;

namespace BrateVik.Core.EW.Models
{
    /// <summary>
    /// Class containing the definition of the database ProductField table
    /// </summary>
    [Table(TableName)]
    public class ProductFieldModel
	{
		#region Database

		/// <summary>
		/// The table name related to this class
		/// </summary>
		public const string TableName = "ProductField";

		#endregion

		#region Properties

		/// <summary>
		/// The Id column
		/// </summary>
		[PrimaryKey]
		[Column("Id")]
		public int Id { get; set; }

		/// <summary>
		/// Not read by the provider.
		/// </summary>
		[Column("ProductGroup")]
		public string ProductGroup { get; set; }

		/// <summary>
		/// Substring that must appear in the requested catalogue path for this row to apply.
		/// </summary>
		[Column("PthMdmPath")]
		public string PthMdmPath { get; set; }
        
		/// <summary>
		/// Ids of AdditionalCriteria rows separated by ';'. When empty, the row applies without any
		/// attribute check.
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

		[Column("ShowLength")]
		public bool ShowLength { get; set; }

		#endregion
	}
}
