/*
 * Upgrades the legacy SQLite database to schema version 14 through four steps that Upgrade runs in
 * a fixed order, logging before each. The first adds temperature, pressure and total columns to
 * structure, renames it to project and rebuilds room; the second adds floor-heating and
 * system-type columns to project; the third rebuilds client and project so an address column
 * becomes street_name plus an empty street_number; the fourth extends radiator and copies older
 * columns into new ones. Nearly every added column is guarded by a TableHasColumn check so
 * existing columns are left alone, and each rebuild follows a rename, create, copy, drop sequence.
 */
using System;
using System.Threading.Tasks;
using InstallerApp.Helpers.DbHelpers;

namespace InstallerApp.Droid.Modules.Projects.Legacy.LegacyMigrations
{
    public class MIGRATION_14 : SQLiteDbUpgrade
    {
        /// <summary>
        /// Schema version this upgrade targets.
        /// </summary>
        public const int Version = 14;

        /// <summary>
        /// The order is needed: AddNewProjectColumns alters the project table that
        /// RenameStructureTable creates by renaming, and the project rebuild in the third step
        /// selects the flow, total and floor-heating columns from project_tmp, so it would fail on
        /// an unknown column if run before the first two steps added them. ModifyRadiatorTable
        /// touches only radiator.
        /// </summary>
        public override async Task Upgrade(ISQLiteDbMigrator migrator)
        {
            migrator.LogInfo("Executing RenameStructureTable");
            await RenameStructureTable(migrator);

            migrator.LogInfo("Executing AddNewProjectColumns");
            await AddNewProjectColumns(migrator);

            migrator.LogInfo("Executing SplitAddressColumnIntoStreetNameAndStreetNumberColumns");
            await SplitAddressColumnIntoStreetNameAndStreetNumberColumns(migrator);

            migrator.LogInfo("Executing ModifyRadiatorTable");
            await ModifyRadiatorTable(migrator);
        }

