/*
 * Describes one radiator by key, type and image, with its dimension dropdowns.
 */
#region Using Statements

using Newtonsoft.Json;

#endregion

namespace BrateVik.Core.RPT.Models.Dtos
{
  public class RadiatorDto
  {
    #region Properties
    /// <summary>
    /// Newtonsoft.Json skips this property when serializing, so Id never appears in JSON output.
    /// </summary>
    [JsonIgnore]
    public int Id { get; set; }
    public string Key { get; set; }
    public string Type { get; set; }
    public string Image { get; set; }
    public RadiatorDimensionDropdownDto[] DimensionDropdowns { get; set; }
    #endregion Properties
  }
}
