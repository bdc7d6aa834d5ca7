/*
 * Brings a legacy client/project schema up to version 33 by adding missing columns and, when
 * needed, rebuilding the project table so its country column accepts NULL. Upgrade calls three
 * steps in a fixed order, all working through migrator.Db and logging through migrator.LogInfo.
 * Every ALTER TABLE ADD is guarded by a TableHasColumn check, so a database that already has a
 * column skips that statement instead of failing on a duplicate column. The only destructive path
 * is the project rebuild, which renames the old table, creates the new one, copies the rows over
 * and drops the old copy.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using InstallerApp.Helpers.DbHelpers;

namespace InstallerApp.Droid.Modules.Projects.Legacy.LegacyMigrations
{
    public class MIGRATION_33 : SQLiteDbUpgrade
    {
        /// <summary>
        /// Hides the inherited Version member so that this class reports 33; as a const it is read
        /// through the type, as in MIGRATION_33.Version.
        /// </summary>
        public new const int Version = 33;

        /// <summary>
        /// The structure step runs before the country step, so every column that the country
        /// step's rebuild copies is already present, and a country column it adds is nullable.
        /// </summary>
        public override async Task Upgrade(ISQLiteDbMigrator migrator)
        {
            migrator.LogInfo($"Executing {nameof(UpdateClientEntityStructure)}");
            await UpdateClientEntityStructure(migrator);

            migrator.LogInfo($"Executing {nameof(UpdateProjectEntityStructure)}");
            await UpdateProjectEntityStructure(migrator);

            migrator.LogInfo($"Executing {nameof(UpdateProjectEntityCountryColumn)}");
            await UpdateProjectEntityCountryColumn(migrator);
        }

        /// <summary>
        /// Adds the nullable TEXT columns company and country to client when they are absent. Each
        /// column is checked separately, so a table that already has company gets only country
        /// added. Existing rows get NULL in a new column; MIGRATION_39 later turns those NULLs into
        /// empty strings when it copies client.
        /// </summary>
        private async Task UpdateClientEntityStructure(ISQLiteDbMigrator migrator)
        {
            string addCompanyFieldSql = @"ALTER TABLE client ADD company TEXT;";
            string addCountryFieldSql = @"ALTER TABLE client ADD country TEXT;";

            if (!await LegacyDbUtilities.TableHasColumn(migrator.Db, "client", "company"))
            {
                migrator.LogInfo($"Executing {nameof(addCompanyFieldSql)}");
                await migrator.Db.ExecuteAsync(addCompanyFieldSql);
            }
            else
            {
                migrator.LogInfo($"Skipped {nameof(addCompanyFieldSql)}. Table 'client' already has column 'company'");
            }

            if (!await LegacyDbUtilities.TableHasColumn(migrator.Db, "client", "country"))
            {
                migrator.LogInfo($"Executing {nameof(addCountryFieldSql)}");
                await migrator.Db.ExecuteAsync(addCountryFieldSql);
            }
            else
            {
                migrator.LogInfo($"Skipped {nameof(addCountryFieldSql)}. Table 'client' already has column 'country'");
            }
        }

        /// <summary>
        /// Makes sure project.country exists and accepts NULL by taking one of three paths: add the
        /// column, do nothing, or rebuild the table. The column's NotNull flag comes from
        /// SQLiteDbTableInfo.GetColumnInfo, and the name is matched without regard to case.
        /// </summary>
        private async Task UpdateProjectEntityCountryColumn(ISQLiteDbMigrator migrator)
        {
            // If our project table does not have the country column, then create it
            // using a simple ALTER TABLE. Since this a static migration to be used once
            // this logic will only ever be ran on users upgrading from a version before v2.0.0
            if (!await LegacyDbUtilities.TableHasColumn(migrator.Db, "project", "country"))
            {
                migrator.LogInfo("Adding country column to project table as it does not already exist.");

                var addCountryFieldSql = @"ALTER TABLE project ADD country TEXT;";

                // ALTER TABLE ADD with no constraint creates a nullable column, so this path needs
                // no rebuild and returns at once.
                await migrator.Db.ExecuteAsync(addCountryFieldSql);

                return;
            }

            migrator.LogInfo(
                "country column already exists in the projects table, check if null restriction should be removed from the country column.");

            // If our country column is already added, then we will check if the original migration
            // contains the not null restriction if null then there is nothing to do here and migration is complete.
            if (!(await SQLiteDbTableInfo.GetColumnInfo(migrator.Db,
                      "project"))
                  .FirstOrDefault(x =>
                      x.Name.Equals("country", StringComparison.CurrentCultureIgnoreCase))?.NotNull ?? false)
            {
                // Reached when country's NotNull is false, and also when no column named country
                // is found, because ?. then yields null and ?? turns it into false. Example:
                // NotNull true makes the whole condition false, and control falls through to the
                // rebuild.
                migrator.LogInfo("country column already allows null, no need to perform changes.");

                return;
            }

            // User has an old migration that mistakenly added the not null restriction.
            // In order to perform the change we need to perform multiple steps outlined in the SQLite docs.
            // https://www.sqlite.org/lang_altertable.html#otheralter

            migrator.LogInfo(
                "country column does not allow null, Perform changes to the project table to allow null on country column.");

            // SQLite cannot drop a NOT NULL constraint in place, so the table is rebuilt; renaming
            // first frees the name project for the new table.
            var renameOriginalTableSql = @"ALTER TABLE project RENAME TO project_tmp;";

            // Recreates project with country left nullable. The other columns, their defaults and
            // the foreign key to client with ON DELETE CASCADE are all taken from this definition,
            // not from the old table.
            var createProjectTable = @"
                        CREATE TABLE project(
                            id_structure INTEGER PRIMARY KEY  NOT NULL,
                            id_client INTEGER NOT NULL,
                            street_name TEXT NOT NULL,
                            street_number TEXT NOT NULL,
                            city TEXT NOT NULL,
                            post_code TEXT NOT NULL,
                            country TEXT,
                            use_clients_address INTEGER NOT NULL DEFAULT 0,
                            name TEXT NOT NULL,
                            use_clients_name INTEGER NOT NULL DEFAULT 0,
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
                         FOREIGN KEY(id_client) REFERENCES client(id_client)
                         ON DELETE CASCADE); ";

            // Names every column on both sides, so the column order in project_tmp does not
            // matter. id_structure values are copied unchanged, so rows elsewhere that hold these
            // ids still match. Only the named columns carry over; values in any other column of
            // project_tmp are lost when it is dropped.
            var copyOldDataToNewSchema = @"
                        INSERT INTO project(
                            id_structure, id_client, street_name, street_number, city, post_code, country, use_clients_address,
                            name, use_clients_name,
                            is_radiator_system, flow_temperature, return_temperature, differential_pressure, total_flow, total_emissions,
                            is_floor_heating_system, floor_heating_flow_temperature, floor_heating_return_temperature,
                            added)
                        SELECT
                            id_structure, id_client, street_name, street_number, city, post_code, country, use_clients_address,
                            name, use_clients_name,
                            is_radiator_system, flow_temperature, return_temperature, differential_pressure, total_flow, total_emissions,
                            is_floor_heating_system, floor_heating_flow_temperature, floor_heating_return_temperature,
                            added
                        FROM project_tmp; ";

            // Runs only after the copy, because until then project_tmp holds the sole copy of the
            // old rows.
            var dropTemporaryProjectTable = "DROP TABLE project_tmp;";

            migrator.LogInfo("Executing addCountryFieldSql");
            // The four statements run in the order rename, create, copy, drop, and each one
            // depends on the table state left by the one before it.
            await migrator.Db.ExecuteAsync(renameOriginalTableSql);

            migrator.LogInfo("Executing addCountryFieldSql");
            await migrator.Db.ExecuteAsync(createProjectTable);

            migrator.LogInfo("Executing addCountryFieldSql");
            await migrator.Db.ExecuteAsync(copyOldDataToNewSchema);

            migrator.LogInfo("Executing addCountryFieldSql");
            await migrator.Db.ExecuteAsync(dropTemporaryProjectTable);
        }

        /// <summary>
        /// Adds use_clients_name, use_clients_address and country to project, each only when
        /// absent. The two flags are NOT NULL, which ALTER TABLE ADD accepts only with a non-null
        /// default, so every existing row gets 0. Because country is added here as nullable, the
        /// later country step finds NotNull false in that case and leaves it alone.
        /// </summary>
        private async Task UpdateProjectEntityStructure(ISQLiteDbMigrator migrator)
        {
            string addUseClientsNameFieldSql = @"ALTER TABLE project ADD use_clients_name INTEGER NOT NULL DEFAULT 0;";
            string addUseClientsAddressFieldSql =
                @"ALTER TABLE project ADD use_clients_address INTEGER NOT NULL DEFAULT 0;";
            string addCountryFieldSql = @"ALTER TABLE project ADD country TEXT;";

            if (!await LegacyDbUtilities.TableHasColumn(migrator.Db, "project", "use_clients_name"))
            {
                migrator.LogInfo($"Executing {nameof(addUseClientsNameFieldSql)}");
                await migrator.Db.ExecuteAsync(addUseClientsNameFieldSql);
            }
            else
            {
                migrator.LogInfo(
                    $"Skipped {nameof(addUseClientsNameFieldSql)}. Table 'project' already has column 'use_clients_name'");
            }

            if (!await LegacyDbUtilities.TableHasColumn(migrator.Db, "project", "use_clients_address"))
            {
                migrator.LogInfo($"Executing {nameof(addUseClientsAddressFieldSql)}");
                await migrator.Db.ExecuteAsync(addUseClientsAddressFieldSql);
            }
            else
            {
                migrator.LogInfo(
                    $"Skipped {nameof(addUseClientsAddressFieldSql)}. Table 'project' already has column 'use_clients_address'");
            }

            if (!await LegacyDbUtilities.TableHasColumn(migrator.Db, "project", "country"))
            {
                migrator.LogInfo($"Executing {nameof(addCountryFieldSql)}");
                await migrator.Db.ExecuteAsync(addCountryFieldSql);
            }
            else
            {
                migrator.LogInfo(
                    $"Skipped {nameof(addCountryFieldSql)}. Table 'project' already has column 'country'");
            }
        }
    }
}
