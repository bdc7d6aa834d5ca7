/*
 * Bundles the valves, sensors and valve variants that GetSelectionData returns in one result.
 */
#region Using Statements


#endregion

namespace BrateVik.Core.RPT.Models.Dtos
{
  public class SelectionDataDto
  {
    #region Properties

    public ValveDto[] Valves { get; set; }
    public SensorDto[] Sensors { get; set; }
    public ValveVariantDto[] Variants { get; set; }
    #endregion
  }
}
