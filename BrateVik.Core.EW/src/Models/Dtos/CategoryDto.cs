namespace BrateVik.Core.EW.Models.Dtos
{
    /// <summary>
	/// Category data tranfer object
	/// </summary>
	public class CategoryDto
    {
		/// <summary>
		/// The category id
		/// </summary>
		public string CategoryId { get; set; }

		/// <summary>
		/// The product type
		/// </summary>
		public string ProductType { get; set; }
	}
}
