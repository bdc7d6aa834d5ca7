/*
 * Moves a legacy database to version 39 by removing old manifold data when it is present, dropping
 * two triggers, and rebuilding the client, project, room and radiator tables under new column
 * names. Upgrade runs the manifold steps only when a project_manifolds table exists, then always
 * drops the triggers and reshapes the schema. Each table is rebuilt by a Backup/Move pair. Backup
 * renames the table to a _tmp name and creates the new table, plus an index for all but client.
 * Move copies the rows across with IFNULL fallbacks and drops the _tmp table. The tables are
 * handled one at a time in the order client, project, room, radiator.
 */
using System.Threading.Tasks;
using InstallerApp.Helpers.DbHelpers;

namespace InstallerApp.Droid.Modules.Projects.Legacy.LegacyMigrations
{
    /// <summary>
    /// This migration is intended to:
    /// 1) Support <b>app update</b> from V1 (with floor heating) to V2.1
    /// - The <b>project_manifolds</b> table needs to be removed from the DB if it exists because the new one has three more columns that are primary keys.
    ///     This is not a problem when rebuilding the table in SQLite except that the table already exists so the column changes are not picked up.
    /// - And is intended to migrate (and update) {@link Constants.Migrations#MIGRATION_33_TO_39} so the changes are aligned and consistent with
    ///  how the app is built/structured after the changes from that migration.
    /// </summary>
    public class MIGRATION_39 : SQLiteDbUpgrade
    {
        /// <summary>
        /// Hides the inherited Version member so that this class reports 39; as a const it is read
        /// through the type.
        /// </summary>
        public new const int Version = 39;

        /// <summary>
        /// Because of this guard, databases without project_manifolds skip all three manifold steps
        /// but still get the trigger drop and the schema reshape.
        /// </summary>
        public override async Task Upgrade(ISQLiteDbMigrator migrator)
        {
            if (await LegacyDbUtilities.CheckTableExistence(migrator.Db, "project_manifolds"))
            {
                migrator.LogInfo($"Executing {nameof(SavePreferenceFlagIfUserHadOldManifoldData)}");
                await SavePreferenceFlagIfUserHadOldManifoldData(migrator);

                migrator.LogInfo($"Executing {nameof(DropOldManifoldTables)}");
                await DropOldManifoldTables(migrator);

                migrator.LogInfo($"Executing {nameof(UnlinkMixedProjects)}");
                await UnlinkMixedProjects(migrator);
            }

            migrator.LogInfo($"Executing {nameof(DropTriggers)}");
            await DropTriggers(migrator);

            migrator.LogInfo($"Executing {nameof(ReshapeSchemaToMatchRoomDDL)}");
            await ReshapeSchemaToMatchRoomDDL(migrator);
        }

        private Task SavePreferenceFlagIfUserHadOldManifoldData(ISQLiteDbMigrator migrator)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// IF EXISTS lets each statement succeed even when only one of the two tables exists, for
        /// example project_manifolds present but manifold_circuits missing.
        /// </summary>
        private async Task DropOldManifoldTables(ISQLiteDbMigrator migrator)
        {
            await migrator.Db.ExecuteAsync("DROP TABLE IF EXISTS project_manifolds;");
            await migrator.Db.ExecuteAsync("DROP TABLE IF EXISTS manifold_circuits;");
        }

        /// <summary>
        /// Example: a project with is_radiator_system = 1 and is_floor_heating_system = 1 ends with
        /// is_floor_heating_system = 0, while a floor-heating-only project with is_radiator_system
        /// = 0 is left as it is. This runs before the reshape, so it still uses the old project
        /// column names.
        /// </summary>
        private async Task UnlinkMixedProjects(ISQLiteDbMigrator migrator)
        {
            //Tables no longer have projects that are floor heating and radiator at the same time.
            await migrator.Db.ExecuteAsync(
                "UPDATE project SET is_floor_heating_system = 0 WHERE is_radiator_system = 1 AND is_floor_heating_system = 1;");
        }

