/*
 * Carries a valve variant's id, key and type, as built by ValveVariantModel.ToDto.
 */
namespace BrateVik.Core.RPT.Models.Dtos
{
  public class ValveVariantDto
  {
    #region Properties

    public int Id { get; set; }
    public string Key { get; set; }
    public string Type { get; set; }
    #endregion
  }
}
