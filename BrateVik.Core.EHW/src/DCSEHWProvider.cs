/*
 * Answers three lookups from a local SQLite database: which measurement fields to show for each
 * product, the settings for a country, and the cable length limits for each product. Each public
 * method wraps its query in UsingDbAsync, which hands it to a SQLiteAsyncConnectionBuffer built
 * from the data provider. Product fields are found in two steps. Rows whose path is part of the
 * product's path are picked first, and then their semicolon-separated criteria ids are checked
 * against the product's attributes. Independent table reads are started together and awaited once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.Data;
using BrateVik.Core.EHW.Models;
using BrateVik.Core.EHW.Models.Dtos;

namespace BrateVik.Core.EHW
{
    public class DCSEHWProvider : IDCSEHWProvider
    {
        private readonly SQLiteAsyncConnectionBuffer sqliteAsyncConnectionBuffer;

        public DCSEHWProvider(ISQLiteDataProvider dbDataProvider)
        {
            // The buffer receives the provider's GetAsyncDbConnection method as a delegate, not an
            // open connection.
            sqliteAsyncConnectionBuffer = new SQLiteAsyncConnectionBuffer(dbDataProvider.GetAsyncDbConnection);
        }

        public Task<ProductFieldDto[]> GetProductFields(ProductFieldRequestDto[] productFieldRequest) =>
            UsingDbAsync(db => DoGetProductFields(db, productFieldRequest));

        public Task<ConfigurationDto> GetConfiguration(string countryIso)
            => UsingDbAsync(db => DoGetConfiguration(db, countryIso));

        public Task<ProductCableLengthDto[]> GetCableLengths(string[] productIds)
            => UsingDbAsync(db => DoGetCableLengths(db, productIds));

        private async Task<ProductFieldDto[]> DoGetProductFields(SQLite.SQLiteAsyncConnection db,
            ProductFieldRequestDto[] productFieldRequest)
        {
            // Both tables are read whole once per call, and the reads are started before awaiting
            // so they run side by side. The loop below then filters in memory instead of querying
            // once per requested product.
            var productFieldDataArrayTask = db.Table<ProductFieldModel>().ToArrayAsync();
            var additionalCriteriaDataArrayTask = db.Table<AdditionalCriteriaModel>().ToArrayAsync();

            await Task.WhenAll(productFieldDataArrayTask, additionalCriteriaDataArrayTask);
            var productFieldDataArray = productFieldDataArrayTask.Result;
            var additionalCriteriaDataArray = additionalCriteriaDataArrayTask.Result;
            
            var result = new List<ProductFieldDto>();

            foreach (var productData in productFieldRequest)
            {
                // This is a substring test. A row with path "A/B" matches a request path of
                // "A/B/C".
                var potentialProductFields = productFieldDataArray
                    .Where(f => productData.PthMdmPath?.Contains(f.PthMdmPath) ?? false)        // This deals with the case where productData.PthMdmPath is null - will return false.
                    .ToArray();

                if (!potentialProductFields.Any())
                    continue;

                // A product with no matching row, or with no row that passes its criteria, is left
                // out. The result can therefore be shorter than the request, and it keeps the
                // request order.
                var productFieldRow = FindProductFieldRow(potentialProductFields, additionalCriteriaDataArray, productData.Attributes);
                if (productFieldRow == null)
                    continue;

                result.Add(new ProductFieldDto
                {
                    ProductId = productData.ProductId,
                    ShowSerialNumber = productFieldRow.ShowSerialNumber,
                    ShowConnectedOutput = productFieldRow.ShowConnectedOutput,
                    ShowResistance = productFieldRow.ShowResistance,
                    ShowInsulationResistance = productFieldRow.ShowInsulationResistance
                });
            }

            return result.ToArray();
        }

        private async Task<ConfigurationDto> DoGetConfiguration(SQLite.SQLiteAsyncConnection db, string countryIso)
        {
            // The ISO code is trimmed and lower-cased, so only country rows whose stored code is
            // lower-case will match.
            countryIso = countryIso?.Trim().ToLower();
            var countryCategoryTask = db.Table<CountryCategoryModel>()
                .FirstOrDefaultAsync(c => c.CountryISO == countryIso);
            var suggestedCategoryArrayTask = db.Table<SuggestedCategoryModel>().ToArrayAsync();
            var configurationTask = db.Table<ConfigurationModel>().FirstOrDefaultAsync();

            await Task.WhenAll(countryCategoryTask, suggestedCategoryArrayTask, configurationTask);
            var countryCategory = countryCategoryTask.Result;
            var suggestedCategoryArray = suggestedCategoryArrayTask.Result;
            var configuration = configurationTask.Result;

            // At least one Configurations row is expected, and the first one read is used. When
            // the country has no row, Category falls back to DefaultCategory. Suggestion rows X→Y
            // and X→Z become the single map entry X: [Y, Z].
            var result = new ConfigurationDto
            {
                AllowedProductLine = configuration.ProductLine,
                Category = countryCategory?.CategoryId ?? configuration.DefaultCategory,
                CategorySuggestionMap = suggestedCategoryArray
                    .GroupBy(c => c.FromCategory)
                    .ToDictionary(c => c.Key, c => c.Select(x => x.ToCategory).ToArray())
            };

            return result;
        }

        private async Task<ProductCableLengthDto[]> DoGetCableLengths(SQLite.SQLiteAsyncConnection db, string[] productIds)
        {
            var cableLengthArray = await db.Table<ProductCableLengthModel>()
                .Where(cl => productIds.Contains(cl.ProductId))
                .ToArrayAsync();

            // The int columns are copied into the nullable DTO fields, so MinLength and MaxLength
            // are always set for a row found here.
            return cableLengthArray.Select(cl => new ProductCableLengthDto
            {
                ProductId = cl.ProductId,
                MinLength = cl.MinLength,
                MaxLength = cl.MaxLength
            }).ToArray();
        }

        /// <summary>
        /// Returns the first row, in table order, that either has no criteria ids or has every
        /// checked criterion matching the attributes. Returns null when no row qualifies.
        /// </summary>
        private ProductFieldModel FindProductFieldRow(ProductFieldModel[] potentialProductFields,
            AdditionalCriteriaModel[] additionalCriteriaDataArray, Dictionary<string, string> productAttributes)
        {
            ProductFieldModel result = null;

            foreach (var productField in potentialProductFields)
            {
                // no Additional Criteria means this one works.
                if (productField.AdditionalCriteriaId == null || productField.AdditionalCriteriaId == string.Empty)
                {
                    result = productField;
                    break;
                }

                // Ids that are not numbers, and ids with no AdditionalCriteria row, are skipped.
                // For "3;x;7", only criteria 3 and 7 are checked.
                var additionalCriteria = productField.AdditionalCriteriaId.Split(';');
                var criteriaFoundArray = new List<bool>();
                foreach (var aC in additionalCriteria)
                {
                    if (!int.TryParse(aC, out var criteriaId))
                        continue;

                    var criteria = additionalCriteriaDataArray.FirstOrDefault(c => c.Id == criteriaId);
                    if (criteria == null)
                        continue;

                    // The attribute value is trimmed and lower-cased and the criterion value only
                    // lower-cased, so the match ignores case. A missing attribute key counts as a
                    // failed criterion.
                    if (productAttributes.TryGetValue(criteria.PIMRefId, out var productValue)
                         && productValue.Trim().ToLower() == criteria.Value.ToLower())
                    {
                        criteriaFoundArray.Add(true);
                    }
                    else
                    {
                        criteriaFoundArray.Add(false);
                    }
                }

                // If the additional criteria has a False in there then this ProductField does not apply to this product. 
                if (criteriaFoundArray.Any() && !criteriaFoundArray.Where(m => !m).ToList().Any())
                {
                    // This is reached only when at least one criterion was checked and none
                    // failed. A row whose ids were all skipped leaves an empty list and is passed
                    // over.
                    result = productField;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Every public method funnels its database work through here.
        /// </summary>
        private Task<TResult> UsingDbAsync<TResult>(System.Func<SQLite.SQLiteAsyncConnection, Task<TResult>> action) => sqliteAsyncConnectionBuffer.UsingDbAsync(action);
    }
}
