/*
 * Pairs one selectable radiator dimension value with its factor.
 */
namespace BrateVik.Core.RPT.Models.Dtos
{
  public class RadiatorDimensionDto
  {
    #region Properties
    public int Value { get; set; }
    public double Factor { get; set; }
    #endregion Properties
  }
}
