/*
 * One product to search for: the attributes gathered from its matching input rows and the computed
 * quantity.
 */
namespace BrateVik.Core.RENVIVEX.Models
{
    public class ProductSearchRequestModel
    {
        public AttributeModel[] Attributes { get; set; }
        public int Amount { get; set; }
    }
}
