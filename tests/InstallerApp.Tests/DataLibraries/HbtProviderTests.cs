/*
 * Tests DCSHBTProvider against a temporary SQLite file that Db() seeds with balancing types,
 * valves, sizes, valve-size links, balancing parameters and PICVs. Each test builds its own
 * database, so no test sees another's rows. Disposing the database closes the provider's
 * connection and deletes the file.
 */
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.HBT;
using BrateVik.Core.HBT.Models;
using Xunit;

namespace InstallerApp.Tests.DataLibraries
{
    public class HbtProviderTests
    {
        /// <summary>
        /// Valves 1 and 2 are static and valve 3 is dynamic. Valve 2 has no size links, and only
        /// valve 3 sets EffectiveKv. The size keys are the lower-cased, hyphenated forms of the
        /// names that the view-model tests pass in.
        /// </summary>
        private static TempDb Db() => new TempDb()
            .With(new BalancingTypeModel { Id = 1, Name = "Static", Key = "static" },
                  new BalancingTypeModel { Id = 2, Name = "Dynamic", Key = "dynamic" })
            .With(new ValveModel { Id = 1, Name = "RA-N 15", Key = "ra-n-15", BalancingTypeId = 1 },
                  new ValveModel { Id = 2, Name = "MSV-BD", Key = "msv-bd", BalancingTypeId = 1 },
                  new ValveModel { Id = 3, Name = "AB-QM", Key = "ab-qm", BalancingTypeId = 2, EffectiveKv = "1.6" })
            .With(new SizeModel { Id = 1, Name = "DN 10 (3/8\")", Key = "dn-10-(3-8-)" },
                  new SizeModel { Id = 2, Name = "DN 15", Key = "dn-15" },
                  new SizeModel { Id = 3, Name = "DN 20", Key = "dn-20" })
            .With(new ValveSizeModel { ValveId = 1, SizeId = 1 }, new ValveSizeModel { ValveId = 1, SizeId = 2 },
                  new ValveSizeModel { ValveId = 3, SizeId = 3 })
            .With(new BalancingParametersModel { BalancingTypeId = 1, ValveId = 1, SizeId = 1, HandleSetting = 2.5, KvValve = 0.6, A = 1 },
                  new BalancingParametersModel { BalancingTypeId = 1, ValveId = 1, SizeId = 2, HandleSetting = 3.5 },
                  new BalancingParametersModel { BalancingTypeId = 2, ValveId = 3, SizeId = 3, HandleSetting = 4, KvSignal = 0.2 })
            .With(new PICVModel { Id = 1, Name = "AB-QM 15 LF", Key = "ab-qm-15-lf", CategoryId = 2, ProductType = "B", FlowType = "Low flow", SettingRangeMin = 30, SettingDecimalMultiplier = 0.5 },
                  new PICVModel { Id = 2, Name = "AB-QM 20 HF", Key = "ab-qm-20-hf", CategoryId = 1, ProductType = "Z", FlowType = "HIGH FLOW", SettingRangeMin = 100, SettingDecimalMultiplier = 1 },
                  new PICVModel { Id = 3, Name = "AB-QM 25", Key = "ab-qm-25", CategoryId = 2, ProductType = "A", FlowType = "medium", SettingRangeMin = 110, SettingDecimalMultiplier = 1 });

        [Fact]
        public async Task BalancingTypes_EachWithItsValves()
        {
            using var db = Db();
            var result = await new DCSHBTProvider(db).GetBalancingTypes();

            Assert.Equal(new[] { "static", "dynamic" }, result.Select(b => b.Key));
            // Valves are grouped under their type through BalancingTypeId: RA-N 15 and MSV-BD go
            // under static.
            Assert.Equal(new[] { 1, 2 }, result[0].Valves.Select(v => v.Id));
            Assert.Equal("1.6", Assert.Single(result[1].Valves).EffectiveKv);
        }

        [Fact]
        public async Task SizeSelection_ValveByDisplayName_WithItsSizes()
        {
            using var db = Db();
            var provider = new DCSHBTProvider(db);
            // The leading space and the doubled space still find valve 1, whose name is "RA-N 15".
            var result = await provider.GetSizeSelectionViewModel(" RA-N  15");

            Assert.Equal(1, result.Valve.Id);
            // Sizes come through the ValveSizeModel links: valve 1 is linked to sizes 1 and 2.
            Assert.Equal(new[] { "dn-10-(3-8-)", "dn-15" }, result.Sizes.Select(s => s.Key));
            // An unknown valve name gives null rather than an exception.
            Assert.Null(await provider.GetSizeSelectionViewModel("RA-X"));
        }

        [Fact]
        public async Task Sizes_OfOneValve()
        {
            using var db = Db();
            Assert.Equal("dn-20", Assert.Single(await new DCSHBTProvider(db).GetSizes(3)).Key);
        }

        [Fact]
        public async Task BalancingView_NamesNormalisedToKeys()
        {
            using var db = Db();
            // Mixed input: a display name for the type and the size, and a key for the valve. All
            // three must resolve.
            var result = await new DCSHBTProvider(db).GetBalancingViewModel("Static", "ra-n-15", "DN 10 (3/8\")");

            Assert.Equal((1, 1, 1), (result.BalancingType.Id, result.Valve.Id, result.Size.Id));
            var p = Assert.Single(result.BalancingParameters);
            // KvSignal was never set and reads back as null, not zero.
            Assert.Equal((2.5, 0.6, (double?)null, 1.0), (p.HandleSetting, p.KvValve, p.KvSignal, p.A));
        }

        [Fact]
        public async Task BalancingView_AnyKeyUnknown_Null()
        {
            using var db = Db();
            // Type and valve match here, but one unknown size makes the whole view model null.
            Assert.Null(await new DCSHBTProvider(db).GetBalancingViewModel("Static", "ra-n-15", "DN 99"));
        }

        [Fact]
        public async Task BalancingParameters_AllThreeIdsMustMatch()
        {
            using var db = Db();
            var provider = new DCSHBTProvider(db);

            Assert.Equal(0.2, Assert.Single(await provider.GetBalancingParameters(2, 3, 3)).KvSignal);
            // Type 1 with valve 3 and size 3 matches no row and gives an empty list, not null.
            Assert.Empty(await provider.GetBalancingParameters(1, 3, 3));
        }

        [Fact]
        public async Task PICVs_OrderedByCategoryAndType_WithSettingsAndFlowAbbreviation()
        {
            using var db = Db();
            var result = await new DCSHBTProvider(db).GetAllPICVs();

            // Category 1 comes first (Id 2). Within category 2, ProductType "A" (Id 3) comes
            // before "B" (Id 1).
            Assert.Equal(new[] { 2, 3, 1 }, result.Select(v => v.Id));
            // The abbreviation ignores case ("HIGH FLOW" gives HF), and "medium" has none.
            Assert.Equal(new[] { "HF", null, "LF" }, result.Select(v => v.FlowType));
            Assert.Equal(new[] { 100 }, result[0].Settings);
            Assert.Empty(result[1].Settings);
            // The list runs from 30 × 0.5 = 15 up to 50. A minimum of 100 gives only 100, and 110
            // gives none.
            Assert.Equal(new[] { 15, 20, 25, 30, 35, 40, 45, 50 }, result[2].Settings);
            // FlowTypeFull keeps the stored text unchanged.
            Assert.Equal("Low flow", result[2].FlowTypeFull);
        }
    }
}
