/*
 * Describes one replacement candidate for a timer. It holds the positional wiring pairs and the
 * flags that ProductModel.ToReplacementDto derives by comparing the two products.
 */
namespace BrateVik.Core.TRT.Models.Dtos
{
    public class ReplacementOptionDto
    {
        public TimerDto Timer { get; set; }
        public Connection[] Connections { get; set; }
        public string WiringDiagram { get; set; }
        public bool IsPlateReplacementNeeded { get; set; }
        public bool IsRewiringNeeded { get; set; }
        public bool HasRFReceiverConnections { get; set; }
    }

    /// <summary>
    /// Pairs the old and new terminal at one position. Either side is null when that product lists
    /// fewer entries.
    /// </summary>
    public class Connection
    {
        public string Current { get; set; }

        public string New { get; set; }
    }
}
