#region Using Statements

using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BrateVik.Core.RPT.Models;

#endregion

namespace BrateVik.Core.RPT.Helpers
{
  public static class CountrySpecificEntityHelper
  {
    public const string Global = "GLOBAL";
    public const string Wildcard = "*";

    /// <summary>
    ///   Filters items by country.
    ///   The expeted behavior is:
    ///   If we don't have any values for the country, we return the global values, so the user can select anything.
    /// </summary>
    /// <typeparam name="T">Entities to filter that are implementing <see cref="ICountrySpecificEntity" /></typeparam>
    /// <param name="items">Entities to filter</param>
    /// <param name="countryIso">Country to filter.  Can be null</param>
    /// <returns></returns>
    public static T[] FilterByCountry<T>(this T[] items, string countryIso) where T : ICountrySpecificEntity
    {
      if (items == null)
      {
        return null;
      }

      // With no country, every item is returned unfiltered, including other countries' items.
      if (string.IsNullOrWhiteSpace(countryIso))
      {
        return items;
      }

      var ret = new List<T>();
      countryIso = countryIso.Trim().ToUpper();

      //Add sensors for Country: the code as a whole, not as part of GLOBAL or of a longer code
      var sensorsForCountry = items.Where(x => x?.CountryIso != null && Regex.IsMatch(x.CountryIso.ToUpper(), $"(?<![A-Z]){Regex.Escape(countryIso)}(?![A-Z])"));
      ret.AddRange(sensorsForCountry);

      //if no sensors specific for the country, add all global sensors
      if (!ret.Any())
      {
        var globalItems = items
          .Where(x => x?.CountryIso?.ToUpper().Contains(Global) == true);
        ret.AddRange(globalItems);
      }

      //Add sensors for all countries

      ret.AddRange(
        items
          .Where(x => x?.CountryIso?.Trim() == Wildcard));

      return ret.ToArray();
    }
  }
}
