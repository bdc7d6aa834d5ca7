/*
 * Report data for a single room: the shared base rows plus one flooring type. The constructor
 * copies each base property reference, so the arrays are shared and not cloned.
 */
namespace BrateVik.Core.FHH.Models.Dtos
{
    public class ReportGenerationDto : ReportGenerationDtoBase
    {
        public ReportGenerationDto(ReportGenerationDtoBase baseData)
        {
            Manifold = baseData.Manifold;
            PipeType = baseData.PipeType;
            Presettings = baseData.Presettings;
            KvCorrections = baseData.KvCorrections;
            PipeDistanceFactors = baseData.PipeDistanceFactors;
            FlooringPipeSizeFactors = baseData.FlooringPipeSizeFactors;
        }

        public FlooringTypeModel FlooringType { get; set; }
    }
}
