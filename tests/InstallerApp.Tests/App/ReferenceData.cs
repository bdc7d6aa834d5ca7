/*
 * Builds small SQLite reference files with sqlite-net, as the services server hands them out. Each
 * Write method first deletes any existing file at the path, then creates one table per model type
 * and inserts that type's rows. The keys and numbers written here are the ones the local-data
 * tests assert on.
 */
using System.IO;
using BrateVik.Core.EW.Models;
using BrateVik.Core.FHH.Models;
using SQLite;

namespace InstallerApp.Tests.App
{
    /// <summary>Small reference data files, as the services server hands them out.</summary>
    internal static class ReferenceData
    {
        /// <summary>fhh.db: countries "global" and "dk", manifold "fhf", pipe types, floorings "tile" and "wood".</summary>
        public static void WriteFhh(string path, bool withPresettings = true)
        {
            // New deletes the old file, so a rewrite during a test replaces all the data rather
            // than adding to it.
            using var db = New(path);
            // "global" is the row that countries without a row of their own fall back to.
            Add(db, new CountryModel { Id = 1, ISOCode = "global", BathroomHeatLossOffset = 2 },
                    new CountryModel { Id = 2, ISOCode = "dk", BathroomHeatLossOffset = 4 });
            Add(db, new HeatLossValueModel { Id = 1, CountryId = 1, HeatLoss = 80 },
                    new HeatLossValueModel { Id = 2, CountryId = 2, HeatLoss = 70 });
            Add(db, new ManifoldModel { Id = 1, Type = "FHF", Key = "fhf", HasFlowMeter = true, MaxConnections = 12 });
            Add(db, new PipeTypeModel { Id = 1, Type = "PE-X 16x2", Key = "pe-x-16x2", MaxRecommendedLength = 120 },
                    new PipeTypeModel { Id = 2, Type = "PE-X 20x2", Key = "pe-x-20x2" });
            Add(db, new FlooringTypeModel { Id = 1, Type = "Tile", Key = "tile", ThermalConductivity = 1.0 },
                    new FlooringTypeModel { Id = 2, Type = "Wood", Key = "wood", ThermalConductivity = 0.13 });
            Add(db, new FlooringPipeSizeFactorModel { Id = 1, PipeCenterDistance = 0.3, FlooringFactor = 1.2 });
            // With withPresettings false an empty array is passed. Add still creates the table,
            // which stays empty.
            Add(db, withPresettings ? new[] { new PresettingModel { Id = 1, Presetting = "N", Kv = 0.9 } } : new PresettingModel[0]);
            // Each correction is tied to one pipe type, so a report for pe-x-16x2 sees only the
            // 0.5 row.
            Add(db, new KvCorrectionModel { Id = 1, PipeTypeId = 1, Flow = 10, CorrectionValue = 0.5 },
                    new KvCorrectionModel { Id = 2, PipeTypeId = 2, Flow = 10, CorrectionValue = 0.7 });
            Add(db, new PipeDistanceFactorModel { Id = 1, FlooringInsulation = 0.05, PipeDistanceFactor = 1.05 });
        }

        /// <summary>hhw.db: categories of "dk", default categories in the configurations.</summary>
        public static void WriteHhw(string path)
        {
            using var db = New(path);
            // The "cables" configuration has no DefaultCategory, so only "cat-mats" can appear as
            // a default category.
            Add(db, new ConfigurationModel { Id = 1, ProductLine = "mats", DefaultCategory = "cat-mats" },
                    new ConfigurationModel { Id = 2, ProductLine = "cables" });
            Add(db, new CountryCategoryModel { Id = 1, CountryISO = "dk", CategoryId = "cat-dk", ProductType = "mat" });
            Add(db, new ProductFieldModel { Id = 1, PthMdmPath = "/mats", ShowSerialNumber = true });
            Add(db, new SuggestedCategoryModel { Id = 1, FromCategory = "cat-mats", ToCategory = "cat-cables" });
        }

        /// <summary>
        /// Creates the folder if needed and removes any earlier file, then opens a connection,
        /// which creates a new empty database.
        /// </summary>
        private static SQLiteConnection New(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Delete(path);
            return new SQLiteConnection(path);
        }

        /// <summary>
        /// The table is created before inserting, so even zero rows leave an existing but empty
        /// table.
        /// </summary>
        private static void Add<T>(SQLiteConnection db, params T[] rows) where T : new()
        {
            db.CreateTable<T>();
            db.InsertAll(rows);
        }
    }
}
