/*
 * Checks another product-line provider against seeded rows. It covers product field rules chosen
 * by path and attribute criteria, and configuration per country with a fallback to default
 * categories. It also covers cable lengths and warranty types looked up for requested ids.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.EW;
using BrateVik.Core.EW.Models;
using BrateVik.Core.EW.Models.Dtos;
using Xunit;

namespace InstallerApp.Tests.DataLibraries
{
    public class EwProviderTests
    {
        [Fact]
        public async Task ProductFields_RuleWithMatchingCriteria_CarriesShowLength()
        {
            // Both rules share the path /cables and only rule 1 has a criterion, Kind twin, so
            // that criterion alone decides which rule a request gets.
            using var db = new TempDb()
                .With(new ProductFieldModel { Id = 1, PthMdmPath = "/cables", AdditionalCriteriaId = "1", ShowLength = true, ShowSerialNumber = true },
                      new ProductFieldModel { Id = 2, PthMdmPath = "/cables", ShowResistance = true })
                .With(new AdditionalCriteriaModel { Id = 1, PIMRefId = "Kind", Value = "twin" });
            var result = await new DCSEWProvider(db).GetProductFields(new[]
            {
                new ProductFieldRequestDto { ProductId = "c1", PthMdmPath = "/all/cables/x", Attributes = new Dictionary<string, string> { ["Kind"] = "Twin " } },
                new ProductFieldRequestDto { ProductId = "c2", PthMdmPath = "/all/cables/y", Attributes = new Dictionary<string, string> { ["Kind"] = "single" } },
                new ProductFieldRequestDto { ProductId = "m1", PthMdmPath = "/all/mats", Attributes = new Dictionary<string, string>() }
            });

            // c1's "Twin " passes after trimming and ignoring case, and c2's "single" fails and
            // takes rule 2. m1's /all/mats matches no rule path, so it is dropped.
            Assert.Equal(new[] { "c1", "c2" }, result.Select(r => r.ProductId));
            Assert.True(result[0].ShowLength && result[0].ShowSerialNumber && !result[0].ShowResistance);
            Assert.True(!result[1].ShowLength && result[1].ShowResistance);
        }

        /// <summary>
        /// Denmark has two category rows and Sweden one. The four configuration rows include a
        /// repeated product line, an empty one, a null default category and a row with no default
        /// category set.
        /// </summary>
        private static TempDb ConfigDb() => new TempDb()
            .With(new CountryCategoryModel { Id = 1, CountryISO = "dk", CategoryId = "mats", ProductType = "mat" },
                  new CountryCategoryModel { Id = 2, CountryISO = "dk", CategoryId = "cables", ProductType = "cable" },
                  new CountryCategoryModel { Id = 3, CountryISO = "se", CategoryId = "se-only", ProductType = "x" })
            .With(new ConfigurationModel { Id = 1, ProductLine = "EW", DefaultCategory = "def-1" },
                  new ConfigurationModel { Id = 2, ProductLine = "EW", DefaultCategory = null },
                  new ConfigurationModel { Id = 3, ProductLine = "", DefaultCategory = "def-3" },
                  new ConfigurationModel { Id = 4, ProductLine = "EFH" })
            .With(new SuggestedCategoryModel { Id = 1, FromCategory = "mats", ToCategory = "cables" });

        [Fact]
        public async Task Configuration_ForCountry_CountryCategoriesAndDistinctProductLines()
        {
            using var db = ConfigDb();
            var result = await new DCSEWProvider(db).GetConfiguration(" DK");

            // EW appears twice and the empty product line is missing from the result. Product
            // lines are therefore de-duplicated in row order, and empty ones are skipped.
            Assert.Equal(new[] { "EW", "EFH" }, result.AllowedProductLines);
            // Only the two dk rows come back, in row order, each with its product type; the se row
            // is ignored.
            Assert.Equal(new[] { ("mats", "mat"), ("cables", "cable") }, result.Categories.Select(c => (c.CategoryId, c.ProductType)));
            Assert.Equal(new[] { "cables" }, result.CategorySuggestionMap["mats"]);
        }

        [Fact]
        public async Task Configuration_CountryWithoutRows_FallsBackToNonNullDefaultCategories()
        {
            using var db = ConfigDb();
            var result = await new DCSEWProvider(db).GetConfiguration("no");

            // There are no rows for "no", so categories come from the configuration
            // DefaultCategory values. Rows 2 and 4 have none and are skipped. def-3 is kept even
            // though its product line is empty. ProductType is null for every fallback category.
            Assert.Equal(new[] { ("def-1", (string)null), ("def-3", null) }, result.Categories.Select(c => (c.CategoryId, c.ProductType)));
        }

        [Fact]
        public async Task CableLengths_OnlyRequestedIdsThatHaveRows()
        {
            using var db = new TempDb().With(
                new ProductCableLengthModel { ProductId = "c1", MinLength = 5, MaxLength = 50 },
                new ProductCableLengthModel { ProductId = "c2", MinLength = 1, MaxLength = 2 });
            // zz has no row and c2 was not requested, so only c1 is returned.
            var row = Assert.Single(await new DCSEWProvider(db).GetCableLengths(new[] { "c1", "zz" }));

            Assert.Equal(("c1", 5, 50), (row.ProductId, row.MinLength.Value, row.MaxLength.Value));
        }

        [Fact]
        public async Task WarrantyTypes_EveryRowOfEachRequestedCode()
        {
            using var db = new TempDb().With(
                new WarrantyTypeModel { CodeNumber = "088L0001", Warranty = "10y" },
                new WarrantyTypeModel { CodeNumber = "088L0001", Warranty = "20y" },
                new WarrantyTypeModel { CodeNumber = "088L0002", Warranty = "5y" });
            var result = await new DCSEWProvider(db).GetWarrantyTypes(new[] { "088L0001", "088L9999" });

            // Both 088L0001 rows come back, so rows sharing a code are not merged. The unknown
            // code adds nothing.
            Assert.Equal(new[] { ("088L0001", "10y"), ("088L0001", "20y") }, result.Select(w => (w.CodeNumber, w.Warranty)));
        }
    }
}