        /// <summary>
        /// IF EXISTS turns each drop into a no-op when the trigger was never created, which matters
        /// because this step runs on every database regardless of the manifold check.
        /// </summary>
        private async Task DropTriggers(ISQLiteDbMigrator migrator)
        {
            //Because elements are being DELETED AND RE-CREATED, the trigger must first go...otherwise it can/will "behave" badly.
            await migrator.Db.ExecuteAsync("DROP TRIGGER IF EXISTS flow_emission_sum_structure;");
            await migrator.Db.ExecuteAsync("DROP TRIGGER IF EXISTS flow_emission_sum_room;");
        }

        /// <summary>
        /// Rebuilds the four tables from parent to child, pairing each Backup with its Move; the
        /// mapping below shows how each old column name becomes the new one. A _tmp table exists
        /// only between its Backup and Move calls, so each Move must follow its own Backup.
        /// </summary>
        private async Task ReshapeSchemaToMatchRoomDDL(ISQLiteDbMigrator migrator)
        {
            /*
             * client                     -> client
             *      id_client             -> client_id
             *      full_name             -> full_name
             *      street_name           -> street_name
             *      street_number         -> street_number
             *      city                  -> city
             *      post_code             -> post_code
             *      country               -> country
             *      phone                 -> phone
             *      email                 -> email
             *      company               -> company
             *      added                 -> added
             * project                    -> project
             *      id_structure          -> project_id
             *      id_client             -> client_id
             *      street_name           -> street_name
             *      street_number         -> street_number
             *      city                  -> city
             *      post_code             -> post_code
             *      country               -> country
             *      use_clients_address   -> use_clients_address
             *      name                  -> name
             *      use_clients_name      -> use_clients_name
             *      is_radiator_system    -> is_radiator_system
             *      flow_temperature      -> radiator_flow_temperature
             *      return_temperature    -> radiator_return_temperature
             *      differential_pressure -> radiator_differential_pressure
             *      total_flow            -> radiator_total_flow
             *      total_emissions       -> radiator_total_emissions
             *      added                 -> added
             * room                       -> room
             *      id_room               -> room_id
             *      id_structure          -> project_id
             *      name                  -> name
             *      total_flow            -> radiator_total_flow
             *      total_emissions       -> radiator_total_emissions
             *      added                 -> added
             * radiator                   -> radiator
             *      id_radiator           -> radiator_id
             *      id_room               -> room_id
             *      type                  -> type
             *      width                 -> width
             *      height                -> height
             *      special_dimension     -> special_dimension
             *      valve                 -> valve
             *      valve_variant         -> valve_variant
             *      valve_sensor          -> valve_sensor
             *      created_in_region     -> created_in_region
             *      flow                  -> flow
             *      emissions             -> emissions
             *      presetting            -> presetting
             *      added                 -> added
             */
            migrator.LogInfo($"Executing {nameof(BackupClientTable)}");
            await BackupClientTable(migrator);
            migrator.LogInfo($"Executing {nameof(MoveClientTable)}");
            await MoveClientTable(migrator);

            migrator.LogInfo($"Executing {nameof(BackupProjectTable)}");
            await BackupProjectTable(migrator);
            migrator.LogInfo($"Executing {nameof(MoveProjectTable)}");
            await MoveProjectTable(migrator);

            migrator.LogInfo($"Executing {nameof(BackupRoomTable)}");
            await BackupRoomTable(migrator);
            migrator.LogInfo($"Executing {nameof(MoveRoomTable)}");
            await MoveRoomTable(migrator);

            migrator.LogInfo($"Executing {nameof(BackupRadiatorTable)}");
            await BackupRadiatorTable(migrator);
            migrator.LogInfo($"Executing {nameof(MoveRadiatorTable)}");
            await MoveRadiatorTable(migrator);
        }

        #region Client

