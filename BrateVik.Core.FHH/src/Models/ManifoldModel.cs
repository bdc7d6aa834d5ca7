/*
 * A keyed manifold row. Reports receive the model itself, whose MaxConnections is left out of
 * JSON. The form receives ToDto's copy, where the same value appears as MaximumConnections, and
 * CanCalculatePresetting is not carried into that DTO.
 */
using BrateVik.Core.FHH.Models.Dtos;
using Newtonsoft.Json;
using SQLite;

namespace BrateVik.Core.FHH.Models
{
    [Table("Manifolds")]
    public class ManifoldModel : EntityBase
    {
        [Column("HasFlowMeter")]
        public bool HasFlowMeter { get; set; }

        [Column("CanCalculatePresetting")]
        public bool CanCalculatePresetting { get; set; }

        [Column("Image")]
        public string Image { get; set; }

        [Column("MaxConnections")]
        [JsonIgnore]
        public int MaxConnections { get; set; }

        public ManifoldDto ToDto() => new ManifoldDto
        {
            Type = Type,
            Key = Key,
            HasFlowMeter = HasFlowMeter,
            MaximumConnections = MaxConnections,
            Image = Image
        };
    }
}
