/*
 * Pairs a product code number with a required amount.
 */
namespace BrateVik.Core.RENVIVEX.Models.Dtos
{
    public class ProductAmountDto
    {
        public int Amount { get; set; }
        public string CodeNumber { get; set; }
    }
}
