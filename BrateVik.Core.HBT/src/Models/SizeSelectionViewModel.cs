/*
 * Pairs a valve with the sizes linked to it through the ValvesSizes table.
 */
namespace BrateVik.Core.HBT.Models
{
    public class SizeSelectionViewModel
    {
        public ValveModel Valve { get; set; }
        public SizeModel[] Sizes { get; set; }
    }
}