        /// <summary>
        /// Frees the name client by renaming the old table to client_tmp, then creates client with
        /// client_id in place of id_client and every other column NOT NULL. The old rows stay in
        /// client_tmp until MoveClientTable copies them.
        /// </summary>
        private async Task BackupClientTable(ISQLiteDbMigrator migrator)
        {
            var renameOldTable =
                "ALTER TABLE client RENAME TO client_tmp;";

            // No column here allows NULL, so the copy must supply a value for each one.
            // AUTOINCREMENT keeps new ids above the largest id copied in.
            var createNewClientTable = @"
                            CREATE TABLE client(
                                client_id     INTEGER PRIMARY KEY AUTOINCREMENT,
                                full_name     TEXT    NOT NULL,
                                street_name   TEXT    NOT NULL,
                                street_number TEXT    NOT NULL,
                                city          TEXT    NOT NULL,
                                post_code     TEXT    NOT NULL,
                                country       TEXT    NOT NULL,
                                phone         TEXT    NOT NULL,
                                email         TEXT    NOT NULL,
                                company       TEXT    NOT NULL,
                                added         TEXT    NOT NULL
                                                      DEFAULT CURRENT_TIMESTAMP
                            );";

            migrator.LogInfo($"Executing {nameof(renameOldTable)}");
            await migrator.Db.ExecuteAsync(renameOldTable);

            migrator.LogInfo($"Executing {nameof(createNewClientTable)}");
            await migrator.Db.ExecuteAsync(createNewClientTable);
        }

        /// <summary>
        /// Copies every client_tmp row into client, renaming id_client to client_id and replacing
        /// each NULL with a fallback so that the NOT NULL columns accept the row. Example: a row
        /// whose company is NULL, as left by MIGRATION_33's nullable column, is stored with company
        /// ''. A NULL added becomes '1970-01-01 00:00:00'.
        /// </summary>
        private async Task MoveClientTable(ISQLiteDbMigrator migrator)
        {
            var copyOldDataToNewSchema = @"
                            INSERT INTO client(
                                client_id,
                                full_name, phone, email,
                                street_name, street_number, city, post_code, country,
                                company,
                                added)
                            SELECT
                                id_client,
                                IFNULL(full_name, ''), IFNULL(phone, ''), IFNULL(email, ''),
                                IFNULL(street_name, ''), IFNULL(street_number, ''), IFNULL(city, ''), IFNULL(post_code, ''), IFNULL(country, ''),
                                IFNULL(company, ''),
                                IFNULL(added, '1970-01-01 00:00:00')
                            FROM client_tmp;";

            // Runs only after the copy, since until then client_tmp holds the only copy of the old
            // client rows.
            var dropTemporaryClientTable = "DROP TABLE client_tmp;";

            migrator.LogInfo($"Executing {nameof(copyOldDataToNewSchema)}");
            await migrator.Db.ExecuteAsync(copyOldDataToNewSchema);

            migrator.LogInfo($"Executing {nameof(dropTemporaryClientTable)}");
            await migrator.Db.ExecuteAsync(dropTemporaryClientTable);
        }

        #endregion

        #region Project

