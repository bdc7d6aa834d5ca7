using SQLite;

namespace BrateVik.Core.EW.Models
{
	/// <summary>
	/// Class containing the definition of the database SuggestedCategories table
	/// </summary>
	[Table(TableName)]
	public class SuggestedCategoryModel
	{
		#region Database

		/// <summary>
		/// The table name related to this class
		/// </summary>
		public const string TableName = "SuggestedCategories";

		#endregion

		#region Properties

		/// <summary>
		/// The Id column
		/// </summary>
		[PrimaryKey]
		[Column("Id")]
		public int Id { get; set; }
        
        /// <summary>
        /// Key of the suggestion map. Every target that shares this value is grouped under it.
        /// </summary>
        [Indexed]
        [Column("FromCategory")]
        public string FromCategory { get; set; }
        
		/// <summary>
		/// Target categories keep their database order within each group.
		/// </summary>
		[Column("ToCategory")]
		public string ToCategory { get; set; }

		#endregion
	}
}
