namespace BrateVik.Core.EW.Models.Dtos
{
    /// <summary>
	/// Warranty Type data tranfer object
	/// </summary>
	public class WarrantyTypeDto
    {
		/// <summary>
		/// The code number
		/// </summary>
		public string CodeNumber { get; set; }

		/// <summary>
		/// The warranty
		/// </summary>
		public string Warranty { get; set; }
	}
}