        /// <summary>
        /// Returns early when structure is missing, which also skips the room changes below, so a
        /// database whose table is already named project is not touched here again.
        /// </summary>
        private async Task RenameStructureTable(ISQLiteDbMigrator migrator)
        {
            if (await LegacyDbUtilities.CheckTableExistence(migrator.Db, "structure") == false)
            {
                migrator.LogInfo($@"Skipped RenameStructureTable. Table 'structure' does not exist.");
                return;
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "structure", "flow_temperature") ==
                false)
            {
                
                migrator.LogInfo($@"Adding column 'flow_temperature' to 'structure' table");
                // Added as nullable REAL, so existing rows read NULL for the new temperature and
                // pressure columns.
                await migrator.Db.ExecuteAsync(@"ALTER TABLE structure ADD flow_temperature REAL;");
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "structure", "return_temperature") ==
                false)
            {
                migrator.LogInfo($@"Adding column 'return_temperature' to 'structure' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE structure ADD return_temperature REAL;");
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "structure", "differential_pressure") ==
                false)
            {
                migrator.LogInfo($@"Adding column 'differential_pressure' to 'structure' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE structure ADD differential_pressure REAL;");
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "structure", "total_flow") ==
                false)
            {
                migrator.LogInfo($@"Adding column 'total_flow' to 'structure' table");
                // SQLite only accepts a NOT NULL column in ALTER TABLE ADD when it carries a
                // non-null default; existing rows receive 0.
                await migrator.Db.ExecuteAsync(@"ALTER TABLE structure ADD total_flow REAL NOT NULL DEFAULT 0;");
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "structure", "total_emissions") ==
                false)
            {
                migrator.LogInfo($@"Adding column 'total_emissions' to 'structure' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE structure ADD total_emissions REAL NOT NULL DEFAULT 0;");
            }

            migrator.LogInfo($@"Adding table 'structure' to 'project'");
            // After this rename every later statement, here and in the following steps, must
            // address the table as project.
            await migrator.Db.ExecuteAsync(@"ALTER TABLE structure RENAME TO project;");

            // These room columns are added before the rebuild because copyOldDataToNewSchema
            // selects total_flow and total_emissions from room_tmp; without them that INSERT would
            // fail.
            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "room", "total_flow") ==
                false)
            {
                migrator.LogInfo($@"Adding column 'total_flow' to 'room' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE room ADD total_flow REAL NOT NULL DEFAULT 0;");
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "room", "total_emissions") ==
                false)
            {
                migrator.LogInfo($@"Adding column 'total_emissions' to 'room' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE room ADD total_emissions REAL NOT NULL DEFAULT 0;");
            }

            //SQLite does not support changing the type of a column or removing a column from an existing table. 
            //To do these things, we first have to create the new table with the correct schema and then transfer the data over.
            //https://www.a2hosting.com/blog/alter-table-command-in-sqlite/
            string renameOldTable = @"ALTER TABLE room RENAME TO room_tmp;";
            // The new room keeps its column names, including id_structure, and declares a foreign
            // key to project(id_structure) with cascading delete.
            string createNewRoomTable = @"
                            CREATE TABLE room(
                                id_room INTEGER PRIMARY KEY NOT NULL, 
                                id_structure INTEGER NOT NULL, 
                                identifier_number INTEGER NOT NULL, 
                                name TEXT NOT NULL, 
                                size_x REAL, 
                                size_y REAL, 
                                size_z REAL, 
                                total_flow REAL NOT NULL DEFAULT 0, 
                                total_emissions REAL NOT NULL DEFAULT 0, 
                                added TIMESTAMP DEFAULT CURRENT_TIMESTAMP, 
                            FOREIGN KEY (id_structure) 
                            REFERENCES project (id_structure) 
                            ON DELETE CASCADE
                            );";
            // IFNULL turns a null total into 0, since the new columns are NOT NULL: a row with
            // total_flow NULL and total_emissions 3.5 arrives as 0 and 3.5. The other NOT NULL
            // columns, id_structure, identifier_number and name, must already be non-null in every
            // row or the copy fails.
            string copyOldDataToNewSchema = @"
                            INSERT INTO room (id_room, id_structure, identifier_number, name,
                                size_x, size_y, size_z, total_flow,  total_emissions, added) 
                            SELECT id_room, id_structure, identifier_number, name, 
                                size_x, size_y, size_z, IFNULL(total_flow, 0), IFNULL(total_emissions, 0), added 
                            FROM room_tmp;";
            string dropTemporaryRoomTable = @"DROP TABLE room_tmp;";

            // The sequence cannot be reordered: creating room before the rename fails because the
            // name is taken, and dropping room_tmp before the copy loses its rows.
            migrator.LogInfo($@"Executing renameOldTable");
            await migrator.Db.ExecuteAsync(renameOldTable);
            migrator.LogInfo($@"Executing createNewRoomTable");
            await migrator.Db.ExecuteAsync(createNewRoomTable);
            migrator.LogInfo($@"Executing copyOldDataToNewSchema");
            await migrator.Db.ExecuteAsync(copyOldDataToNewSchema);
            migrator.LogInfo($@"Executing dropTemporaryRoomTable");
            await migrator.Db.ExecuteAsync(dropTemporaryRoomTable);
        }

        /// <summary>
        /// Assumes the project table exists, from the rename in the first step or an earlier run;
        /// each column is added only when missing.
        /// </summary>
        private async Task AddNewProjectColumns(ISQLiteDbMigrator migrator)
        {
            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "project", "floor_heating_flow_temperature") == false)
            {
                migrator.LogInfo($@"Adding column 'floor_heating_flow_temperature' to 'project' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE project ADD floor_heating_flow_temperature REAL;");
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "project", "floor_heating_return_temperature") == false)
            {
                migrator.LogInfo($@"Adding column 'floor_heating_return_temperature' to 'project' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE project ADD floor_heating_return_temperature REAL;");
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "project", "is_radiator_system") == false)
            {
                migrator.LogInfo($@"Adding column 'is_radiator_system' to 'project' table");
                // The UPDATE sits inside the guard, so it runs only when the column is new and a
                // later run will not reset flags already changed to 0.
                await migrator.Db.ExecuteAsync(@"ALTER TABLE project ADD is_radiator_system INTEGER NOT NULL DEFAULT 0;");
                // Projects from before this version are radiator projects.
                await migrator.Db.ExecuteAsync(@"UPDATE project SET is_radiator_system = 1;");
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "project", "is_floor_heating_system") == false)
            {
                migrator.LogInfo($@"Adding column 'is_floor_heating_system' to 'project' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE project ADD is_floor_heating_system INTEGER NOT NULL DEFAULT 0;");
                // Sets every row to 0, the value the default already gave.
                await migrator.Db.ExecuteAsync(@"UPDATE project SET is_floor_heating_system = 0;");
            }
        }

        /// <summary>
        /// Each table is rebuilt only while it still has an address column, so a second run logs a
        /// skip and changes nothing.
        /// </summary>
        private async Task SplitAddressColumnIntoStreetNameAndStreetNumberColumns(ISQLiteDbMigrator migrator)
        {
            //157: SplitClientAddress
            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "client", "address") == false)
            {
                migrator.LogInfo($@"Skipped split address column for client table. Column address does not exit.");
            }
            else
            {
                //SQLite does not support changing the type of a column or removing a column from an existing table. 
                //To do these things, we first have to create the new table with the correct schema and then transfer the data over.
                //https://www.a2hosting.com/blog/alter-table-command-in-sqlite/
                string renameOldTable = @"ALTER TABLE client RENAME TO client_tmp;";
                string createNewClientTable = @"
                            CREATE TABLE client(
                                id_client INTEGER PRIMARY KEY NOT NULL, 
                                full_name TEXT NOT NULL, 
                                street_name TEXT NOT NULL, 
                                street_number TEXT NOT NULL, 
                                city TEXT NOT NULL, 
                                post_code TEXT NOT NULL, 
                                phone TEXT NOT NULL, 
                                email TEXT, 
                                added TIMESTAMP DEFAULT CURRENT_TIMESTAMP
                            );";
                // The whole old address text goes into street_name and street_number starts as an
                // empty string; the address is not parsed. Every row needs non-null full_name,
                // address, city, post_code and phone, as the matching new columns are NOT NULL.
                string copyOldDataToNewSchema = @"
                            INSERT INTO client(
                                id_client, full_name, street_name, street_number,
                                city, post_code, phone, email, added)
                            SELECT
                                id_client, full_name, address, '', 
                                city, post_code, phone, email, added
                            FROM client_tmp; ";
                string dropTemporaryClientTable = @"DROP TABLE client_tmp;";

                // Same rename, create, copy, drop order as the room rebuild, for the same reasons.
                migrator.LogInfo($@"Executing renameOldTable");
                await migrator.Db.ExecuteAsync(renameOldTable);
                migrator.LogInfo($@"Executing createNewClientTable");
                await migrator.Db.ExecuteAsync(createNewClientTable);
                migrator.LogInfo($@"Executing copyOldDataToNewSchema");
                await migrator.Db.ExecuteAsync(copyOldDataToNewSchema);
                migrator.LogInfo($@"Executing dropTemporaryClientTable");
                await migrator.Db.ExecuteAsync(dropTemporaryClientTable);
            }

            //158: SplitProjectAddress
            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "project", "address") == false)
            {
                migrator.LogInfo($@"Skipped split address column for project table. Column address does not exit.");
            }
            else
            {
                //SQLite does not support changing the type of a column or removing a column from an existing table. 
                //To do these things, we first have to create the new table with the correct schema and then transfer the data over.
                //https://www.a2hosting.com/blog/alter-table-command-in-sqlite/
                string renameOldTable = @"ALTER TABLE project RENAME TO project_tmp;";
                // Keeps the id_structure key name that the room foreign key points to, and adds a
                // foreign key to client(id_client) with cascading delete.
                string createNewProjectTable = @";
                            CREATE TABLE project(
                                id_structure INTEGER PRIMARY KEY  NOT NULL, 
                                id_client INTEGER NOT NULL, 
                                street_name TEXT NOT NULL, 
                                street_number TEXT NOT NULL, 
                                city TEXT NOT NULL, 
                                post_code TEXT NOT NULL,
                                name TEXT NOT NULL,
                                is_radiator_system INTEGER NOT NULL DEFAULT 0, 
                                flow_temperature REAL, 
                                return_temperature REAL, 
                                differential_pressure REAL, 
                                total_flow REAL NOT NULL DEFAULT 0, 
                                total_emissions REAL NOT NULL DEFAULT 0, 
                                is_floor_heating_system INTEGER NOT NULL DEFAULT 0, 
                                floor_heating_flow_temperature REAL, 
                                floor_heating_return_temperature REAL, 
                                added TIMESTAMP DEFAULT CURRENT_TIMESTAMP, 
                             FOREIGN KEY (id_client) 
                             REFERENCES client (id_client) 
                             ON DELETE CASCADE);";
                // The system flags pass through IFNULL so nulls become 0, while total_flow and
                // total_emissions need none, having been added NOT NULL DEFAULT 0 in the first
                // step. As with client, address fills street_name and street_number gets an empty
                // string.
                string copyOldDataToNewSchema = @"
                            INSERT INTO project (
                                id_structure, id_client, street_name, street_number, city, post_code, name, 
                                is_radiator_system, flow_temperature, return_temperature, differential_pressure, total_flow, total_emissions, 
                                is_floor_heating_system, floor_heating_flow_temperature, floor_heating_return_temperature,
                                added) 
                            SELECT 
                                id_structure,  id_client, address, '', city, post_code, name, 
                                IFNULL(is_radiator_system, 0), flow_temperature, return_temperature, differential_pressure, total_flow, total_emissions,
                                IFNULL(is_floor_heating_system, 0), floor_heating_flow_temperature, floor_heating_return_temperature, 
                                added 
                            FROM project_tmp;";
                string dropTemporaryProjectTable = @"DROP TABLE project_tmp;";

                migrator.LogInfo($@"Executing renameOldTable");
                await migrator.Db.ExecuteAsync(renameOldTable);
                migrator.LogInfo($@"Executing createNewProjectTable");
                await migrator.Db.ExecuteAsync(createNewProjectTable);
                migrator.LogInfo($@"Executing copyOldDataToNewSchema");
                await migrator.Db.ExecuteAsync(copyOldDataToNewSchema);
                migrator.LogInfo($@"Executing dropTemporaryProjectTable");
                await migrator.Db.ExecuteAsync(dropTemporaryProjectTable);
            }
        }

        /// <summary>
        /// Adds radiator columns missing in older databases, then, for each older column still
        /// present (id_sensor, size_x, size_y, size_z), adds its newer counterpart and copies the
        /// values across; the old columns stay in place. Each step checks first, so a rerun changes
        /// nothing.
        /// </summary>
        private async Task ModifyRadiatorTable(ISQLiteDbMigrator migrator)
        {
            //185: ModifyRadiatorTable
            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "id_radiator_sub_type") == false)
            {
                migrator.LogInfo($@"Adding column 'id_radiator_sub_type' to 'radiator' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE radiator ADD id_radiator_sub_type INTEGER;");
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "created_in_region") == false)
            {
                migrator.LogInfo($@"Adding column 'created_in_region' to 'radiator' table");
                // Existing rows get 'en' from the default; the UPDATE below sets the same value
                // again.
                await migrator.Db.ExecuteAsync(@"ALTER TABLE radiator ADD created_in_region TEXT NOT NULL DEFAULT 'en';");

                await migrator.Db.ExecuteAsync(@"UPDATE radiator SET created_in_region = 'en';");
            }


            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "flow") == false)
            {
                migrator.LogInfo($@"Adding column 'flow' to 'radiator' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE radiator ADD flow REAL NOT NULL DEFAULT 0;");
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "emissions") == false)
            {
                migrator.LogInfo($@"Adding column 'emissions' to 'radiator' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE radiator ADD emissions REAL NOT NULL DEFAULT 0;");
            }

            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "presetting") == false)
            {
                migrator.LogInfo($@"Adding column 'presetting' to 'radiator' table");
                // The default is the number 1 in a TEXT column, so SQLite's type affinity stores
                // it as the text '1' in existing rows.
                await migrator.Db.ExecuteAsync(@"ALTER TABLE radiator ADD presetting TEXT NOT NULL DEFAULT 1;");
            }
            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "added") == false)
            {
                migrator.LogInfo($@"Adding column 'added' to 'radiator' table");
                // SQLite refuses CURRENT_TIMESTAMP as the default of a column added by ALTER
                // TABLE, so existing rows get this fixed timestamp literal instead.
                await migrator.Db.ExecuteAsync(@"ALTER TABLE radiator ADD added TIMESTAMP NOT NULL DEFAULT '1970-01-01 00:00:00';");
            }

            // Runs only when the old id_sensor column exists and id_valve_sensor does not; the
            // default 1 is then overwritten by id_sensor on every row.
            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "id_sensor") &&
                await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "id_valve_sensor") == false)
            {
                migrator.LogInfo($@"Adding column 'id_valve_sensor' to 'radiator' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE radiator ADD id_valve_sensor INTEGER NOT NULL DEFAULT 1;");
                await migrator.Db.ExecuteAsync(@"UPDATE radiator SET id_valve_sensor = id_sensor;");
            }

            // Maps size_x to height, size_y to width and size_z to depth; a row with size_x 600
            // and size_y 1000 ends with height 600 and width 1000.
            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "size_x") && 
                await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "height") == false)
            {
                migrator.LogInfo($@"Adding column 'height' to 'radiator' table");
                // height is nullable, so rows with a null size_x keep a null height.
                await migrator.Db.ExecuteAsync(@"ALTER TABLE radiator ADD height REAL;");
                await migrator.Db.ExecuteAsync(@"UPDATE radiator SET height = size_x;");
            }
            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "size_y") && 
                await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "width") == false)
            {
                migrator.LogInfo($@"Adding column 'width' to 'radiator' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE radiator ADD width REAL;");
                await migrator.Db.ExecuteAsync(@"UPDATE radiator SET width = size_y;");
            }
            if (await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "size_z") && 
                await LegacyDbUtilities.TableHasColumn(migrator.Db, "radiator", "depth") == false)
            {
                migrator.LogInfo($@"Adding column 'depth' to 'radiator' table");
                await migrator.Db.ExecuteAsync(@"ALTER TABLE radiator ADD depth REAL;");
                await migrator.Db.ExecuteAsync(@"UPDATE radiator SET depth = size_z;");
            }
        }
    }
}
