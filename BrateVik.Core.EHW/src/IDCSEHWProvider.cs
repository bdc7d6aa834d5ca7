/*
 * Contract for the three product and country lookups served from the local database.
 */
using System.Threading.Tasks;
using BrateVik.Core.EHW.Models.Dtos;

namespace BrateVik.Core.EHW
{
    public interface IDCSEHWProvider
    {
        Task<ProductFieldDto[]> GetProductFields(ProductFieldRequestDto[] productFieldRequest);

        Task<ConfigurationDto> GetConfiguration(string countryIso);

        Task<ProductCableLengthDto[]> GetCableLengths(string[] productIds);
    }
}
