/*
 * Builds product search requests for a floor heating configuration and lists manifolds for a
 * country, reading both from SQLite. GetProductSearchRequests runs in one UsingDbAsync callback.
 * It loads the country's products plus the global ones, drops global rows that share a name with a
 * country row, then checks each product's input translation rows against the ConfigurationDto.
 * Every matching row adds its attributes, and a product with at least one attribute becomes a
 * request whose Amount comes from the product's quantity rule. GetManifolds is a single filtered
 * query.
 */
using BrateVik.Core.Data;
using BrateVik.Core.RENVIVEX.Models;
using BrateVik.Core.RENVIVEX.Models.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrateVik.Core.RENVIVEX
{
    public class DCSFHCProvider : IDCSFHCProvider
    {
        #region Fields

        /// <summary>
        /// All queries go through this buffer via UsingDbAsync; it is set once in the constructor.
        /// </summary>
        private readonly SQLiteAsyncConnectionBuffer sqliteAsyncConnectionBuffer;

        /// <summary>
        /// CountryIso marking a product row that applies to every country; it is already uppercase,
        /// so it compares equal to the normalized ProductModel.CountryIso.
        /// </summary>
        private readonly string globalIso = "*";

        // The threshold number for maximum amount of heating circuits per controller
        private const int MAIN_CONTROLLER_THRESHOLD = 15;

        #endregion Fields

        public DCSFHCProvider(ISQLiteDataProvider dbDataProvider)
        {
            // The GetAsyncDbConnection method group is passed without being called, so the buffer
            // decides when to obtain a connection.
            sqliteAsyncConnectionBuffer = new SQLiteAsyncConnectionBuffer(dbDataProvider.GetAsyncDbConnection);
        }

        #region Public Methods

        public Task<ProductSearchRequestModel[]> GetProductSearchRequests(string countryIso, ConfigurationDto config)
            => UsingDbAsync(db => DoGetProductSearchRequests(db, countryIso, config));

        public Task<ManifoldModel[]> GetManifolds(string countryIso)
        {
            // Trimmed and uppercased so " dk" matches "DK"; a null countryIso throws here, before
            // any database access. No global "*" fallback is queried for manifolds.
            countryIso = countryIso.Trim().ToUpper();

            return UsingDbAsync(async db =>
            {
                var manifoldArray = await db.Table<ManifoldModel>().Where(x => x.CountryIso == countryIso).ToArrayAsync();

                return manifoldArray;
            });
        }

        #endregion Public Methods

        #region Private Methods

        private async Task<ProductSearchRequestModel[]> DoGetProductSearchRequests(SQLite.SQLiteAsyncConnection db, string countryIso, ConfigurationDto config)
        {
            // find products based on countryIso and globalIso code
            var productArray = await GetProductsBasedOnCountry(db, countryIso);

            // get product codes based on search input value
            var productCodeList = await BuildProductSearchRequests(db, productArray, config);

            return productCodeList;
        }

        private async Task<ProductModel[]> GetProductsBasedOnCountry(SQLite.SQLiteAsyncConnection db, string countryIso)
        {
            countryIso = countryIso.Trim().ToUpper();

            var productList = await db.Table<ProductModel>().Where(p => p.CountryIso == countryIso || p.CountryIso == globalIso).ToListAsync();

            // if results contain country-specific output as well as global output, filter out any duplicates
            var countrySpecificProductNameArray = productList.Where(p => p.CountryIso == countryIso).Select(p => p.Name).ToArray();

            // With no country-specific rows, every global row is kept unchanged.
            if (countrySpecificProductNameArray.Any())
            {
                // A row is dropped only when it is global and its name is also a country row's
                // name. Example: DK rows {"thermostat"} and "*" rows {"thermostat", "sensor"}
                // leave DK "thermostat" and "*" "sensor".
                productList = productList.Where(p => !countrySpecificProductNameArray.Contains(p.Name) || p.CountryIso != globalIso).ToList();
            }
            return productList.ToArray();
        }

        private async Task<ProductSearchRequestModel[]> BuildProductSearchRequests(SQLite.SQLiteAsyncConnection db, ProductModel[] productArray, ConfigurationDto config)
        {
            // Ids are collected first so the translations for all products come back in one query
            // instead of one per product.
            var productIdArray = productArray.Select(p => p.Id).ToArray();

            // Get input based on product list
            var inputTranslationArray = await db.Table<InputTranslationModel>().Where(i => Enumerable.Contains(productIdArray, i.ProductId)).ToArrayAsync();

            // Products with no matching input are left out, so the result can be shorter than
            // productArray or empty.
            var searchRequestList = new List<ProductSearchRequestModel>();

            foreach (var product in productArray)
            {
                var currentSearchRequest = new ProductSearchRequestModel();
                var attributeList = new List<AttributeModel>();

                // A row matches when GetInputValue equals its InputValue, both trimmed and
                // lowercased, or when its InputName is Null, which matches any configuration; a
                // null config string also equals a null InputValue.
                var productInputArray = inputTranslationArray.Where(i => i.ProductId == product.Id).ToArray();

                // For each product, loop through all its input requirements
                foreach (var inputTranslation in productInputArray)
                {
                    // find input value based on input name from ConfigurationDto
                    var inputValue = GetInputValue(inputTranslation.InputName, config);

                    // compare the found input value with the inputValue requirement for that product
                    if (inputValue == inputTranslation.InputValue || inputTranslation.InputName == InputTranslationModel.InputNames.Null)
                    {   
                        // find all the attribute values (string) based on the comma seperated ids
                        var attributeIdArray = inputTranslation.AttributeIds.Split(',').Select(id => int.Parse(id)).ToArray();

                        // get the full attribute row (name/value) for each id found
                        var attributeArray = await db.Table<AttributeModel>().Where(a => Enumerable.Contains(attributeIdArray, a.Id)).ToArrayAsync();
                        // Attributes from all matching rows are added without de-duplication, so
                        // an id listed by two rows appears twice. Ids come from int.Parse over the
                        // comma-separated pieces: "3,7" gives 3 and 7, and an empty or non-numeric
                        // piece throws FormatException.
                        attributeList.AddRange(attributeArray);
                    }
                }

                if (attributeList.Any()) // This product needs to be returned, as one or more inputs matched
                {
                    currentSearchRequest.Attributes = attributeList.ToArray();

                    // Amount is computed only for returned products, from that product's own
                    // QuantityCalculation.
                    currentSearchRequest.Amount = CalculateProductAmount(product.QuantityCalculation, config);

                    searchRequestList.Add(currentSearchRequest);
                }
            }

            return searchRequestList.ToArray();
        }

        /// <summary>
        /// Maps an input name to its ConfigurationDto field, trimmed and lowercased like
        /// InputTranslationModel.InputValue so the equality check is case-insensitive. A null
        /// string field yields null.
        /// </summary>
        private string GetInputValue(InputTranslationModel.InputNames inputName, ConfigurationDto input)
        {
            switch (inputName)
            {
                case InputTranslationModel.InputNames.ConnectionType:
                    return input.ConnectionType?.Trim().ToLower();

                case InputTranslationModel.InputNames.TypeOfThermostat:
                    return input.ThermostatType?.Trim().ToLower();

                case InputTranslationModel.InputNames.FlushOrWallMounted:
                    return input.WiredThermostatMount?.Trim().ToLower();

                case InputTranslationModel.InputNames.SystemType:
                    return input.SystemType?.Trim().ToLower();

                case InputTranslationModel.InputNames.SmartphoneConnection:
                    // bool.ToString gives "True" or "False", so boolean inputs compare as "true"
                    // or "false".
                    return input.SmartphoneConnection.ToString().ToLower();

                case InputTranslationModel.InputNames.AutomaticOrDemandedTemp:
                    return input.AutomaticOrDemandedTemp.ToString().ToLower();

                case InputTranslationModel.InputNames.SupplyVoltage:
                    return input.SupplyVoltage?.Trim().ToLower();

                case InputTranslationModel.InputNames.ReuseExistingActuators:
                    return input.ReuseExistingActuators.ToString().ToLower();

                case InputTranslationModel.InputNames.ExistingManifold:
                    return input.ExistingManifold?.Trim().ToLower();

                case InputTranslationModel.InputNames.ActuatorAdapterType:
                    return input.ScrewThreadFlange?.Trim().ToLower();

                case InputTranslationModel.InputNames.SilhouetteType:
                    return input.SelectedFlangeSilhouette?.Trim().ToLower();

                case InputTranslationModel.InputNames.ThreadDiameter:
                    return input.ThreadDiameter?.Trim().ToLower();

                case InputTranslationModel.InputNames.ThreadType:
                    return input.InternalOrExternal?.Trim().ToLower();

                case InputTranslationModel.InputNames.ValveOpeningDiameter:
                    return input.ValveOpening?.Trim().ToLower();

                default:
                    return string.Empty;
            }
        }

        private int CalculateProductAmount(ProductModel.QuantityCalculations calculation, ConfigurationDto config)
        {
            switch (calculation)
            {
                // One thermostat-display per experted (reduces thermostats by the amount of floor sensor rooms)
                case ProductModel.QuantityCalculations.Displays:
                    // Example: 5 thermostats and 2 floor sensor rooms give 3 displays.
                    return config.ThermostatAmount - config.FloorSensorRooms;

                // One floor sensor per room with floor sensor enabled
                case ProductModel.QuantityCalculations.FloorSensors:
                    return config.FloorSensorRooms;

                // One thermostat per expected amount
                case ProductModel.QuantityCalculations.Thermostats:
                    return config.ThermostatAmount;

                // One manifold per manifold in set amount (reduces one if Automatic or Demanded temperature is chosen)
                case ProductModel.QuantityCalculations.Manifolds:
                    // FloorHeatingManifolds has one entry per manifold: {6, 8, 4} gives 3, or 2
                    // when AutomaticOrDemandedTemp is set. The array must be non-null here and in
                    // the next two cases.
                    return config.AutomaticOrDemandedTemp ? config.FloorHeatingManifolds.Length - 1 : config.FloorHeatingManifolds.Length;

                // As many circuits as the sum of all manifolds
                case ProductModel.QuantityCalculations.Circuits:
                    // Each entry is a circuit count, so {6, 8, 4} gives 18.
                    return config.FloorHeatingManifolds.Sum();

                // one conversion module per 15 (+1) circuits
                case ProductModel.QuantityCalculations.ConversionModules:
                    // Integer ceiling of circuits / 15 for positive sums: 15 circuits give 14/15 +
                    // 1 = 1, 16 give 2, 31 give 3. A sum of 0 also gives 1, since -1/15 truncates
                    // to 0 in C#.
                    return (config.FloorHeatingManifolds.Sum() - 1) / MAIN_CONTROLLER_THRESHOLD + 1;

                case ProductModel.QuantityCalculations.SignalRepeaters:
                    return config.RepeaterAmount;

                case ProductModel.QuantityCalculations.One:
                    return 1;

                default:
                    // Unlisted values get one, the same as QuantityCalculations.One.
                    return 1;
            }
        }

        private Task<TResult> UsingDbAsync<TResult>(Func<SQLite.SQLiteAsyncConnection, Task<TResult>> action)
        => sqliteAsyncConnectionBuffer.UsingDbAsync(action);

        #endregion Private Methods
    }
}
