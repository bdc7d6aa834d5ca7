/*
 * Contract for building product search requests from a country and configuration, and for listing
 * a country's manifolds.
 */
using BrateVik.Core.RENVIVEX.Models;
using BrateVik.Core.RENVIVEX.Models.Dtos;
using System.Threading.Tasks;

namespace BrateVik.Core.RENVIVEX
{
    public interface IDCSFHCProvider
    {
        Task<ProductSearchRequestModel[]> GetProductSearchRequests(string countryIso, ConfigurationDto config);
        Task<ManifoldModel[]> GetManifolds(string countryIso);
    }
}
