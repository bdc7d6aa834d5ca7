/*
 * Contract for reading floor-heating reference data: one call gives the room-properties form data
 * for a country, and two give report data for one or several flooring types.
 */
using BrateVik.Core.FHH.Models.Dtos;
using System.Threading.Tasks;

namespace BrateVik.Core.FHH
{
    public interface IDCSFHHProvider
    {
        Task<RoomPropertiesDto> GetRoomPropertiesData(string countryISO);

        Task<ReportGenerationDto> GetReportGenerationData(string manifoldKey, string pipeTypeKey, string flooringTypeKey);

        Task<RoomsReportGenerationDto> GetRoomsReportGenerationData(string manifoldKey, string pipeTypeKey, string[] flooringTypeKeys);
    }
}
