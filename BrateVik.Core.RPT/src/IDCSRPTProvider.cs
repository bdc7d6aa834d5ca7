/*
 * Declares the asynchronous source for selection data, presettings, radiators and heat losses;
 * only the selection data call may omit the country code.
 */
using System.Threading.Tasks;
using BrateVik.Core.RPT.Models;
using BrateVik.Core.RPT.Models.Dtos;

namespace BrateVik.Core.RPT
{
  public interface IDCSRPTProvider
  {
    Task<SelectionDataDto> GetSelectionData(string countryIso = null);
    Task<PresettingBaseModel[]> GetPresettings(string sensorMediaKey, string valveKey, string variantKey, string countryIso);
    Task<RadiatorDto[]> GetRadiators();
    Task<HeatLossModel[]> GetHeatLosses(string countryIso);
  }
}
