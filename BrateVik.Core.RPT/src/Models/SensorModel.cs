/*
 * Stores a sensor row from the Sensors table and turns it into a SensorDto. Its CountryIso lets
 * FilterByCountry pick it for a country. ToDto takes a media lookup and an optional sensor array
 * from the caller, resolving the media key and type through SensorMediaId.
 */
#region Using Statements

using System.Collections.Generic;
using System.Linq;
using BrateVik.Core.RPT.Models.Dtos;
using SQLite;

#endregion

namespace BrateVik.Core.RPT.Models
{
  [Table("Sensors")]
  public class SensorModel : EntityBase, ICountrySpecificEntity
  {
    #region Properties
    [Column("Image")]
    public string Image { get; set; }

    [Column("SensorMediaId")]
    public int SensorMediaId { get; set; }

    /// <summary>
    /// FilterByCountry selects a sensor whose code matches the country as a whole word, whose value
    /// contains GLOBAL, or whose trimmed value is exactly "*".
    /// </summary>
    [Column("CountryIso")]
    public string CountryIso { get; set; }

    [Column("CustomFlowAllowed")]
    public bool CustomFlowAllowed { get; set; }
    #endregion

    #region Methods
    public SensorDto ToDto(Dictionary<int, SensorMediaModel> sensorMediaDict, SensorModel[] countrySpecificSensors = null)
    {
      SensorMediaModel sensorMediaModel = null;
      // A null dictionary or a missing media id leaves sensorMediaModel null, so the media key and
      // media type stay null.
      sensorMediaDict?.TryGetValue(this.SensorMediaId, out sensorMediaModel);
      // IsAvailable is null when no sensor array is given, and false when this sensor is not in
      // the array.
      return new SensorDto
      {
        Id = Id,
        Key = Key,
        SensorMediaKey = sensorMediaModel?.Key,
        Type = Type,
        Image = Image,
        SensorMedia = sensorMediaModel?.Type,
        IsAvailable = countrySpecificSensors?.Contains(this),
        CustomFlowAllowed = CustomFlowAllowed
      };
    }
    #endregion
  }
}
