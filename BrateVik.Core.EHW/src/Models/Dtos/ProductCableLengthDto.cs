/*
 * Cable length limits for one product, copied from its stored row.
 */
namespace BrateVik.Core.EHW.Models.Dtos
{
    public class ProductCableLengthDto
    {
        public string ProductId { get; set; }

        public int? MinLength { get; set; }

        public int? MaxLength { get; set; }
    }
}
