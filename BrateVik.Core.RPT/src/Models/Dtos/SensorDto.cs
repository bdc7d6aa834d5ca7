/*
 * Carries one sensor's identity, media, image and flags for the selection data.
 */
namespace BrateVik.Core.RPT.Models.Dtos
{
  public class SensorDto
  {
    #region Properties
    public int Id { get; set; }
    public string Key { get; set; }
    public string SensorMediaKey { get; set; }
    public string Type { get; set; }
    public string Image { get; set; }
    public string SensorMedia { get; set; }
    /// <summary>
    /// Nullable, so availability can be left unset as well as true or false.
    /// </summary>
    public bool? IsAvailable { get; set; }
    public bool CustomFlowAllowed { get; set; }
    #endregion
  }
}