        /// <summary>
        /// Does the same rename-then-create for project. id_structure becomes project_id, id_client
        /// becomes client_id, the radiator figures get a radiator_ prefix, and seven new
        /// floor_heating_* columns are added. Unlike the project table that MIGRATION_33 builds,
        /// this one declares no foreign key to client.
        /// </summary>
        private async Task BackupProjectTable(ISQLiteDbMigrator migrator)
        {
            var renameOldTable =
                "ALTER TABLE project RENAME TO project_tmp;";

            // country is NOT NULL here, whereas MIGRATION_33 made it nullable; the IFNULL(country,
            // '') in the copy is what lets rows with a NULL country in.
            var createNewProjectTable = @"
                            CREATE TABLE project(
                                project_id                           INTEGER PRIMARY KEY AUTOINCREMENT,
                                client_id                            INTEGER NOT NULL,
                                name                                 TEXT    NOT NULL,
                                use_clients_name                     INTEGER NOT NULL
                                                                             DEFAULT 0,
                                street_name                          TEXT    NOT NULL,
                                street_number                        TEXT    NOT NULL,
                                city                                 TEXT    NOT NULL,
                                post_code                            TEXT    NOT NULL,
                                country                              TEXT    NOT NULL,
                                use_clients_address                  INTEGER NOT NULL
                                                                             DEFAULT 0,
                                is_radiator_system                   INTEGER NOT NULL
                                                                             DEFAULT 0,
                                radiator_flow_temperature            REAL,
                                radiator_return_temperature          REAL,
                                radiator_differential_pressure       REAL,
                                radiator_total_flow                  REAL    NOT NULL
                                                                             DEFAULT 0,
                                radiator_total_emissions             REAL    NOT NULL
                                                                             DEFAULT 0,
                                is_floor_heating_system              INTEGER NOT NULL
                                                                             DEFAULT 0,
                                floor_heating_manifold_type          TEXT,
                                floor_heating_temperature_difference INTEGER,
                                floor_heating_target_temperature     INTEGER,
                                floor_heating_pipe_center_distance   REAL,
                                floor_heating_pipe_type              TEXT,
                                floor_heating_concrete_thickness     INTEGER,
                                floor_heating_flow_meter             INTEGER,
                                added                                TEXT    NOT NULL
                                                                             DEFAULT CURRENT_TIMESTAMP
                            );";

            // Indexes client_id, the column that links a project to its client; it is created
            // right after the new table exists.
            var createIndex =
                "CREATE INDEX index_project_client_id ON project (client_id)";

            migrator.LogInfo($"Executing {nameof(renameOldTable)}");
            await migrator.Db.ExecuteAsync(renameOldTable);

            migrator.LogInfo($"Executing {nameof(createNewProjectTable)}");
            await migrator.Db.ExecuteAsync(createNewProjectTable);

            migrator.LogInfo($"Executing {nameof(createIndex)}");
            await migrator.Db.ExecuteAsync(createIndex);
        }

        /// <summary>
        /// Old and new names sit in the same positions on both sides, so flow_temperature goes to
        /// radiator_flow_temperature, total_flow to radiator_total_flow, and so on. NULL text
        /// becomes '' and NULL flags or totals become 0. The three radiator temperature and
        /// pressure values stay nullable and are copied as they are. The seven floor_heating_*
        /// columns start as NULL, and any old floor_heating_flow_temperature and
        /// floor_heating_return_temperature values are not selected, so they go when project_tmp is
        /// dropped.
        /// </summary>
        private async Task MoveProjectTable(ISQLiteDbMigrator migrator)
        {
            var copyOldDataToNewSchema = @"
                            INSERT INTO project(
                                project_id, client_id,
                                name, use_clients_name,
                                street_name, street_number, city, post_code, country, use_clients_address,
                                is_radiator_system, radiator_flow_temperature, radiator_return_temperature, radiator_differential_pressure, radiator_total_flow, radiator_total_emissions,
                                is_floor_heating_system, floor_heating_manifold_type, floor_heating_temperature_difference, floor_heating_target_temperature, floor_heating_pipe_center_distance, floor_heating_pipe_type, floor_heating_concrete_thickness, floor_heating_flow_meter,
                                added)
                            SELECT
                                id_structure, id_client,
                                IFNULL(name, ''), IFNULL(use_clients_name, 0),
                                IFNULL(street_name, ''), IFNULL(street_number, ''), IFNULL(city, ''), IFNULL(post_code, ''), IFNULL(country, ''), IFNULL(use_clients_address, 0),
                                IFNULL(is_radiator_system, 0), flow_temperature, return_temperature, differential_pressure, IFNULL(total_flow, 0), IFNULL(total_emissions, 0),
                                IFNULL(is_floor_heating_system, 0), null, null, null, null, null, null, null,
                                IFNULL(added, '1970-01-01 00:00:00')
                            FROM project_tmp;";

            // Runs only after the copy, because until then project_tmp holds the sole copy of the
            // old project rows.
            var dropTemporaryProjectTable = "DROP TABLE project_tmp;";

            migrator.LogInfo($"Executing {nameof(copyOldDataToNewSchema)}");
            await migrator.Db.ExecuteAsync(copyOldDataToNewSchema);

            migrator.LogInfo($"Executing {nameof(dropTemporaryProjectTable)}");
            await migrator.Db.ExecuteAsync(dropTemporaryProjectTable);
        }

