/*
 * Checks that the app turns an old database of version 13, 32, 38 or 39 into JSON clients with
 * their projects, and brings the migrated copy to user_version 40. Each test builds the old file
 * with LegacyDbBuilder inside AppRun's beforeStart, so it exists before the app starts, and no
 * services server is run. Requests go through the page with Page, which answers { status, data },
 * or through Call, which throws on errors. Results are checked both in the JSON answer and,
 * through LegacyDbBuilder.Migrated, in the migrated SQLite copy. The JSON backup is written in the
 * background, so the test polls until it can read it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace InstallerApp.Tests.App
{
    /// <summary>
    /// The old app's database, placed in the device's databases folder, moved into clients and projects
    /// by the projects handler's legacy routes.
    /// </summary>
    [Collection("App")]
    public class LegacyMigrationTests
    {
        /// <summary>
        /// Client39 passes its values in this column order, and client_id 1 is the id every project
        /// row here refers to.
        /// </summary>
        private const string ClientColumns39 = "client_id, full_name, street_name, street_number, city, post_code, country, phone, email, company, added";
        /// <summary>
        /// After the address columns come is_radiator_system, then flow temperature, return
        /// temperature, differential pressure and total flow, in that order.
        /// </summary>
        private const string RadiatorProject39 = "project_id, client_id, name, street_name, street_number, city, post_code, country, is_radiator_system, radiator_flow_temperature, radiator_return_temperature, radiator_differential_pressure, radiator_total_flow";
        /// <summary>
        /// After is_floor_heating_system come manifold type, pipe type, temperature difference,
        /// target temperature, pipe centre distance and concrete thickness. For example, the values
        /// 5, 21, 150.5 and 40 are expected back as temperatureDifference 5.0, roomTemperature
        /// 21.0, pipeCenterDistance 150.5 and concreteLayerThickness 40.0.
        /// </summary>
        private const string FloorProject39 = "project_id, client_id, name, street_name, street_number, city, post_code, country, is_floor_heating_system, floor_heating_manifold_type, floor_heating_pipe_type, floor_heating_temperature_difference, floor_heating_target_temperature, floor_heating_pipe_center_distance, floor_heating_concrete_thickness";
        /// <summary>
        /// Room size, heat loss, flooring height and supply pipe length are expected back as area,
        /// heatLoss, flooringHeight and feedPipeDistance; for example, 12, 800, 20 and 5 become
        /// 12.0, 800.0, 20.0 and 5.0.
        /// </summary>
        private const string FloorRoom39 = "room_id, project_id, name, floor_heating_room_type, floor_heating_floor_type, floor_heating_room_size, floor_heating_heat_loss, floor_heating_flooring_height, floor_heating_supply_pipe_length, floor_heating_circuits_sizes";
        /// <summary>
        /// radiator_id is left out, so AUTOINCREMENT numbers the radiators in the order they are
        /// inserted.
        /// </summary>
        private const string Radiator39 = "room_id, type, width, height, special_dimension, valve, valve_variant, valve_sensor, created_in_region, presetting";

        [Fact]
        public void IsMigrationRequired_TrueWithLegacyClients()
        {
            // Sample39 inserts one client, so the old file holds a client to migrate.
            using var run = Start(39, Sample39);

            Json("{ status: 200, data: true }", run.Page("get", "http://projects/is-migration-required"));
        }

        [Fact]
        public void IsMigrationRequired_WithoutOldDbOrWithoutClients_StoresDoneFlagAndAnswersFalse()
        {
            // null means no old file at all, because Start skips the builder. 39 with no fill
            // means the version-39 tables exist but hold no clients.
            foreach (var version in new int?[] { null, 39 })
            {
                // Each pass starts its own run, with a new device folder, and disposes it at the
                // end of the pass.
                using var run = Start(version);

                Assert.False(run.Call("get", "http://projects/is-migration-required").Value<bool>());
                // The done flag is read back through the store route, and it must hold 1 after the
                // answer false.
                Assert.Equal(1, run.Call("get", "store://projects/get?key=legacy-migration-target").Value<int>());
            }
        }

        [Fact]
        public void GetLegacyData_AnswersCamelCaseClientsWithBothProjectKinds_AndWritesBackupBesideMigratedDb()
        {
            using var run = Start(39, Sample39);

            var data = LegacyData(run);

            // Assert.Equal on the list of property names also checks their order.
            var client = (JObject)Assert.Single(data);
            Assert.Equal(new[] { "id", "firstName", "projects", "billingAddress", "created" }, client.Properties().Select(p => p.Name));
            Assert.Equal("Cia Lund", (string)client["firstName"]);
            // "2021-03-04 05:06:07" read as UTC is 1614834367000 ms. AppRun sets the time zone to
            // Europe/Copenhagen, which in March is one hour ahead of UTC, so reading the text as
            // local time would give 1614830767000 and fail this check.
            Assert.Equal(Epoch("2021-03-04 05:06:07"), (long)client["created"]);
            Assert.Equal("Lund AB", (string)client["billingAddress"]["companyName"]);
            // Projects are expected in the order of their version-39 rows: index 0 is the radiator
            // project with id 1, and index 1 is the floor heating project with id 2.
            var radiators = client["projects"][0]["toolData"];
            // The radiator type PANEL is expected back in lower case as radiatorKey "panel".
            Assert.Equal("rpt", (string)radiators["toolType"]);
            Assert.Equal("panel", (string)radiators["data"]["rPTRooms"][0]["radiators"][0]["radiatorKey"]);
            var floor = client["projects"][1]["toolData"];
            // A floor heating project lists its rooms under fHHRooms, where a radiator project
            // uses rPTRooms.
            Assert.Equal("fhh", (string)floor["toolType"]);
            Assert.Equal("Bath", (string)floor["data"]["fHHRooms"][0]["name"]);
            // The backup written in the background must hold the same JSON as the answer.
            Assert.True(JToken.DeepEquals(data, Backup(run)));
        }

        [Fact]
        public void MigrationDidComplete_ThenMigrationIsNotRequired()
        {
            using var run = Start(39, Sample39);

            // The migration-did-complete route answers true when posted.
            Assert.True(run.Call("post", "http://projects/migration-did-complete").Value<bool>());

            // After that post the answer is false, even though the old file still holds its
            // client.
            Assert.False(run.Call("get", "http://projects/is-migration-required").Value<bool>());
        }

        [Fact]
        public void ShareLegacyDb_SharesBothDbFilesAndTheBackup()
        {
            using var run = Start(39, Sample39);
            // Calling get-legacy-data first creates the migrated copy and starts the backup write.
            LegacyData(run);
            // Waiting for the backup means all three files exist before the share request is made.
            Backup(run);

            Assert.Equal(200, run.Page("get", "http://projects/share-legacy-db").Value<int>("status"));

            var db = LegacyDbBuilder.PathIn(run.DeviceDir);
            var migrated = LegacyDbBuilder.MigratedPathIn(run.DeviceDir);
            // The three files are the old database, the migrated copy, and the backup, which is
            // the migrated copy's path with ".json" appended.
            foreach (var file in new[] { db, migrated, migrated + ".json" })
            {
                // The Share stub prints each path with its byte length, so the expected line is
                // built from the file's current size.
                Assert.Contains($"SHARE {file} ({new FileInfo(file).Length} bytes)", run.Output.ToString());
            }
        }

        [Fact]
        public void ReportMigrationError_LogsAnErrorNamingBothFiles()
        {
            // The error log is written to standard error, so standard error is swapped for a
            // StringWriter during the run.
            var error = new StringWriter();
            var consoleError = Console.Error;
            Console.SetError(error);
            try
            {
                using var run = Start(39, Sample39);

                Assert.Equal(200, run.Page("post", "http://projects/report-migration-error").Value<int>("status"));

                // Single fails the test if no line starts with this text or if more than one does.
                var line = error.ToString().Split('\n').Single(l => l.StartsWith("ERROR Legacy migration failed"));
                Assert.Contains(LegacyDbBuilder.PathIn(run.DeviceDir), line);
                Assert.Contains(LegacyDbBuilder.MigratedPathIn(run.DeviceDir), line);
            }
            finally
            {
                // Restored in finally, so standard error is reset even when an assertion fails.
                // The run has already been disposed by its using, inside the try.
                Console.SetError(consoleError);
            }
        }

        [Fact]
        public void Before14_ReachesVersion40_StructureBecomesProject_AddressMovesToStreetName_RadiatorIdsBecomeNames()
        {
            // Version-13 radiators name their valve size, sensor and radiator type by id, and
            // carry three sizes, size_x, size_y and size_z.
            const string radiator = "id_radiator, id_room, id_valve_size, id_sensor, id_radiator_type, size_x, size_y, size_z";
            using var run = Start(13, db => db
                .Row("client", "id_client, full_name, address, city, post_code, phone, email, added", 1, "Anna Berg", "Storgatan 12", "Lund", "22100", "+46 70 123", "anna@example.com", "2019-05-01 10:00:00")
                .Row("structure", "id_structure, id_client, name, address, city, post_code, added", 1, 1, "Villa", "Kyrkvägen 3", "Malmö", "21100", "2019-05-02 10:00:00")
                .Row("room", "id_room, id_structure, identifier_number, name, size_x, size_y, size_z, added", 1, 1, 1, "Kitchen", 4, 3, 2.5, "2019-05-02 11:00:00")
                .Row("radiator", radiator, 1, 1, 2, 1, 1, 600, 800, 2)
                .Row("radiator", radiator, 2, 1, 13, 14, 2, 500, 400, 100)
                .Row("radiator", radiator, 3, 1, 11, 5, 3, 1200, 500, null));

            var client = Assert.Single(LegacyData(run));

            // Only the client's added text is used for created, read as UTC.
            Assert.Equal(Epoch("2019-05-01 10:00:00"), (long)client["created"]);
            // The single old address column goes whole into street, leaving houseNumber empty. The
            // one phone fills both phone numbers, and the missing company and country become empty
            // strings. Without removes the generated id before the comparison.
            Json("{ companyName: '', street: 'Storgatan 12', houseNumber: '', city: 'Lund', zip: '22100', emailAddress: 'anna@example.com', phoneNumber: '+46 70 123', mobilePhoneNumber: '+46 70 123', country: '' }",
                Without(client["billingAddress"], "id"));
            var project = client["projects"].Single();
            Assert.Equal("Villa", (string)project["name"]);
            Assert.Equal(Epoch("2019-05-02 10:00:00"), (long)project["created"]);
            // The structure's own address becomes the project's buildingAddress in the same way.
            Json("{ street: 'Kyrkvägen 3', houseNumber: '', city: 'Malmö', zip: '21100', country: '' }", Without(project["buildingAddress"], "id"));
            var tool = project["toolData"]; // MIGRATION_14 makes every old project a radiator project
            Assert.Equal("rpt", (string)tool["toolType"]);
            var room = Assert.Single(tool["data"]["rPTRooms"]);
            Assert.Equal("Kitchen", (string)room["name"]);
            // Radiator type ids 1, 2 and 3, on rows inserted in that order, are expected as panel,
            // column and towel.
            Assert.Equal(new[] { "panel", "column", "towel" }, room["radiators"].Select(r => (string)r["radiatorKey"]));

            var dir = run.DeviceDir;
            // The migrated copy must end at 40, at the end of the chain of migrations that starts
            // from 13.
            Assert.Equal(40, LegacyDbBuilder.Migrated<int>(dir, "PRAGMA user_version"));
            // In LIKE, "_" matches any single character, so '%_tmp' matches any name that ends in
            // "tmp" after at least one other character.
            Assert.Equal(0, LegacyDbBuilder.Migrated<int>(dir, "SELECT count(*) FROM sqlite_master WHERE name IN ('structure', 'valve_size', 'radiator_type') OR name LIKE '%_tmp'"));
            // The room keeps id 1, now under project_id 1, and its added text stays unchanged.
            // With no separator argument group_concat would use a comma, but there is only one
            // room here.
            Assert.Equal("1|1|Kitchen|2019-05-02 11:00:00", LegacyDbBuilder.Migrated<string>(dir, "SELECT group_concat(room_id || '|' || project_id || '|' || name || '|' || added) FROM room"));
            // Radiators are read in radiator_id order and joined with ';'. IFNULL shows a NULL
            // special_dimension as '-', as expected for the third radiator, whose size_z was null.
            // The first radiator's sizes 600 and 800 are expected as height 600 and width 800.
            Assert.Equal("PANEL|800|600|11|RA-N|DN_15|RA2000|en|1;COLUMN|400|500|100|RLV-KDV|WITH_RA_N_BIV|MANUAL|en|1;TOWEL|500|1200|-|RA-U|DN_11|CONNECT|en|1",
                LegacyDbBuilder.Migrated<string>(dir, "SELECT group_concat(type || '|' || width || '|' || height || '|' || IFNULL(special_dimension, '-') || '|' || valve || '|' || valve_variant || '|' || valve_sensor || '|' || created_in_region || '|' || presetting, ';') FROM (SELECT * FROM radiator WHERE room_id = 1 ORDER BY radiator_id)"));
        }

        [Fact]
        public void Version38_ReachesVersion40_WithRadiatorAndFloorHeatingProjects_ManifoldsAndTriggersDropped()
        {
            // total_emissions is not in this list, so these project rows keep its default of 0.
            const string project = "id_structure, id_client, street_name, street_number, city, post_code, country, use_clients_address, name, use_clients_name, is_radiator_system, flow_temperature, return_temperature, differential_pressure, total_flow, is_floor_heating_system, added";
            // Project 10 uses the client's address and name and is a radiator system. Project 11
            // is a floor heating system only. Project 12 has both flags set. Room 100 carries
            // total_emissions 800, and its radiator has flow 12.
            using var run = Start(38, db => db
                .Row("client", "id_client, full_name, street_name, street_number, city, post_code, phone, email, added, company, country", 1, "Bo Ek", "Ringvägen", "7", "Uppsala", "75300", "018 55", "bo@example.com", "2020-02-03 04:05:06", "Ek AB", "SE")
                .Row("project", project, 10, 1, "Ringvägen", "7", "Uppsala", "75300", null, 1, "Bo Ek", 1, 1, 55, 45, 10, 120.5, 0, "2020-02-04 00:00:00")
                .Row("project", project, 11, 1, "Åsgatan", "2B", "Gävle", "80200", "SE", 0, "Stuga", 0, 0, null, null, null, 0, 1, "2020-02-05 00:00:00")
                .Row("project", project, 12, 1, "Åsgatan", "4", "Gävle", "80200", "SE", 0, "Both", 0, 1, 60, 40, 5, 0, 1, "2020-02-06 00:00:00")
                .Row("project_manifolds", "id_structure, manifold_type", 11, "SSM")
                .Row("manifold_circuits", "id_structure, length", 11, 40)
                .Row("room", "id_room, id_structure, identifier_number, name, total_emissions", 100, 10, 1, "Hall", 800)
                .Row("room", "id_room, id_structure, identifier_number, name", 101, 11, 1, "Bath")
                .Row("radiator", "id_radiator, id_room, type, width, height, special_dimension, valve, valve_variant, valve_sensor, created_in_region, flow, emissions, presetting", 1000, 100, "PANEL", 600, 500, 22, "RA-N", "DN_10", "RA2000", "se", 12, 800, "3"));

            var client = Assert.Single(LegacyData(run));

            Assert.Equal("Ek AB", (string)client["billingAddress"]["companyName"]);
            var projects = client["projects"];
            Assert.Equal(new[] { "Bo Ek", "Stuga", "Both" }, projects.Select(p => (string)p["name"]));
            // Project 10 has use_clients_address 1, so it is expected to have no buildingAddress
            // and hasDifferentAddress false.
            Assert.Null(projects[0]["buildingAddress"]);
            Assert.False((bool)projects[0]["hasDifferentAddress"]);
            Assert.True((bool)projects[0]["useClientsName"]);
            var radiatorSystem = projects[0]["toolData"];
            Assert.Equal("rpt", (string)radiatorSystem["toolType"]);
            // The REAL values 55, 45, 10 and 120.5 are expected as 55.0, 45.0, 10.0 and 120.5,
            // because Json compares the formatted text.
            Json("{ flowTemp: 55.0, returnTemp: 45.0, differentialPressure: 10.0, totalFlow: 120.5 }", Without(radiatorSystem["data"], "id", "rPTRooms"));
            var room = radiatorSystem["data"]["rPTRooms"].Single();
            Assert.Equal("Hall", (string)room["name"]);
            // The radiator's old row values are RA-N, DN_10, RA2000, region "se", sizes 600, 500
            // and 22, and presetting "3". Those values are expected to give exactly these keys.
            Json("{ valveKey: 'ra-n', variantKey: 'dn-10-(3-8-)', sensorKey: 'ra-2000', sensorMediaKey: 'gas', radiatorKey: 'panel', presetting: '3', radiatorWidthDimension: 600, radiatorHeightDimension: 500, radiatorTypeDimension: 22 }",
                Without(room["radiators"].Single(), "id"));
            Assert.Equal("fhh", (string)projects[1]["toolData"]["toolType"]);
            Assert.Equal("Bath", (string)projects[1]["toolData"]["data"]["fHHRooms"].Single()["name"]);
            Assert.Null(projects[1]["toolData"]["data"]["manifoldKey"]); // MIGRATION_39 carries no floor heating detail
            // Project 12 has both flags set, and the test expects it to become a radiator project.
            Assert.Equal("rpt", (string)projects[2]["toolData"]["toolType"]);

            var dir = run.DeviceDir;
            Assert.Equal(40, LegacyDbBuilder.Migrated<int>(dir, "PRAGMA user_version"));
            // Both manifold tables and the version-38 trigger must be gone, as well as any
            // leftover table ending in tmp.
            Assert.Equal(0, LegacyDbBuilder.Migrated<int>(dir, "SELECT count(*) FROM sqlite_master WHERE name IN ('project_manifolds', 'manifold_circuits', 'flow_emission_sum_room') OR name LIKE '%_tmp'"));
            // After migration, project 12 is expected to keep only its radiator flag.
            Assert.Equal(0, LegacyDbBuilder.Migrated<int>(dir, "SELECT is_floor_heating_system FROM project WHERE project_id = 12"));
            // Room 100's radiator_total_flow of 12.0 comes from the version-38 trigger, which
            // added radiator 1000's flow of 12 to total_flow when the row was inserted. Its 800.0
            // comes from the room's own total_emissions. Room 101 keeps the defaults, 0.0 and 0.0.
            Assert.Equal("100|10|12.0|800.0;101|11|0.0|0.0", LegacyDbBuilder.Migrated<string>(dir, "SELECT group_concat(room_id || '|' || project_id || '|' || radiator_total_flow || '|' || radiator_total_emissions, ';') FROM room"));
        }

        [Fact]
        public void Version32_NotNullCountryWithoutUseClientsColumns_ReachesVersion40()
        {
            // The constructor wrote 38. This replaces project with one that has NOT NULL country
            // and no use_clients columns, then sets the version back to 32. The client row leaves
            // out email, company and country, so they are NULL.
            using var run = Start(38, db => db
                .Sql("DROP TABLE project")
                .Sql("CREATE TABLE project(id_structure INTEGER PRIMARY KEY NOT NULL, id_client INTEGER NOT NULL, street_name TEXT NOT NULL, street_number TEXT NOT NULL, city TEXT NOT NULL, post_code TEXT NOT NULL, country TEXT NOT NULL, name TEXT NOT NULL, is_radiator_system INTEGER NOT NULL DEFAULT 0, flow_temperature REAL, return_temperature REAL, differential_pressure REAL, total_flow REAL NOT NULL DEFAULT 0, total_emissions REAL NOT NULL DEFAULT 0, is_floor_heating_system INTEGER NOT NULL DEFAULT 0, floor_heating_flow_temperature REAL, floor_heating_return_temperature REAL, added TIMESTAMP DEFAULT CURRENT_TIMESTAMP)")
                .Sql("PRAGMA user_version = 32")
                .Row("client", "id_client, full_name, street_name, street_number, city, post_code, phone", 1, "Eva Ek", "Ringvägen", "7", "Uppsala", "75300", "018 55")
                .Row("project", "id_structure, id_client, street_name, street_number, city, post_code, country, name, is_radiator_system", 10, 1, "Åsgatan", "2", "Gävle", "80200", "SE", "Villa", 1));

            Assert.Equal("Villa", (string)Assert.Single(LegacyData(run))["projects"].Single()["name"]);
            Assert.Equal(40, LegacyDbBuilder.Migrated<int>(run.DeviceDir, "PRAGMA user_version"));
        }

        [Fact]
        public void RadiatorMappings_TypeValveVariantSensorAndSpecialDimension()
        {
            // Expected is
            // radiatorKey|valveKey|variantKey|sensorKey|radiatorTypeDimension|radiatorDepthDimension,
            // with "" for a missing value. PANEL with 22 gives a type dimension, while COLUMN with
            // 120 gives a depth instead. Lower-case "panel" is expected as column, and the unknown
            // valve XYZ is expected as ra-dv with no variant.
            var cases = new (string Type, int? Dimension, string Valve, string Variant, string Sensor, string Expected)[]
            {
                ("PANEL", 22, "RA-DV", "DN_10", "RA2000", "panel|ra-dv|dn-10-(3-8-)|ra-2000|22|"),
                ("COLUMN", 120, "ra_in", "DN_15", "MANUAL", "column|ra-in|dn-15-(1-2-)|manual||120"),
                ("TOWEL", 5, "RA N", "DN_20", "ECO", "towel|ra-n|dn-20-(3-4-)|dorrevia-eco™-bluetooth||"),
                ("panel", 7, "RA-U", "DN_25", "RAE", "column|ra-u-11-step|dn-25-(1-)|rae||7"),
                ("COLUMN", null, "RAS-B2", "WITH_RA_N_BIV", "RAEK", "column|ras-b2|ra-n-built-in-valve|rae||"),
                ("COLUMN", null, "RA-UN", "WITH_RA_U_BIV", "RAW", "column|ra-un|ra-u-built-in-valve|raw||"),
                ("COLUMN", null, "VHS-DV", "WITH_NON_DORREVIA_BIV", "RTW", "column|vhs-dv|non-dorrevia-built-in-valve|rtw||"),
                ("COLUMN", null, "RLV-KDV", "", "RAX", "column|rlv-kdv||rax||"),
                ("COLUMN", null, "XYZ", "DN_32", "TWA", "column|ra-dv||twa||"),
                ("COLUMN", null, "RA-N", "DN_10", "CONNECT", "column|ra-n|dn-10-(3-8-)|dorrevia-link™-connect||"),
                ("COLUMN", null, "RA-N", "DN_10", "RASC", "column|ra-n|dn-10-(3-8-)|ras-c||"),
                ("COLUMN", null, "RA-N", "DN_10", "RASCK", "column|ra-n|dn-10-(3-8-)|ras-c||"),
                ("COLUMN", null, "RA-N", "DN_10", "ras-c2", "column|ra-n|dn-10-(3-8-)|ras-c2||"),
                ("COLUMN", null, "RA-N", "DN_10", "RAS_D2", "column|ra-n|dn-10-(3-8-)|ras-d2||"),
                ("COLUMN", null, "RA-N", "DN_10", "RA 5000", "column|ra-n|dn-10-(3-8-)|ra-2000||"),
            };
            using var run = Start(39, db =>
            {
                // The client has an empty company. The radiator project has id 1 and a total flow
                // of 0, and its single room, Living, has room_id 1.
                Client39(db, "SE", "")
                    .Row("project", RadiatorProject39, 1, 1, "Rad", "Torget", "1", "Lund", "22200", "SE", 1, 70, 50, 10, 0)
                    .Row("room", "room_id, project_id, name", 1, 1, "Living");
                // Every case becomes one radiator in room 1, with width 600, height 500, region
                // "se" and presetting "1". Insert order follows the cases table, so the n-th
                // radiator answers the n-th case.
                foreach (var c in cases) db.Row("radiator", Radiator39, 1, c.Type, 600, 500, c.Dimension, c.Valve, c.Variant, c.Sensor, "se", "1");
            });

            var radiators = LegacyData(run)[0]["projects"][0]["toolData"]["data"]["rPTRooms"][0]["radiators"];

            // A key that is missing and a key whose value is null both cast to a null string, and
            // both are shown as "".
            Assert.Equal(cases.Select(c => c.Expected), radiators.Select(r => string.Join("|",
                new[] { "radiatorKey", "valveKey", "variantKey", "sensorKey", "radiatorTypeDimension", "radiatorDepthDimension" }.Select(k => (string)r[k] ?? ""))));
            Assert.Equal(40, LegacyDbBuilder.Migrated<int>(run.DeviceDir, "PRAGMA user_version"));
        }

        [Fact]
        public void FloorHeatingAndCountryMappings_ManifoldPipeFloorTypesCircuitsAndCountryCodes()
        {
            // Each tuple gives the project's country, manifold and pipe type, then the expected
            // country|manifoldKey|pipeTypeKey. Countries are expected trimmed and upper-cased,
            // with "uk" becoming "GB". Of the pipe spellings here, only AluPEX16 and AluPEX17 are
            // expected to give alupex keys.
            var projects = new (string Country, string Manifold, string Pipe, string Expected)[]
            {
                ("uk", "FHF", "AluPEX16", "GB|fhf|alupex-16x2"),
                (" se ", "fhf-f", "AluPEX17", "SE|fhf-f|alupex-17x2"),
                ("", "SSM", "alupex16", "|ssm|pex-20x2"),
                ("DE", "ssm f", "PEX", "DE|ssm-f|pex-20x2"),
                ("no", "Other brand", null, "NO|non-dorrevia-manifold|"),
                ("UK", null, null, "GB||"),
            };
            // The circuit text "10, 20,,x,30" is expected as three circuits, C 0 to C 2, with
            // lengths 10, 20 and 30: the empty part and the non-numeric part add no circuit. Floor
            // type "parquet" is expected as tile.
            var rooms = new (string Type, string Floor, string Circuits, string Expected)[]
            {
                ("BATHROOM", "PINE_WOOD", "10, 20,,x,30", "true|pine-wood|C 0:10,C 1:20,C 2:30"),
                ("KITCHEN", "BEECH_OAK", null, "false|beech-oak|"),
                (null, "CARPET_ON_CONCRETE", "", "false|carpet-on-concrete|"),
                (null, "TILE", null, "false|tile|"),
                (null, "parquet", null, "false|tile|"),
                (null, null, null, "false||"),
            };
            using var run = Start(39, db =>
            {
                // The client's country " uk ", with spaces, is expected on the billingAddress as
                // "GB".
                Client39(db, " uk ", "");
                for (var i = 0; i < projects.Length; i++)
                {
                    var p = projects[i];
                    // Project ids run 1 to 6 from the loop index. Each project has only the floor
                    // heating flag set and the same four numbers.
                    db.Row("project", FloorProject39, i + 1, 1, $"FH {i}", "Torget", "1", "Lund", "22200", p.Country, 1, p.Manifold, p.Pipe, 5, 21, 150.5, 40);
                }
                for (var i = 0; i < rooms.Length; i++)
                {
                    var r = rooms[i];
                    // Every room has project_id 1, so the first project's fHHRooms holds all six
                    // rooms, in the same order as the rooms table.
                    db.Row("room", FloorRoom39, i + 1, 1, $"Room {i}", r.Type, r.Floor, 12, 800, 20, 5, r.Circuits);
                }
            });

            var client = LegacyData(run)[0];

            Assert.Equal("GB", (string)client["billingAddress"]["country"]);
            Assert.Equal(projects.Select(p => p.Expected), client["projects"].Select(p => string.Join("|",
                (string)p["buildingAddress"]["country"], (string)p["toolData"]["data"]["manifoldKey"] ?? "", (string)p["toolData"]["data"]["pipeTypeKey"] ?? "")));
            var system = client["projects"][0]["toolData"]["data"];
            Json("{ roomTemperature: 21.0, pipeCenterDistance: 150.5, temperatureDifference: 5.0, concreteLayerThickness: 40.0 }",
                Without(system, "id", "fHHRooms", "manifoldKey", "pipeTypeKey"));
            var fhhRooms = system["fHHRooms"];
            // Each circuit is shown as name:length, for example "C 0:10", and a room with no
            // circuits gives an empty third part.
            Assert.Equal(rooms.Select(r => r.Expected), fhhRooms.Select(r => string.Join("|", (string)r["isBathroom"], (string)r["flooringTypeKey"] ?? "",
                string.Join(",", r["circuits"].Select(c => $"{c["name"]}:{c["length"]}")))));
            Json("{ name: 'Room 0', area: 12.0, heatLoss: 800.0, flooringHeight: 20.0, feedPipeDistance: 5.0 }",
                Without(fhhRooms[0], "id", "circuits", "flooringTypeKey", "isBathroom"));
        }

        /// <summary>
        /// The old file is built in beforeStart, so it exists before Device.Start, and the
        /// builder's using has closed it by then. A null version leaves the device folder without
        /// any old file.
        /// </summary>
        private static AppRun Start(int? version, Action<LegacyDbBuilder> fill = null) =>
            new AppRun(startServer: false, beforeStart: r =>
            {
                if (version == null) return;
                using var db = new LegacyDbBuilder(r.DeviceDir, version.Value);
                fill?.Invoke(db);
            });

        /// <summary>A client with a radiator project and a floor heating project, in the layout of version 39.</summary>
        private static void Sample39(LegacyDbBuilder db) => Client39(db, "SE", "Lund AB")
            .Row("project", RadiatorProject39, 1, 1, "Rad", "Torget", "1", "Lund", "22200", "SE", 1, 70, 50, 10, 0.5)
            .Row("room", "room_id, project_id, name", 1, 1, "Living")
            .Row("radiator", Radiator39, 1, "PANEL", 600, 500, 22, "RA-N", "DN_10", "RA2000", "se", "2")
            .Row("project", FloorProject39, 2, 1, "FH", "Torget", "1", "Lund", "22200", "SE", 1, "SSM", "AluPEX16", 5, 21, 150, 40)
            .Row("room", FloorRoom39, 2, 2, "Bath", "BATHROOM", "TILE", 12, 800, 20, 5, "10,20");

        /// <summary>
        /// Every client row gets the fixed client_id 1 and the added text 2021-03-04 05:06:07,
        /// which the created check depends on.
        /// </summary>
        private static LegacyDbBuilder Client39(LegacyDbBuilder db, string country, string company) =>
            db.Row("client", ClientColumns39, 1, "Cia Lund", "Torget", "1", "Lund", "22200", country, "046 1", "cia@example.com", company, "2021-03-04 05:06:07");

        private static JArray LegacyData(AppRun run)
        {
            // This route only gives a status through Page, which is why it is not sent through
            // Call.
            var answer = run.Page("get", "http://projects/get-legacy-data");
            // The test fails here unless the page answer has status 200; only then is data cast to
            // an array.
            Assert.Equal(200, answer.Value<int>("status"));
            return (JArray)answer["data"];
        }

        /// <summary>The JSON backup, which get-legacy-data writes in the background.</summary>
        private static JToken Backup(AppRun run)
        {
            var path = LegacyDbBuilder.MigratedPathIn(run.DeviceDir) + ".json";
            // Tries up to 101 reads, 50 ms apart, about five seconds in all. While i is below 100,
            // a missing or locked file (IOException, which includes FileNotFoundException) or
            // half-written JSON (JsonReaderException) is retried. At i = 100 the filter no longer
            // matches and the exception reaches the test.
            for (var i = 0; ; i++)
            {
                try
                {
                    return JToken.Parse(File.ReadAllText(path));
                }
                catch (Exception e) when (i < 100 && e is IOException or Newtonsoft.Json.JsonReaderException)
                {
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Compares the formatted text, so property order and number form, such as 21.0 against 21,
        /// must match. The parser accepts the single quotes and unquoted names used in the expected
        /// strings.
        /// </summary>
        private static void Json(string expected, JToken actual) => Assert.Equal(JToken.Parse(expected).ToString(), actual.ToString());

        /// <summary>
        /// Keeps the remaining properties in their order. The cast throws if the token is not a
        /// JSON object.
        /// </summary>
        private static JObject Without(JToken token, params string[] names) =>
            new JObject(((JObject)token).Properties().Where(p => !names.Contains(p.Name)));

        /// <summary>SQLite's text timestamp (UTC) in Unix milliseconds.</summary>
        private static long Epoch(string added) =>
            new DateTimeOffset(DateTime.Parse(added, CultureInfo.InvariantCulture), TimeSpan.Zero).ToUnixTimeMilliseconds();
    }
}
