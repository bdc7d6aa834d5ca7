/*
 * Groups one balancing type, valve and size with the parameter rows matching all three ids.
 */
namespace BrateVik.Core.HBT.Models
{
    public class BalancingViewModel
    {
        public BalancingTypeModel BalancingType { get; set; }
        public ValveModel Valve { get; set; }
        public SizeModel Size { get; set; }

        public BalancingParametersModel[] BalancingParameters { get; set; }
    }
}
