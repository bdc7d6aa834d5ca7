/*
 * A keyed pipe type row with diameter, thickness and thermal conductivity. TableName feeds the
 * provider's Kv correction join. ToDto passes only Type, Key and MaxRecommendedLength to the form,
 * and that length is marked JsonIgnore on the model itself.
 */
using BrateVik.Core.FHH.Models.Dtos;
using Newtonsoft.Json;
using SQLite;

namespace BrateVik.Core.FHH.Models
{
    [Table(TableName)]
    public class PipeTypeModel : EntityBase
    {
        public const string TableName = "PipeTypes";

        [Column("Diameter")]
        public double Diameter { get; set; }

        [Column("Thickness")]
        public double Thickness { get; set; }

        [Column("ThermalConductivity")]
        public double ThermalConductivity { get; set; }

        [Column("MaxRecommendedLength")]
        [JsonIgnore]
        public int MaxRecommendedLength { get; set; }

        public PipeTypeDto ToDto() => new PipeTypeDto
        {
            Type = Type,
            Key = Key,
            MaxRecommendedLength = MaxRecommendedLength,
        };
    }
}
