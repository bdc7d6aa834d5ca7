/*
 * Row of the Products table; Name is lowercased and CountryIso uppercased on set, so the country
 * query and the duplicate check compare normalized values.
 */
using SQLite;
using System;

namespace BrateVik.Core.RENVIVEX.Models
{
    [Table("Products")]
    public class ProductModel
    {
        [Column("Id")]
        public int Id { get; set; }

        /// <summary>
        /// Name and CountryIso form the composite index ProductLookup, with Name first.
        /// </summary>
        [Column("Name"), Indexed("ProductLookup", 1)]
        string _Name { get; set; }
        public string Name
        {
            get => _Name;
            // value.Trim() has no null check, so assigning null throws NullReferenceException; the
            // CountryIso setter behaves the same.
            set => _Name = value.Trim().ToLower();
        }

        [Column("CountryIso"), Indexed("ProductLookup", 2)]
        string _CountryIso { get; set; }
        public string CountryIso
        {
            get => _CountryIso;
            set => _CountryIso = value.Trim().ToUpper();
        }

        /// <summary>
        /// Selects the formula CalculateProductAmount uses for a returned product's Amount.
        /// </summary>
        public enum QuantityCalculations
        {
            Displays,
            FloorSensors,
            Thermostats,
            Manifolds,
            Circuits,
            ConversionModules,
            One,
            SignalRepeaters
        }
        [Column("QuantityCalculation")]
        public QuantityCalculations QuantityCalculation { get; set; }
    }
}