        #endregion

        #region Room

        /// <summary>
        /// Renames room to room_tmp and creates room with room_id and project_id in place of
        /// id_room and id_structure. The totals get radiator_ prefixes, and seven nullable
        /// floor_heating_* columns are added.
        /// </summary>
        private async Task BackupRoomTable(ISQLiteDbMigrator migrator)
        {
            migrator.LogInfo("Executing RecreateRoomTable");

            var renameOldTable =
                "ALTER TABLE room RENAME TO room_tmp;";

            var createNewRoomTable = @"
                            CREATE TABLE room(
                                room_id                          INTEGER PRIMARY KEY AUTOINCREMENT,
                                project_id                       INTEGER NOT NULL,
                                name                             TEXT    NOT NULL,
                                radiator_total_flow              REAL    NOT NULL
                                                                         DEFAULT 0,
                                radiator_total_emissions         REAL    NOT NULL
                                                                         DEFAULT 0,
                                floor_heating_room_type          TEXT,
                                floor_heating_room_size          INTEGER,
                                floor_heating_heat_loss          INTEGER,
                                floor_heating_floor_type         TEXT,
                                floor_heating_flooring_height    INTEGER,
                                floor_heating_supply_pipe_length INTEGER,
                                floor_heating_circuits_sizes     TEXT,
                                added                            TEXT    NOT NULL
                                                                         DEFAULT CURRENT_TIMESTAMP
                            );";

            // Indexes project_id, the column that links a room to its project.
            var createIndex =
                "CREATE INDEX index_room_project_id ON room (project_id)";

            migrator.LogInfo($"Executing {nameof(renameOldTable)}");
            await migrator.Db.ExecuteAsync(renameOldTable);

            migrator.LogInfo($"Executing {nameof(createNewRoomTable)}");
            await migrator.Db.ExecuteAsync(createNewRoomTable);

            migrator.LogInfo($"Executing {nameof(createIndex)}");
            await migrator.Db.ExecuteAsync(createIndex);
        }

        //@formatter:off
        private async Task MoveRoomTable(ISQLiteDbMigrator migrator)
        {
            // Renames id_room to room_id and id_structure to project_id, with the values
            // unchanged, so rooms keep pointing at the project ids that MoveProjectTable copied.
            // NULL name becomes '', NULL totals become 0, and the seven floor_heating_* columns
            // start as NULL. Example: a room whose total_flow is NULL is stored with
            // radiator_total_flow 0.
            var copyOldDataToNewSchema = @"
                            INSERT INTO room(
                                room_id, project_id,
                                name,
                                radiator_total_flow,
                                radiator_total_emissions,
                                floor_heating_room_type,
                                floor_heating_room_size,
                                floor_heating_heat_loss,
                                floor_heating_floor_type,
                                floor_heating_flooring_height,
                                floor_heating_supply_pipe_length,
                                floor_heating_circuits_sizes,
                                added)
                            SELECT
                                id_room, id_structure,
                                IFNULL(name, ''),
                                IFNULL(total_flow, 0), IFNULL(total_emissions, 0),
                                null, null, null, null, null, null, null,
                                IFNULL(added, '1970-01-01 00:00:00')
                            FROM room_tmp;";

            // Runs only after the copy, since until then room_tmp holds the only copy of the old
            // room rows.
            var dropTemporaryRoomTable = "DROP TABLE room_tmp;";

            migrator.LogInfo($"Executing {nameof(copyOldDataToNewSchema)}");
            await migrator.Db.ExecuteAsync(copyOldDataToNewSchema);

            migrator.LogInfo($"Executing {nameof(dropTemporaryRoomTable)}");
            await migrator.Db.ExecuteAsync(dropTemporaryRoomTable);
        }
        //@formatter:on

