/*
 * Maps radiator factor rows and defines the factor-type codes used to group them into named
 * dimension dropdowns with units.
 */
using BrateVik.Core.RPT.Models.Dtos;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrateVik.Core.RPT.Models
{
    [Table("RadiatorFactors")]
    public class RadiatorFactorModel
    {
        [Column("Id"), PrimaryKey]
        public int Id { get; set; }

        [Column("RadiatorTypeId")]
        public int RadiatorTypeId { get; set; }

        [Column("RadiatorFactorType")]
        public string FactorType { get; set; }

        [Column("Value")]
        public int Value { get; set; }

        [Column("Factor")]
        public double Factor { get; set; }

        public RadiatorDimensionDto ToDto()
        {
            return new RadiatorDimensionDto
            {
                Factor = this.Factor,
                Value = this.Value
            };
        }
    }

    public class RadiatorFactorType
    {
        public const string Type = "t";
        public const string Height = "h";
        public const string Depth = "d";
        public const string Width = "w";

        /// <summary>
        /// Built by reflection over the public string fields, so each constant maps its code to its
        /// field name, e.g. "h" to "Height"; Map and Types are not string fields and are skipped.
        /// Types must stay declared after Map, because static fields initialize in textual order.
        /// </summary>
        public static Dictionary<string, string> Map = typeof(RadiatorFactorType)
            .GetFields()
            .Where(x => x.FieldType == typeof(string))
            .ToDictionary(x => (string)x.GetValue(null), x => x.Name);
        public static string[] Types = Map.Keys.ToArray();

        /// <summary>
        /// Only the type code has no unit; every other code, known or not, gets "mm".
        /// </summary>
        public static string GetUnit(string factorType)
        {
            switch (factorType)
            {
                case RadiatorFactorType.Type: return null;
                default: return "mm";
            }
        }
    }
}
