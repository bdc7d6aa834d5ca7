namespace BrateVik.Core.FHH.Models.Dtos
{
    // Contains data that is needed for each room
    // Same for each room:
    // - Manifold
    // - Pipe type
    // - Presettings
    // - Kv corrections
    // - Pipe distance factors
    // - Flooring pipe size factors
    // Different for each room:
    // - FlooringTypeModel
    public class ReportGenerationDtoBase
    {
        /// <summary>
        /// Each member can be null when its key matched no row.
        /// </summary>
        public ManifoldModel Manifold { get; set; }
        public PipeTypeModel PipeType { get; set; }
        public PresettingModel[] Presettings { get; set; }
        public KvCorrectionModel[] KvCorrections { get; set; }
        public PipeDistanceFactorModel[] PipeDistanceFactors { get; set; }
        public FlooringPipeSizeFactorModel[] FlooringPipeSizeFactors { get; set; }
    }
}
