/*
 * Checks a provider's room data and report data queries against one seeded database. Room data
 * finds a country by trimmed, lower-cased ISO code and falls back to the "global" row. It returns
 * that country's heat-loss values and offset, together with the full lists of manifolds, pipe
 * types, floorings and pipe distances. Report data looks up the manifold, pipe type and floorings
 * by key, and limits Kv corrections to the chosen pipe type.
 */
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.FHH;
using BrateVik.Core.FHH.Models;
using Xunit;

namespace InstallerApp.Tests.DataLibraries
{
    public class FhhProviderTests
    {
        /// <summary>
        /// Two FlooringPipeSizeFactor rows share distance 0.1, and Kv correction rows belong to
        /// both pipe types. This lets the tests see de-duplication and filtering by pipe type.
        /// </summary>
        private static TempDb Db() => new TempDb()
            .With(new CountryModel { Id = 1, ISOCode = "global", BathroomHeatLossOffset = 2 },
                  new CountryModel { Id = 2, ISOCode = "de", BathroomHeatLossOffset = 5 })
            .With(new HeatLossValueModel { Id = 1, CountryId = 1, HeatLoss = 80 },
                  new HeatLossValueModel { Id = 2, CountryId = 2, HeatLoss = 100 },
                  new HeatLossValueModel { Id = 3, CountryId = 2, HeatLoss = 60 })
            .With(new ManifoldModel { Id = 1, Type = "FHF", Key = "fhf", HasFlowMeter = true, MaxConnections = 12, Image = "fhf.png" },
                  new ManifoldModel { Id = 2, Type = "SSM", Key = "ssm" })
            .With(new PipeTypeModel { Id = 1, Type = "PE-X 16x2", Key = "pe-x-16x2", Diameter = 16, MaxRecommendedLength = 120 },
                  new PipeTypeModel { Id = 2, Type = "PE-X 20x2", Key = "pe-x-20x2", Diameter = 20 })
            .With(new FlooringTypeModel { Id = 1, Type = "Tile", Key = "tile", ThermalConductivity = 1.0 },
                  new FlooringTypeModel { Id = 2, Type = "Wood", Key = "wood", ThermalConductivity = 0.13 },
                  new FlooringTypeModel { Id = 3, Type = "Carpet", Key = "carpet", ThermalConductivity = 0.06 })
            .With(new FlooringPipeSizeFactorModel { Id = 1, PipeCenterDistance = 0.1, FlooringFactor = 1.1 },
                  new FlooringPipeSizeFactorModel { Id = 2, PipeCenterDistance = 0.1, FlooringFactor = 1.2 },
                  new FlooringPipeSizeFactorModel { Id = 3, PipeCenterDistance = 0.3, FlooringFactor = 1.3 })
            .With(new PresettingModel { Id = 1, Presetting = "N", Kv = 0.9 }, new PresettingModel { Id = 2, Presetting = "1", Kv = 0.1 })
            .With(new KvCorrectionModel { Id = 1, PipeTypeId = 1, Flow = 10, CorrectionValue = 0.5 },
                  new KvCorrectionModel { Id = 2, PipeTypeId = 2, Flow = 10, CorrectionValue = 0.7 },
                  new KvCorrectionModel { Id = 3, PipeTypeId = 1, Flow = 20, CorrectionValue = 0.6 })
            .With(new PipeDistanceFactorModel { Id = 1, FlooringInsulation = 0.05, PipeDistanceFactor = 1.05 });

        [Fact]
        public async Task RoomProperties_UnknownCountry_FallsBackToGlobal()
        {
            using var db = Db();
            // XX has no country row, so the global row's heat loss of 80 and offset of 2 are used.
            var result = await new DCSFHHProvider(db).GetRoomPropertiesData("XX");

            Assert.Equal(80, Assert.Single(result.HeatLossValues).HeatLoss);
            Assert.Equal(2, result.HeatLossOffset);
            var manifold = result.Manifolds[0];
            // MaxConnections comes back as MaximumConnections, along with the other manifold
            // fields.
            Assert.Equal(("fhf", true, 12, "fhf.png"), (manifold.Key, manifold.HasFlowMeter, manifold.MaximumConnections, manifold.Image));
            // Three factor rows give two distances because 0.1 appears only once, so distances are
            // distinct.
            Assert.Equal(new[] { 0.1, 0.3 }, result.PipeCenterDistances);
            Assert.Equal(120, result.PipeTypes[0].MaxRecommendedLength);
            // Flooring types come back as keys in row order.
            Assert.Equal(new[] { "tile", "wood", "carpet" }, result.FlooringTypes);
        }

        [Fact]
        public async Task RoomProperties_KnownCountry_MatchedTrimmedAndLowerCased()
        {
            using var db = Db();
            var result = await new DCSFHHProvider(db).GetRoomPropertiesData(" DE ");

            // Both de rows come back in row order, and the global value of 80 is not mixed in.
            Assert.Equal(new[] { 100, 60 }, result.HeatLossValues.Select(h => h.HeatLoss));
            Assert.Equal(5, result.HeatLossOffset);
        }

        [Fact]
        public async Task ReportData_OneRoom_KvCorrectionsOfThePipeTypeOnly()
        {
            using var db = Db();
            var result = await new DCSFHHProvider(db).GetReportGenerationData("fhf", "pe-x-16x2", "wood");

            Assert.Equal(1, result.Manifold.Id);
            Assert.Equal(16, result.PipeType.Diameter);
            Assert.Equal(0.13, result.FlooringType.ThermalConductivity);
            // Row 2 belongs to pipe type 2, which leaves rows 1 and 3 of pipe type 1.
            Assert.Equal(new[] { 0.5, 0.6 }, result.KvCorrections.Select(k => k.CorrectionValue));
            Assert.Equal(new[] { "N", "1" }, result.Presettings.Select(p => p.Presetting));
            Assert.Equal(1.05, Assert.Single(result.PipeDistanceFactors).PipeDistanceFactor);
            // All three size-factor rows come back, both 0.1 rows included, unlike the distinct
            // distances in room data.
            Assert.Equal(3, result.FlooringPipeSizeFactors.Length);
        }

        [Fact]
        public async Task ReportData_SeveralRooms_OneFlooringRowPerExistingKey()
        {
            using var db = Db();
            // "tile" is requested twice, and "stone" has no row.
            var result = await new DCSFHHProvider(db).GetRoomsReportGenerationData("ssm", "pe-x-20x2", new[] { "tile", "carpet", "tile", "stone" });

            Assert.Equal(2, result.Manifold.Id);
            Assert.Equal(20, result.PipeType.Diameter);
            Assert.Equal(0.7, Assert.Single(result.KvCorrections).CorrectionValue);
            // There is one row per key that exists, and the result's order is not fixed, so the
            // keys are sorted before comparing.
            Assert.Equal(new[] { "carpet", "tile" }, result.FlooringTypes.Select(f => f.Key).OrderBy(k => k));
        }
    }
}
