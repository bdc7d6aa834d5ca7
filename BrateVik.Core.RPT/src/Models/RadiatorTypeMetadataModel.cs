/*
 * Maps radiator type rows to DTOs and attaches the dimension dropdowns found under the type's Id.
 */
using BrateVik.Core.RPT.Models.Dtos;
using SQLite;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.RPT.Models
{
    [Table("RadiatorTypeMetadata")]
    public class RadiatorTypeMetadataModel : EntityBase
    {
        [Column("Image")]
        public string Image { get; set; }

        public RadiatorDto ToDto(Dictionary<int, RadiatorDimensionDropdownDto[]> optionsDictionary = null)
        {
            RadiatorDimensionDropdownDto[] radiatorDimensionDropdowns = null;
            // With a null dictionary or no entry for this Id, DimensionDropdowns stays null rather
            // than an empty array.
            optionsDictionary?.TryGetValue(this.Id, out radiatorDimensionDropdowns);

            return new RadiatorDto
            {
                Id = this.Id,
                Key = this.Key,
                Type = this.Type,
                Image = this.Image,
                DimensionDropdowns = radiatorDimensionDropdowns
            };
        }
    }
}
