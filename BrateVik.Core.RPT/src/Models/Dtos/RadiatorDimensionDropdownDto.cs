/*
 * Holds one named radiator dimension dropdown with its unit and selectable values.
 */
namespace BrateVik.Core.RPT.Models.Dtos
{
  public class RadiatorDimensionDropdownDto
  {
    #region Properties
    public string Name { get; set; }
    public string ValueUnit { get; set; }
    public RadiatorDimensionDto[] Values { get; set; }
    #endregion
  }
}
