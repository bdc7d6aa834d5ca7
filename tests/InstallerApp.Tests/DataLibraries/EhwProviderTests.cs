/*
 * Checks one product-line provider against rows seeded into a test database. For product field
 * requests, the provider picks the first rule whose path occurs in the product's path and whose
 * criteria all match the product's attributes. Requests that match no rule are left out of the
 * result. Configuration is looked up by country, with the default category as fallback. Cable
 * lengths come back only for requested ids that have rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.EHW;
using BrateVik.Core.EHW.Models;
using BrateVik.Core.EHW.Models.Dtos;
using Xunit;

namespace InstallerApp.Tests.DataLibraries
{
    public class EhwProviderTests
    {
        /// <summary>
        /// Rule 1 has the deeper path and the criteria passed in; rule 2 has the shorter path and
        /// no criteria. A request under /heat/mats that fails rule 1's criteria therefore falls
        /// through to rule 2. Criterion 1 wants Voltage 230V and criterion 2 wants Type mat, while
        /// Request always sends Type as MAT.
        /// </summary>
        private static TempDb FieldDb(string firstRuleCriteria) => new TempDb()
            .With(new ProductFieldModel { Id = 1, PthMdmPath = "/heat/mats", AdditionalCriteriaId = firstRuleCriteria, ShowSerialNumber = true, ShowResistance = true },
                  new ProductFieldModel { Id = 2, PthMdmPath = "/heat", ShowConnectedOutput = true })
            .With(new AdditionalCriteriaModel { Id = 1, PIMRefId = "Voltage", Value = "230V" },
                  new AdditionalCriteriaModel { Id = 2, PIMRefId = "Type", Value = "mat" });

        private static ProductFieldRequestDto Request(string id, string path, string voltage) => new ProductFieldRequestDto
        {
            ProductId = id, PthMdmPath = path,
            Attributes = new Dictionary<string, string> { ["Voltage"] = voltage, ["Type"] = "MAT" }
        };

        [Fact]
        public async Task ProductFields_FirstRuleWhosePathAndCriteriaMatch_UnmatchedLeftOut()
        {
            using var db = FieldDb("1;2");
            var result = await new DCSEHWProvider(db).GetProductFields(new[]
            {
                Request("p1", "/root/heat/mats/x", " 230v "),
                Request("p2", "/root/heat/mats/y", "400V"),
                Request("p3", "/cool/x", "230V"),
                Request("p4", null, "230V")
            });

            // p1 matches rule 1 even with the values " 230v " and MAT, so matching trims and
            // ignores case. p2 fails the voltage and gets rule 2. p3 matches no path and p4 has no
            // path, so both are dropped.
            Assert.Equal(new[] { "p1", "p2" }, result.Select(r => r.ProductId));
            Assert.True(result[0].ShowSerialNumber && result[0].ShowResistance && !result[0].ShowConnectedOutput);
            Assert.True(!result[1].ShowSerialNumber && result[1].ShowConnectedOutput);
        }

        // Criteria ids that do not parse or have no row are skipped; a rule with only such ids is
        // rejected; a missing attribute fails the rule.
        [Theory]
        [InlineData("1;x;99", true)]
        [InlineData("x;99", false)]
        [InlineData("1;3", false)]
        public async Task ProductFields_CriteriaIds(string criteria, bool firstRuleChosen)
        {
            using var db = FieldDb(criteria);
            // Row 3 makes "1;3" name a criterion that exists, on Colour, which the request's
            // attributes do not hold.
            db.With(new AdditionalCriteriaModel { Id = 3, PIMRefId = "Colour", Value = "red" });
            var result = await new DCSEHWProvider(db).GetProductFields(new[] { Request("p", "/heat/mats", "230V") });

            // Only rule 1 sets ShowSerialNumber, so false here means rule 2 was used. The single
            // result shows that rejecting rule 1 still leaves the fallback rule.
            Assert.Equal(firstRuleChosen, Assert.Single(result).ShowSerialNumber);
        }

        private static TempDb ConfigDb() => new TempDb()
            .With(new CountryCategoryModel { Id = 1, CountryISO = "dk", CategoryId = "cat-dk" })
            .With(new ConfigurationModel { Id = 1, ProductLine = "EHW", DefaultCategory = "cat-default" })
            .With(new SuggestedCategoryModel { Id = 1, FromCategory = "a", ToCategory = "b" },
                  new SuggestedCategoryModel { Id = 2, FromCategory = "a", ToCategory = "c" },
                  new SuggestedCategoryModel { Id = 3, FromCategory = "d", ToCategory = "e" });

        [Fact]
        public async Task Configuration_ForCountry()
        {
            using var db = ConfigDb();
            // " DK " finds the "dk" row, so the country code is trimmed and compared without
            // regard to case.
            var result = await new DCSEHWProvider(db).GetConfiguration(" DK ");

            Assert.Equal("EHW", result.AllowedProductLine);
            Assert.Equal("cat-dk", result.Category);
            // Suggestions are grouped by FromCategory, and the targets of rows 1 and 2 stay in row
            // order.
            Assert.Equal(new[] { "b", "c" }, result.CategorySuggestionMap["a"]);
            Assert.Equal(new[] { "e" }, result.CategorySuggestionMap["d"]);
        }

        [Fact]
        public async Task Configuration_UnknownCountry_FallsBackToDefaultCategory()
        {
            using var db = ConfigDb();
            Assert.Equal("cat-default", (await new DCSEHWProvider(db).GetConfiguration("se")).Category);
        }

        [Fact]
        public async Task CableLengths_OnlyRequestedIdsThatHaveRows()
        {
            using var db = new TempDb().With(
                new ProductCableLengthModel { ProductId = "p1", MinLength = 1, MaxLength = 10 },
                new ProductCableLengthModel { ProductId = "p2", MinLength = 2, MaxLength = 20 });
            // p2 has a row but was not requested, and p3 was requested but has no row, so only p1
            // comes back.
            var result = await new DCSEHWProvider(db).GetCableLengths(new[] { "p1", "p3" });

            var row = Assert.Single(result);
            Assert.Equal(("p1", 1, 10), (row.ProductId, row.MinLength.Value, row.MaxLength.Value));
        }
    }
}
