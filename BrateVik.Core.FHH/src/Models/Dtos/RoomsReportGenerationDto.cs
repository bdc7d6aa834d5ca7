/*
 * Report data for several rooms at once: the shared base rows plus every flooring type requested.
 * Base arrays are copied by reference from the object passed in.
 */
namespace BrateVik.Core.FHH.Models.Dtos
{
    public class RoomsReportGenerationDto : ReportGenerationDtoBase
    {
        public RoomsReportGenerationDto(ReportGenerationDtoBase baseData)
        {
            Manifold = baseData.Manifold;
            PipeType = baseData.PipeType;
            Presettings = baseData.Presettings;
            KvCorrections = baseData.KvCorrections;
            PipeDistanceFactors = baseData.PipeDistanceFactors;
            FlooringPipeSizeFactors = baseData.FlooringPipeSizeFactors;
        }

        /// <summary>
        /// Holds one entry per matching key, and unknown keys are simply absent.
        /// </summary>
        public FlooringTypeModel[] FlooringTypes { get; set; }
    }
}
