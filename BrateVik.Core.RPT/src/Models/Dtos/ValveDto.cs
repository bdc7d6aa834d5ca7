/*
 * Describes one valve: its differential pressure range, the sensor ids usable with it, and
 * per-variant sensor ids with a presetting flag.
 */
namespace BrateVik.Core.RPT.Models.Dtos
{
  public class ValveDto
  {
    #region Properties

    public int Id { get; set; }
    public string Key { get; set; }
    public string Type { get; set; }
    public bool IsPressureIndependent { get; set; }
    public string Image { get; set; }
    public string VariationType { get; set; }
    public int DifferentialPressureMin { get; set; }
    public int DifferentialPressureMax { get; set; }
    /// <summary>
    /// Each entry gives one variant id its own sensor ids and presetting flag.
    /// </summary>
    public VariantSensorIdMap[] Variants { get; set; }
    public int[] SensorIds { get; set; }
    public bool? IsAvailable { get; set; }

    #endregion
  }

  /// <summary>
  /// Links one variant id to its sensor ids and whether presetting is ignored for it.
  /// </summary>
  public class VariantSensorIdMap
  {
    public int VariantId { get; set; }
    public int[] SensorIds { get; set; }
    public bool IgnorePresetting { get; set; }
  }
}
