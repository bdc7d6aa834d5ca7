namespace BrateVik.Core.EW.Models.Dtos
{
    /// <summary>
	/// Product Field data transfer object
	/// </summary>
	public class ProductFieldDto
    {
		#region Properties

		/// <summary>
		/// The product id
		/// </summary>
		public string ProductId { get; set; }

		/// <summary>
		/// True if the serial number shall be shown
		/// </summary>
		public bool ShowSerialNumber { get; set; }

		/// <summary>
		/// True if the connected output shall be shown
		/// </summary>
		public bool ShowConnectedOutput { get; set; }

		/// <summary>
		/// True if the resistance shall be shown
		/// </summary>
		public bool ShowResistance { get; set; }

		/// <summary>
		/// True if the insulation resistance shall be shown
		/// </summary>
		public bool ShowInsulationResistance { get; set; }

		/// <summary>
		/// True if the length shall be shown
		/// </summary>
		public bool ShowLength { get; set; }

        #endregion
    }
}
