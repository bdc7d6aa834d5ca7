namespace BrateVik.Core.EHW.Models.Dtos
{
    /// <summary>
    /// Per-product flags saying which measurement inputs to show, copied from the ProductField row
    /// chosen for that product.
    /// </summary>
    public class ProductFieldDto
    {
        public string ProductId { get; set; }

        public bool ShowSerialNumber { get; set; }

        public bool ShowConnectedOutput { get; set; }

        public bool ShowResistance { get; set; }

        public bool ShowInsulationResistance { get; set; }
    }
}
