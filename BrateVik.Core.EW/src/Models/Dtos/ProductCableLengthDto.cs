namespace BrateVik.Core.EW.Models.Dtos
{
    /// <summary>
	/// Product Cable Length data tranfer object
	/// </summary>
	public class ProductCableLengthDto
    {
		/// <summary>
		/// The product id
		/// </summary>
		public string ProductId { get; set; }

		/// <summary>
		/// The minimum length of the cable.
		/// </summary>
		public int? MinLength { get; set; }

		/// <summary>
		/// The maximum length of the cable
		/// </summary>
		public int? MaxLength { get; set; }
	}
}
