/*
 * Exposes the country code text that FilterByCountry matches against a country code, "GLOBAL" or
 * the "*" wildcard.
 */
namespace BrateVik.Core.RPT.Models
{
  public interface ICountrySpecificEntity
  {
    string CountryIso { get; set; }
  }
}
