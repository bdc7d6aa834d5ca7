/*
 * Serves four read-only lookups from a local SQLite database: product field visibility flags,
 * country configuration, cable length ranges and warranty types. Each public method hands a worker
 * to UsingDbAsync, which passes it to the shared SQLiteAsyncConnectionBuffer; the worker receives
 * the connection, runs its queries and maps rows to DTOs. Product fields and configuration load
 * whole tables in parallel and filter in memory, while cable lengths and warranty types filter
 * inside the query. Product field matching picks the first candidate row whose criteria all agree
 * with the request's attributes.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.Data;
using BrateVik.Core.EW.Models;
using BrateVik.Core.EW.Models.Dtos;
using BrateVik.Core.Extensions;
using SQLite;

namespace BrateVik.Core.EW
{
    public class DCSEWProvider : IDCSEWProvider
    {
        #region Properties

        private readonly SQLiteAsyncConnectionBuffer _sqliteAsyncConnectionBuffer;

        #endregion

        #region Constructors
        public DCSEWProvider(ISQLiteDataProvider dbDataProvider)
        {
            // Passes GetAsyncDbConnection as a delegate rather than calling it, so no connection
            // is obtained in the constructor.
            _sqliteAsyncConnectionBuffer =
                new SQLiteAsyncConnectionBuffer(dbDataProvider.GetAsyncDbConnection);
        }

        #endregion

        #region Public Mehtods

        public Task<ProductFieldDto[]> GetProductFields(ProductFieldRequestDto[] productFieldRequest) =>
			UsingDbAsync(db => DoGetProductFields(db, productFieldRequest));

		public Task<ConfigurationDto> GetConfiguration(string countryIso) =>
			UsingDbAsync(db => DoGetConfiguration(db, countryIso));

		public Task<ProductCableLengthDto[]> GetCableLengths(string[] productIds) =>
			UsingDbAsync(db => DoGetCableLengths(db, productIds));

		public Task<WarrantyTypeDto[]> GetWarrantyTypes(string[] codeNumbers) =>
			UsingDbAsync(db => DoGetWarrantyTypes(db, codeNumbers));

		#endregion


		#region Private Methods

		private async Task<ProductFieldDto[]> DoGetProductFields(SQLiteAsyncConnection db, ProductFieldRequestDto[] productFieldRequest)
		{
			// Both table reads start before either is awaited so they overlap; after WhenAll,
			// reading Result does not block.
			var productFieldDataArrayTask = db.Table<ProductFieldModel>().ToArrayAsync();
            var additionalCriteriaDataArrayTask = db.Table<AdditionalCriteriaModel>().ToArrayAsync();
            await Task.WhenAll(
                productFieldDataArrayTask, 
                additionalCriteriaDataArrayTask);
            var productFieldDataArray = productFieldDataArrayTask.Result;
            var additionalCriteriaDataArray = additionalCriteriaDataArrayTask.Result;
			
			var result = new List<ProductFieldDto>();
            foreach (var productData in productFieldRequest)
            {
                // A row is a candidate when its path is a substring of the request path; request
                // "A/B/C" matches rows with "A/B" or "B/C". A null request path yields no
                // candidates.
                var potentialProductFields =  productFieldDataArray
                    .Where(f => productData.PthMdmPath?.Contains(f.PthMdmPath) ?? false)
                    .ToArray();
                // Requests with no candidate or no matching row are left out, so the result can be
                // shorter than the request array.
                if (!potentialProductFields.Any())
                    continue;
                // Candidates keep table order, and that order decides which of several matching
                // rows wins.
                var productFieldRow = FindProductFieldRow(potentialProductFields, additionalCriteriaDataArray, productData.Attributes);
                if (productFieldRow == null) 
                    continue;
                
                result.Add(new ProductFieldDto
                {
                    ProductId = productData.ProductId,
                    ShowSerialNumber = productFieldRow.ShowSerialNumber,
                    ShowConnectedOutput = productFieldRow.ShowConnectedOutput,
                    ShowResistance = productFieldRow.ShowResistance,
                    ShowInsulationResistance = productFieldRow.ShowInsulationResistance,
                    ShowLength = productFieldRow.ShowLength
                });
            }
			
			return result.ToArray();
		}

		private async Task<ConfigurationDto> DoGetConfiguration(SQLiteAsyncConnection db, string countryIso)
		{
			// The query compares exactly, so stored CountryISO values must be lowercase and
			// untrimmed input is normalised here.
			countryIso = countryIso?.Trim().ToLower();
            var countryCategoryTask =
                db.Table<CountryCategoryModel>().Where(c => c.CountryISO == countryIso).ToListAsync();
            var suggestedCategoryArrayTask = db.Table<SuggestedCategoryModel>().ToArrayAsync();
            var configurationArrayTask = db.Table<ConfigurationModel>().ToArrayAsync();
            await Task.WhenAll(
                countryCategoryTask, 
                suggestedCategoryArrayTask, 
                configurationArrayTask
               );
            var countryCategory = countryCategoryTask.Result;
            var suggestedCategoryArray = suggestedCategoryArrayTask.Result;
            var configurationArray = configurationArrayTask.Result;

            // Country-specific rows win and keep their ProductType; otherwise each configuration
            // row's DefaultCategory becomes a category with no ProductType, dropping null ones.
            var categoryList = countryCategory.Any()
                ? countryCategory
                    .Select(x => new CategoryDto
                    {
                        CategoryId = x.CategoryId,
                        ProductType = x.ProductType
                    })
                    .ToList()
                : configurationArray
                    .Select(c => new CategoryDto
                    {
                        CategoryId = c.DefaultCategory,
                        ProductType = null
                    })
                    .Where(x => x.CategoryId != null)
                    .ToList();
            var result = new ConfigurationDto
            {
                AllowedProductLines = configurationArray
                    .Select(ca => ca.ProductLine)
                    .Where(pl => pl.IsNotEmpty())
                    .Distinct()
                    .ToArray(),
                CategorySuggestionMap = suggestedCategoryArray
                    .GroupBy(c => c.FromCategory)
                    .ToDictionary(c => c.Key, c => c.Select(x => x.ToCategory).ToArray()),
                Categories = categoryList
            };
			return result;
		}

		private async Task<ProductCableLengthDto[]> DoGetCableLengths(SQLiteAsyncConnection db, string[] productIds)
		{
			// The id list goes into the query, so only rows with a listed ProductId are read; ids
			// with no row produce no entry.
			var cableLengthArray = await db.Table<ProductCableLengthModel>()
					.Where(cl => Enumerable.Contains(productIds, cl.ProductId))
					.ToArrayAsync();

			return cableLengthArray
					.Select(cl => new ProductCableLengthDto
					{
						ProductId = cl.ProductId,
						MinLength = cl.MinLength,
						MaxLength = cl.MaxLength
					})
					.ToArray();
		}

		private async Task<WarrantyTypeDto[]> DoGetWarrantyTypes(SQLiteAsyncConnection db, string[] codeNumbers)
		{
			// The model declares no primary key, so several rows with the same CodeNumber are all
			// returned.
			var warrantyTypeArray = await db.Table<WarrantyTypeModel>()
					.Where(wt => Enumerable.Contains(codeNumbers, wt.CodeNumber))
					.ToArrayAsync();

			return warrantyTypeArray
					.Select(wt => new WarrantyTypeDto
					{
						CodeNumber = wt.CodeNumber,
						Warranty = wt.Warranty
					})
					.ToArray();
		}

        /// <summary>
        /// Returns the first candidate that either has no criteria or whose criteria all match, or
        /// null when none qualifies.
        /// </summary>
        private ProductFieldModel FindProductFieldRow(ProductFieldModel[] potentialProductFields,
            AdditionalCriteriaModel[] additionalCriteriaDataArray, Dictionary<string, string> productAttributes)
        {
            ProductFieldModel productFieldRow = null;
            foreach (var f in potentialProductFields)
            {
                // A row without criteria matches unconditionally and ends the search.
                if (f.AdditionalCriteriaId != null && f.AdditionalCriteriaId != string.Empty)
                {
                    // Criteria are semicolon-separated ids; parts that are not integers and ids
                    // with no criteria row are skipped, not failed.
                    var additionalCriteriaIds = f.AdditionalCriteriaId.Split(';');
                    var criteriaFoundArray = new List<bool>();
                    foreach (var ca in additionalCriteriaIds)
                    {
                        if (int.TryParse(ca, out var criteriaId))
                        {
                            var criteria = additionalCriteriaDataArray.FirstOrDefault(c => c.Id == criteriaId);
                            if(criteria == null)
                                continue;
                            
                            // A missing attribute key fails the criterion. The attribute is
                            // trimmed and lowercased, the stored value only lowercased.
                            if (productAttributes.TryGetValue(criteria.PIMRefId, out var productAttributeValue)
                                && productAttributeValue.Trim().ToLower() == criteria.Value.ToLower())
                            {
                                criteriaFoundArray.Add(true);
                            }
                            else
                            {
                                criteriaFoundArray.Add(false);
                            }
                        }
                    }

                    // At least one criterion must have been evaluated and none may fail; for
                    // "3;x;9" with no row 9, only criterion 3 decides, and a row whose parts are
                    // all skipped is never chosen.
                    if (criteriaFoundArray.Any() && !criteriaFoundArray.Where(m => m == false).ToList().Any())
                    {
                        productFieldRow = f;
                        break;
                    }
                }
                else
                {
                    productFieldRow = f;
                    break;
                }
            }
            return productFieldRow;
        }
		
		/// <summary>
		/// Every public lookup goes through this one buffer.
		/// </summary>
		private Task<TResult> UsingDbAsync<TResult>(Func<SQLiteAsyncConnection, Task<TResult>> action) =>
			_sqliteAsyncConnectionBuffer.UsingDbAsync(action);
		
		#endregion
	}
}
