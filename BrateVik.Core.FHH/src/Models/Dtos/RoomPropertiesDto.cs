/*
 * Shapes the data sent to the room-properties form: choice lists from the manifold, pipe, flooring
 * and flooring-factor tables, one country's heat loss rows, and fixed defaults. ManifoldDto and
 * PipeTypeDto share Type and Key through BasePropertiesDto. They also carry values that their
 * models mark JsonIgnore, so Newtonsoft serialization of the models leaves those values out while
 * these DTOs keep them.
 */
namespace BrateVik.Core.FHH.Models.Dtos
{
    public class RoomPropertiesDto
    {
        public ManifoldDto[] Manifolds { get; set; }

        public double[] PipeCenterDistances { get; set; }

        public PipeTypeDto[] PipeTypes { get; set; }

        public string[] FlooringTypes { get; set; }

        public HeatLossValueModel[] HeatLossValues { get; set; }

        /// <summary>
        /// Copied from the chosen country and null when its row has none.
        /// </summary>
        public int? HeatLossOffset { get; set; }

        public DefaultValuesDto DefaultValues { get; set; }  
    }

    public abstract class BasePropertiesDto
    {
        public string Type { get; set; }

        public string Key { get; set; }
    }

    public class ManifoldDto : BasePropertiesDto
    {
        public bool HasFlowMeter { get; set; }

        /// <summary>
        /// Filled from ManifoldModel.MaxConnections under a different name.
        /// </summary>
        public int MaximumConnections { get; set; }

        public string Image { get; set; }
    }

    public class PipeTypeDto : BasePropertiesDto
    {
        public int MaxRecommendedLength { get; set; }
    }

    public class DefaultValuesDto
    {
        public string ManifoldKey { get; set; }

        public int RoomTemperature { get; set; }

        public double PipeCenterDistance { get; set; }

        public int TemperatureDifference { get; set; }

        public int ConcreteLayerThickness { get; set; }

        public int RoomArea { get; set; }

        public string FlooringKey { get; set; }

        public int FlooringHeight { get; set; }

        public int FeedPipeDistance { get; set; }
    }
}
