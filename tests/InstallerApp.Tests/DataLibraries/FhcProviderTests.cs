/*
 * Checks a provider that turns a country and a configuration form into product search requests. It
 * picks the products for the country and keeps those whose input translations match the form. Each
 * kept product gets the attributes its translation names and an amount from its quantity
 * calculation. Manifolds are listed per country.
 */
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.RENVIVEX;
using BrateVik.Core.RENVIVEX.Models;
using BrateVik.Core.RENVIVEX.Models.Dtos;
using Xunit;
using Calc = BrateVik.Core.RENVIVEX.Models.ProductModel.QuantityCalculations;
using In = BrateVik.Core.RENVIVEX.Models.InputTranslationModel.InputNames;

namespace InstallerApp.Tests.DataLibraries
{
    public class FhcProviderTests
    {
        /// <summary>
        /// A CountryIso of "*" marks a product that is picked for a country unless a country row of
        /// the same name replaces it.
        /// </summary>
        private static ProductModel Product(int id, string name, string iso, Calc calc) =>
            new ProductModel { Id = id, Name = name, CountryIso = iso, QuantityCalculation = calc };

        /// <summary>
        /// AttributeIds is a comma-separated list of attribute row ids. An In.Null input name makes
        /// the translation apply whatever the form holds.
        /// </summary>
        private static InputTranslationModel Translation(int id, int productId, In name, string value, string attributeIds) =>
            new InputTranslationModel { Id = id, ProductId = productId, InputName = name, InputValue = value, AttributeIds = attributeIds };

        [Fact]
        public async Task ProductSearchRequests_CountryRowsReplaceGlobalOnes_OnlyMatchedInputs()
        {
            // Product 2 is a dk row whose name matches global product 1 after trimming and
            // ignoring case. Product 4 belongs to SE. Product 5's translation wants a smartphone
            // connection, which the form never sets.
            using var db = new TempDb()
                .With(Product(1, "Thermostat", "*", Calc.Thermostats),
                      Product(2, " thermostat ", "dk", Calc.Displays),
                      Product(3, "Controller", "*", Calc.ConversionModules),
                      Product(4, "Sensor", "SE", Calc.FloorSensors),
                      Product(5, "Repeater", "*", Calc.SignalRepeaters))
                .With(Translation(1, 2, In.TypeOfThermostat, " Wired ", "1,2"),
                      Translation(2, 3, In.Null, null, "3"),
                      Translation(3, 5, In.SmartphoneConnection, "TRUE", "4"),
                      Translation(4, 1, In.TypeOfThermostat, "wired", "5"),
                      Translation(5, 4, In.Null, null, "5"))
                .With(new AttributeModel { Id = 1, Name = "Type", Value = "Display" },
                      new AttributeModel { Id = 2, Name = "Voltage", Value = " 230 " },
                      new AttributeModel { Id = 3, Name = "Kind", Value = "Controller" },
                      new AttributeModel { Id = 4, Name = "Kind", Value = "Repeater" },
                      new AttributeModel { Id = 5, Name = "Kind", Value = "Other" });
            var config = new ConfigurationDto { ThermostatType = "WIRED", ThermostatAmount = 6, FloorSensorRooms = 2, FloorHeatingManifolds = new[] { 8, 9 } };

            var result = await new DCSFHCProvider(db).GetProductSearchRequests(" Dk ", config);

            // Two results: product 2 replaces product 1, so product 1's translation is never used.
            // Product 4 is for another country, and product 5's input is not matched.
            Assert.Equal(2, result.Length);
            // Translation 1's " Wired " matched "WIRED" after trimming and ignoring case.
            // Attribute values come back trimmed, so " 230 " becomes 230.
            Assert.Equal(new[] { ("Type", "Display"), ("Voltage", "230") }, result[0].Attributes.Select(a => (a.Name, a.Value)));
            Assert.Equal(4, result[0].Amount);     // 6 thermostats - 2 floor-sensor rooms
            // Product 3 is global and has no dk row of the same name, so it stays, with the one
            // attribute its In.Null translation lists. Its 17 circuits come from manifolds 8 + 9.
            Assert.Equal("Controller", Assert.Single(result[1].Attributes).Value);
            Assert.Equal(2, result[1].Amount);     // 17 circuits need 2 controllers
        }

        [Theory]
        [InlineData(Calc.FloorSensors, 2)]
        [InlineData(Calc.Thermostats, 6)]
        [InlineData(Calc.Manifolds, 2)]            // 3 manifolds, one less with automatic temperature
        [InlineData(Calc.Circuits, 30)]
        [InlineData(Calc.ConversionModules, 2)]    // 30 circuits
        [InlineData(Calc.One, 1)]
        [InlineData(Calc.SignalRepeaters, 3)]
        public async Task ProductSearchRequests_AmountFormulas(Calc calc, int amount)
        {
            // One global product with an In.Null translation is always picked, so the amount
            // depends only on calc.
            using var db = new TempDb()
                .With(Product(1, "P", "*", calc))
                .With(Translation(1, 1, In.Null, null, "1"))
                .With(new AttributeModel { Id = 1, Name = "N", Value = "V" });
            // Three manifolds with 8, 7 and 15 circuits give 30 circuits. The 6 thermostats, 2
            // floor-sensor rooms and 3 repeaters come back unchanged from their own formulas.
            var config = new ConfigurationDto
            {
                ThermostatAmount = 6, FloorSensorRooms = 2, RepeaterAmount = 3,
                FloorHeatingManifolds = new[] { 8, 7, 15 }, AutomaticOrDemandedTemp = true
            };

            var result = await new DCSFHCProvider(db).GetProductSearchRequests("DK", config);

            Assert.Equal(amount, Assert.Single(result).Amount);
        }

        [Fact]
        public async Task Manifolds_OfOneCountry()
        {
            using var db = new TempDb().With(
                new ManifoldModel { Name = "FHM-C5", CountryIso = "DK", CodeNumber = "088U0505" },
                new ManifoldModel { Name = "FHM-C6", CountryIso = "SE", CodeNumber = "088U0506" },
                new ManifoldModel { Name = "FHM-C7", CountryIso = "*", CodeNumber = "088U0507" });

            // " dk " matches only the DK row. The "*" manifold is not added here, unlike global
            // products.
            var result = await new DCSFHCProvider(db).GetManifolds(" dk ");

            Assert.Equal(("FHM-C5", "088U0505"), (Assert.Single(result).Name, result[0].CodeNumber));
        }
    }
}
