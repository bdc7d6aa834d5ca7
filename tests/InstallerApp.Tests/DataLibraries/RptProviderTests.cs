/*
 * Tests DCSRPTProvider against temporary SQLite files. SelectionDb seeds the valves, variants,
 * sensors and their compatibility rows with country lists. PresettingDb extends it with presetting
 * rows for DK and "*", so the country and variant fallbacks can be checked. Further tests seed
 * radiator factors and heat losses on their own.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.RPT;
using BrateVik.Core.RPT.Models;
using Xunit;

namespace InstallerApp.Tests.DataLibraries
{
    public class RptProviderTests
    {
        /// <summary>
        /// The valve country lists cover each case: a list of two (DK and SE), GLOBAL, a padded
        /// "*", and a single other country. Valve 1's compatibility rows carry variants and valve
        /// 2's carry none. Sensor 11 points at media 9, which has no row.
        /// </summary>
        private static TempDb SelectionDb() => new TempDb()
            .With(new ValveModel { Id = 1, Type = "RA-N", Key = "ra-n", CountryIso = "DK,SE", DifferentialPressureMax = 60 },
                  new ValveModel { Id = 2, Type = "RA-G", Key = "ra-g", CountryIso = "GLOBAL" },
                  new ValveModel { Id = 3, Type = "RA-U", Key = "ra-u", CountryIso = " * " },
                  new ValveModel { Id = 4, Type = "RA-FN", Key = "ra-fn", CountryIso = "FI" })
            .With(new ValveVariantModel { Id = 1, Type = "Standard", Key = "standard" },
                  new ValveVariantModel { Id = 2, Type = "Presettable", Key = "presettable" })
            .With(new ValveVariationRelationModel { ValveId = 1, ValveVariationId = 1 },
                  new ValveVariationRelationModel { ValveId = 1, ValveVariationId = 2, IgnorePresetting = true })
            .With(new CompatibilityModel { SensorId = 10, ValveId = 1, VariantId = 1 },
                  new CompatibilityModel { SensorId = 11, ValveId = 1, VariantId = 2 },
                  new CompatibilityModel { SensorId = 10, ValveId = 2 },
                  new CompatibilityModel { SensorId = 11, ValveId = 2 })
            .With(new SensorMediaModel { Id = 1, Type = "Water", Key = "water" })
            .With(new SensorModel { Id = 10, Type = "RA 2000", Key = "ra-2000", SensorMediaId = 1, CountryIso = "*" },
                  new SensorModel { Id = 11, Type = "RAW", Key = "raw", SensorMediaId = 9, CountryIso = "SE" });

        [Fact]
        public async Task SelectionData_ForCountry_AvailabilityAndSensorMaps()
        {
            using var db = SelectionDb();
            // The lower-case "dk" still matches "DK,SE".
            var result = await new DCSRPTProvider(db).GetSelectionData("dk");

            // DK has its own entry (valve 1), so the GLOBAL valve 2 is unavailable. The padded " *
            // " still counts as everywhere.
            Assert.Equal(new bool?[] { true, false, true, false }, result.Valves.Select(v => v.IsAvailable));
            var v1 = result.Valves[0];
            Assert.Equal(60, v1.DifferentialPressureMax);
            Assert.Equal(new[] { (1, false, "10"), (2, true, "11") },
                v1.Variants.Select(m => (m.VariantId, m.IgnorePresetting, string.Join(",", m.SensorIds))));
            // Once a valve has variant maps, its sensors sit only inside them, and the valve's own
            // SensorIds is null.
            Assert.Null(v1.SensorIds);
            Assert.Empty(result.Valves[1].Variants);
            // Valve 2's compatibility rows have no variant, so its sensors sit on the valve
            // itself.
            Assert.Equal(new[] { 10, 11 }, result.Valves[1].SensorIds);
            Assert.Equal(new[] { "standard", "presettable" }, result.Variants.Select(v => v.Key));
            var s = result.Sensors;
            // Sensor 10's media is resolved by SensorMediaId, and "*" makes it available in DK.
            Assert.Equal(("water", "Water", (bool?)true), (s[0].SensorMediaKey, s[0].SensorMedia, s[0].IsAvailable));
            // Media 9 has no row, so the key is null. "SE" alone makes the sensor unavailable in
            // DK.
            Assert.Equal(((string)null, (bool?)false), (s[1].SensorMediaKey, s[1].IsAvailable));
        }

        // A country with no own entries gets the GLOBAL ones; no country leaves everything available.
        [Theory]
        [InlineData("no", new[] { false, true, true, false })]
        [InlineData(null, new[] { true, true, true, true })]
        public async Task SelectionData_CountryFallbacks(string? country, bool[] available)
        {
            using var db = SelectionDb();
            var result = await new DCSRPTProvider(db).GetSelectionData(country);

            // For "no", valve 1 (DK,SE) and valve 4 (FI) are out and GLOBAL valve 2 is in.
            // IsAvailable is never null in these cases.
            Assert.Equal(available, result.Valves.Select(v => v.IsAvailable.Value));
        }

        /// <summary>
        /// Every row built here is for sensor media 1 and valve type 1. A null variant makes a row
        /// that applies to no particular variant.
        /// </summary>
        private static PresettingModel Presetting(string iso, int? variant, string value, double kv) => new PresettingModel
        { SensorMediaId = 1, ValveTypeId = 1, ValveVariantId = variant, CountryIso = iso, Presetting = value, KvValve = kv };

        /// <summary>
        /// DK has two rows for variant 2 and one for variant 1. "*" has a variant 2 row and a row
        /// with no variant.
        /// </summary>
        private static TempDb PresettingDb() => SelectionDb().With(
            Presetting("DK", 2, "N", 0.73), Presetting("DK", 2, "1", 0.04), Presetting("DK", 1, "2", 0.1),
            Presetting("*", 2, "5", 0.3), Presetting("*", null, "7", 0.5));

        [Theory]
        [InlineData("Water", "RA-N", "Presettable", "DK", "1:0.04 N:0.73")]
        [InlineData("water", "ra-n", "presettable", "SE", "5:0.3")]   // no SE rows: "*" rows
        [InlineData("water", "ra-n", "unknown", "SE", "7:0.5")]       // unknown variant: rows with no variant
        [InlineData("steam", "ra-n", "presettable", "DK", null)]      // unknown sensor media
        public async Task Presettings_WithGlobalFallback(string media, string valve, string variant, string country, string? expected)
        {
            using var db = PresettingDb();
            // Lookups by media, valve and variant ignore case, as the lower-case cases show.
            var result = await new DCSRPTProvider(db).GetPresettings(media, valve, variant, country);

            // Invariant formatting keeps '.' as the decimal separator whatever the test culture. A
            // null result stays distinct from an empty list.
            Assert.Equal(expected, result == null ? null : string.Join(" ", result.Select(p => FormattableString.Invariant($"{p.Presetting}:{p.KvValve}"))));
        }

        [Fact]
        public async Task Radiators_WithDimensionDropdowns()
        {
            // Column (Id 2) has no factor rows. Panel's "h" rows at 300 and 600 sit on either side
            // of a "t" row.
            using var db = new TempDb()
                .With(new RadiatorTypeMetadataModel { Id = 1, Type = "Panel", Key = "panel", Image = "p.png" },
                      new RadiatorTypeMetadataModel { Id = 2, Type = "Column", Key = "column" })
                .With(new RadiatorFactorModel { Id = 1, RadiatorTypeId = 1, FactorType = "h", Value = 300, Factor = 0.8 },
                      new RadiatorFactorModel { Id = 2, RadiatorTypeId = 1, FactorType = "t", Value = 11, Factor = 1.1 },
                      new RadiatorFactorModel { Id = 3, RadiatorTypeId = 1, FactorType = "h", Value = 600, Factor = 1.0 });
            var result = await new DCSRPTProvider(db).GetRadiators();

            Assert.Equal(("panel", "p.png"), (result[0].Key, result[0].Image));
            // "h" becomes Height in mm and "t" becomes Type with no unit. Both "h" rows share one
            // dropdown.
            Assert.Equal(new[] { ("Height", "mm", "300:0.8 600:1"), ("Type", null, "11:1.1") },
                result[0].DimensionDropdowns.Select(d => (d.Name, d.ValueUnit, string.Join(" ", d.Values.Select(v => FormattableString.Invariant($"{v.Value}:{v.Factor}"))))));
            // A radiator with no factor rows gets null, not an empty list.
            Assert.Null(result[1].DimensionDropdowns);
        }

        [Fact]
        public async Task HeatLosses_OfCountry_ElseGlobal()
        {
            using var db = new TempDb().With(
                new HeatLossModel { Country = "DK", ConstructionYearStart = 1900, ConstructionYearEnd = 1950, HeatLossWattPerArea = 120 },
                new HeatLossModel { Country = "DK", ConstructionYearStart = 1951, ConstructionYearEnd = 2000, HeatLossWattPerArea = 90 },
                new HeatLossModel { Country = "*", ConstructionYearStart = 0, ConstructionYearEnd = 2100, HeatLossWattPerArea = 100 });
            var provider = new DCSRPTProvider(db);

            // DK returns only its own two rows, and the "*" row is left out.
            Assert.Equal(new[] { 120, 90 }, (await provider.GetHeatLosses("DK")).Select(h => h.HeatLossWattPerArea));
            // SE has no rows, so the single "*" row is used.
            Assert.Equal(100, Assert.Single(await provider.GetHeatLosses("SE")).HeatLossWattPerArea);
        }
    }
}
