using BrateVik.Core.EW.Models.Dtos;
using System.Threading.Tasks;

namespace BrateVik.Core.EW
{
    /// <summary>
    /// Read-only lookups on the local product database. Every method returns only rows that match,
    /// so inputs that match no rows give empty results, not errors.
    /// </summary>
    public interface IDCSEWProvider
    {
        /// <summary>
        /// Gets the product fields.
        /// </summary>
        /// <returns>The product fields.</returns>
        Task<ProductFieldDto[]> GetProductFields(ProductFieldRequestDto[] productFieldRequest);

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <returns>The configuration.</returns>
        Task<ConfigurationDto> GetConfiguration(string countryIso);

        /// <summary>
        /// Gets the cable lengths.
        /// </summary>
        /// <returns>The cable lengths.</returns>
        Task<ProductCableLengthDto[]> GetCableLengths(string[] productIds);

        /// <summary>
        /// Gets the warranty types.
        /// </summary>
        /// <returns>The warranty types.</returns>
        Task<WarrantyTypeDto[]> GetWarrantyTypes(string[] codeNumbers);
    }
}
