/*
 * Stores a valve row from the Valves table and copies it into a ValveDto. CountryIso makes it an
 * ICountrySpecificEntity that FilterByCountry can select by country. ToDto marks availability
 * against an array the caller passes in.
 */
#region Using Statements

using BrateVik.Core.RPT.Models.Dtos;
using SQLite;
using System.Linq;

#endregion

namespace BrateVik.Core.RPT.Models
{
  [Table("Valves")]
  public class ValveModel : EntityBase, ICountrySpecificEntity
  {
    #region Properties
    [Column("PressureIndependent")]
    public bool IsPressureIndependent { get; set; }

    [Column("Image")]
    public string Image { get; set; }

    [Column("VariationType")]
    public string VariationType { get; set; }

    [Column("DifferentialPressureMin")]
    public int DifferentialPressureMin { get; set; }

    [Column("DifferentialPressureMax")]
    public int DifferentialPressureMax { get; set; }

    /// <summary>
    /// FilterByCountry matches this value as a whole country code, as a value containing GLOBAL, or
    /// as a trimmed "*".
    /// </summary>
    [Column("CountryIso")]
    public string CountryIso { get; set; }
    #endregion

    #region Methods
    /// <summary>
    /// Passing no country list leaves IsAvailable null rather than false.
    /// </summary>
    public ValveDto ToDto(ValveModel[] countrySpecificValves = null)
    {
      // IsAvailable is true only when this valve is found in countrySpecificValves, as Contains
      // compares items, for example in an array returned by FilterByCountry.
      return new ValveDto
      {
        Id = Id,
        Key = Key,
        Type = Type,
        IsPressureIndependent = IsPressureIndependent,
        Image = Image,
        VariationType = VariationType,
        DifferentialPressureMin = DifferentialPressureMin,
        DifferentialPressureMax = DifferentialPressureMax,
        IsAvailable = countrySpecificValves?.Contains(this)
      };
    }

    #endregion
  }
}
