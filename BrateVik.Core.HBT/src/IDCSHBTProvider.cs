/*
 * Declares the HBT data queries: key-based methods that build view models, and id-based methods
 * that return arrays. DCSHBTProvider implements it over SQLite.
 */
using BrateVik.Core.HBT.Models;
using BrateVik.Core.HBT.Models.Dtos;
using System.Threading.Tasks;

namespace BrateVik.Core.HBT
{
    /// <summary>
    /// Provides database access and selects data for the HBT tool.
    /// </summary>
    public interface IDCSHBTProvider
    {
        Task<BalancingTypeModel[]> GetBalancingTypes();
        Task<SizeSelectionViewModel> GetSizeSelectionViewModel(string valveKey);
        Task<SizeModel[]> GetSizes(int valveId);
        Task<BalancingViewModel> GetBalancingViewModel(string balancingTypeKey, string valveKey, string sizeKey);
        Task<BalancingParametersModel[]> GetBalancingParameters(int balancingTypeId, int valveId, int sizeId);
        Task<PICVDto[]> GetAllPICVs();
    }
}
