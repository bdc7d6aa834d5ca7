/*
 * Maps a PICVs row and turns it into a PICVDto. ToDto copies the stored fields and keeps the raw
 * flow type as FlowTypeFull, while FlowType receives a short abbreviation. It also expands
 * SettingRangeMin and SettingDecimalMultiplier into a list of settings.
 */
using BrateVik.Core.HBT.Models.Dtos;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrateVik.Core.HBT.Models
{
    [Table("PICVs")]
    public class PICVModel : EntityBase
    {
        [Column("CategoryId")]
        public int? CategoryId { get; set; }
        [Column("ProductType")]
        public string ProductType { get; set; }
        [Column("ValveSize")]
        public string ValveSize { get; set; }
        [Column("PressureClass")]
        public string PressureClass { get; set; }
        [Column("FlowType")]
        public string FlowType { get; set; }

        /// <summary>PICV adjustment downward value.</summary>
        [Column("AdjustmentRangeMin")]
        public double AdjustmentRangeMin { get; set; }
        /// <summary>PICV adjustment upward value.</summary>
        [Column("AdjustmentRangeMax")]
        public double AdjustmentRangeMax { get; set; }

        /// <summary>Value that should be used as a UI minimum limit. E.g. 10 guarantee that 10 will be i.e. the lowest value.</summary>
        [Column("SettingRangeMin")]
        public int SettingRangeMin { get; set; }

        /// <summary>To get final setting, multiply <see cref="SettingRangeMin"/> or item from <see cref="Dtos.PICVDto.Settings"/> by this value.</summary>
        [Column("SettingDecimalMultiplier")]
        public double SettingDecimalMultiplier { get; set; }

        public PICVDto ToDto()
        {
            return new PICVDto()
            {
                Id = this.Id,
                Key = this.Key,
                Name = this.Name,
                CategoryId = this.CategoryId,
                ProductType = this.ProductType,
                ValveSize = this.ValveSize,
                FlowTypeFull = this.FlowType,
                FlowType = this.AbbreviateFlowType(),
                PressureClass = this.PressureClass,
                AdjustmentRangeMin = this.AdjustmentRangeMin,
                AdjustmentRangeMax = this.AdjustmentRangeMax,
                SettingRangeMin = this.SettingRangeMin,
                Settings = this.CalculateSettings()
            };
        }

        /// <summary>
        /// Steps from SettingRangeMin up to 100 inclusive in tens and scales each step by the
        /// multiplier, with the int cast truncating toward zero. For example, a minimum of 40 with
        /// multiplier 1.5 gives the steps 40 to 100, which become 60, 75, 90, 105, 120, 135 and
        /// 150. A minimum of 0 gives eleven entries, and a minimum above 100 gives an empty array.
        /// </summary>
        private int[] CalculateSettings()
        {
            var result = new List<int>();
            for (int i = this.SettingRangeMin; i <= 100; i += 10)
            {
                result.Add((int)(i * this.SettingDecimalMultiplier));
            }
            return result.ToArray();
        }

        private string AbbreviateFlowType()
        {
            // A null or blank value returns null before ToLower could be called on it.
            if (string.IsNullOrWhiteSpace(this.FlowType)) return null;

            // Matching ignores case, so "Low Flow" gives "LF". Any other text, including extra
            // spaces, gives null.
            switch (this.FlowType.ToLower())
            {
                case "low flow": return "LF";
                case "high flow": return "HF";
                default: return null;
            }
        }
    }
}
