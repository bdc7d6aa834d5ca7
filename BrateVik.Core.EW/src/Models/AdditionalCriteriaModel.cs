using SQLite;

namespace BrateVik.Core.EW.Models
{
    /// <summary>
    /// Class containing the definition of the database AdditionalCriteria table
    /// </summary>
    [Table(TableName)]
    public class AdditionalCriteriaModel
    {
        #region Database

        /// <summary>
        /// The table name related to this class
        /// </summary>
        public const string TableName = "AdditionalCriteria";

        #endregion
        #region Properties

        /// <summary>
        /// The Id column
        /// </summary>
        [PrimaryKey, Column("Id")]
        public int Id { get; set; }
        /// <summary>
        /// Attribute key looked up in the product's Attributes; the key comparison follows that
        /// dictionary's comparer.
        /// </summary>
        [Column("PIMRefId")]
        public string PIMRefId { get; set; }
        /// <summary>
        /// Expected attribute value, compared after lower-casing both sides.
        /// </summary>
        [Column("Value")]
        public string Value { get; set; }

		#endregion
}
}