        #endregion

        #region Radiator

        private async Task BackupRadiatorTable(ISQLiteDbMigrator migrator)
        {
            // Renames radiator to radiator_tmp and creates radiator with radiator_id and room_id
            // in place of id_radiator and id_room; the other column names are unchanged.
            // presetting defaults to the text '1', and flow and emissions default to 0.
            var renameOldTable =
                "ALTER TABLE radiator RENAME TO radiator_tmp;";

            var createNewRadiatorTable = @"
                            CREATE TABLE radiator(
                                radiator_id       INTEGER PRIMARY KEY AUTOINCREMENT,
                                room_id           INTEGER NOT NULL,
                                type              TEXT    NOT NULL,
                                width             INTEGER NOT NULL,
                                height            INTEGER NOT NULL,
                                special_dimension INTEGER,
                                valve             TEXT    NOT NULL,
                                valve_variant     TEXT    NOT NULL,
                                valve_sensor      TEXT    NOT NULL,
                                created_in_region TEXT    NOT NULL,
                                flow              REAL    NOT NULL
                                                          DEFAULT 0,
                                emissions         REAL    NOT NULL
                                                          DEFAULT 0,
                                presetting        TEXT    NOT NULL
                                                          DEFAULT '1',
                                added             TEXT    NOT NULL
                                                          DEFAULT CURRENT_TIMESTAMP
                            );";

            // Indexes room_id, the column that links a radiator to its room.
            var createIndex =
                "CREATE INDEX index_radiator_room_id ON radiator (room_id)";

            migrator.LogInfo($"Executing {nameof(renameOldTable)}");
            await migrator.Db.ExecuteAsync(renameOldTable);

            migrator.LogInfo($"Executing {nameof(createNewRadiatorTable)}");
            await migrator.Db.ExecuteAsync(createNewRadiatorTable);

            migrator.LogInfo($"Executing {nameof(createIndex)}");
            await migrator.Db.ExecuteAsync(createIndex);
        }

        private async Task MoveRadiatorTable(ISQLiteDbMigrator migrator)
        {
            // Copies each radiator_tmp row with its ids renamed and the room_id values unchanged,
            // so radiators stay attached to the rooms that MoveRoomTable copied. Only added has a
            // fallback, '1970-01-01 00:00:00'; every other column is copied without one.
            var copyOldDataToNewSchema = @"
                            INSERT INTO radiator(
                                radiator_id, room_id,
                                type, width, height, special_dimension,
                                valve, valve_variant, valve_sensor,
                                created_in_region,
                                flow, emissions, presetting,
                                added)
                            SELECT
                                id_radiator, id_room,
                                type, width, height, special_dimension,
                                valve, valve_variant, valve_sensor,
                                created_in_region,
                                flow, emissions, presetting,
                                IFNULL(added, '1970-01-01 00:00:00')
                            FROM radiator_tmp;";

            // This is the last drop of the reshape; after it, none of the four _tmp tables remain.
            var dropTemporaryRadiatorTable = "DROP TABLE radiator_tmp;";

            migrator.LogInfo($"Executing {nameof(copyOldDataToNewSchema)}");
            await migrator.Db.ExecuteAsync(copyOldDataToNewSchema);

            migrator.LogInfo($"Executing {nameof(dropTemporaryRadiatorTable)}");
            await migrator.Db.ExecuteAsync(dropTemporaryRadiatorTable);
        }
        #endregion
    }
}
