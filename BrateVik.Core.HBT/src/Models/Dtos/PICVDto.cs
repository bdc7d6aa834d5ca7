using Newtonsoft.Json;

namespace BrateVik.Core.HBT.Models.Dtos
{
    /// <summary>
    /// CategoryId, FlowTypeFull and SettingRangeMin are kept for code use but left out of the JSON.
    /// </summary>
    public class PICVDto
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }

        [JsonIgnore]
        public int? CategoryId { get; set; }

        public string ProductType { get; set; }
        public string ValveSize { get; set; }
        [JsonIgnore]
        public string FlowTypeFull { get; set; }
        public string FlowType { get; set; }
        public string PressureClass { get; set; }
        /// <summary>
        /// ToDto never sets MinFlow, MaxFlow or ProductIds, so they keep their defaults.
        /// </summary>
        public double MinFlow { get; set; }
        public double MaxFlow { get; set; }
        /// <summary>PICV adjustment downward value.</summary>
        public double AdjustmentRangeMin { get; set; }
        /// <summary>PICV adjustment upward value.</summary>
        public double AdjustmentRangeMax { get; set; }

        /// <summary>Value that should be used as a UI minimum limit. E.g. 10 guarantee that 10 will be i.e. the lowest value.</summary>
        [JsonIgnore]
        public int SettingRangeMin { get; set; }
        /// <summary>
        /// Values already multiplied by SettingDecimalMultiplier.
        /// </summary>
        public int[] Settings { get; set; }

        public string[] ProductIds { get; set; }
    }
}
