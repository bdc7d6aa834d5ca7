using System;
using System.IO;
using System.Linq;
using SQLite;

namespace InstallerApp.Tests.App
{
    /// <summary>
    /// The old app's database (DorreviaInstaller.db in the device's databases folder), made with plain
    /// SQL in the layout the legacy migrations start from: 13 (before MIGRATION_14: structure table,
    /// address columns, numeric radiator ids), 38 (after MIGRATION_38) or 39 (after MIGRATION_39).
    /// </summary>
    public sealed class LegacyDbBuilder : IDisposable
    {
        /// <summary>
        /// The INSERTs fill the valve_size lookup table with ids 1 to 14 and radiator_type with ids
        /// 1 to 3, leaving every name null. A version-13 radiator row can therefore use any of
        /// those ids in id_valve_size and id_radiator_type and still match a lookup row.
        /// </summary>
        private static readonly string[] V13 =
        {
            "CREATE TABLE client(id_client INTEGER PRIMARY KEY NOT NULL, full_name TEXT NOT NULL, address TEXT NOT NULL, city TEXT NOT NULL, post_code TEXT NOT NULL, phone TEXT NOT NULL, email TEXT, added TIMESTAMP DEFAULT CURRENT_TIMESTAMP)",
            "CREATE TABLE structure(id_structure INTEGER PRIMARY KEY NOT NULL, id_client INTEGER NOT NULL, name TEXT NOT NULL, address TEXT NOT NULL, city TEXT NOT NULL, post_code TEXT NOT NULL, added TIMESTAMP DEFAULT CURRENT_TIMESTAMP, FOREIGN KEY(id_client) REFERENCES client(id_client) ON DELETE CASCADE)",
            "CREATE TABLE room(id_room INTEGER PRIMARY KEY NOT NULL, id_structure INTEGER NOT NULL, identifier_number INTEGER NOT NULL, name TEXT NOT NULL, size_x REAL, size_y REAL, size_z REAL, added TIMESTAMP DEFAULT CURRENT_TIMESTAMP, FOREIGN KEY(id_structure) REFERENCES structure(id_structure) ON DELETE CASCADE)",
            "CREATE TABLE valve_size(id_valve_size INTEGER PRIMARY KEY NOT NULL, name TEXT)",
            "CREATE TABLE radiator_type(id_radiator_type INTEGER PRIMARY KEY NOT NULL, name TEXT)",
            "CREATE TABLE radiator(id_radiator INTEGER PRIMARY KEY NOT NULL, id_room INTEGER NOT NULL, id_valve_size INTEGER NOT NULL, id_sensor INTEGER NOT NULL, id_radiator_type INTEGER NOT NULL, name TEXT, flow_temperature REAL, return_temperature REAL, size_x REAL, size_y REAL, size_z REAL, FOREIGN KEY(id_room) REFERENCES room(id_room) ON DELETE CASCADE, FOREIGN KEY(id_valve_size) REFERENCES valve_size(id_valve_size), FOREIGN KEY(id_radiator_type) REFERENCES radiator_type(id_radiator_type))",
            "INSERT INTO valve_size(id_valve_size) VALUES (1),(2),(3),(4),(5),(6),(7),(8),(9),(10),(11),(12),(13),(14)",
            "INSERT INTO radiator_type(id_radiator_type) VALUES (1),(2),(3)",
        };

        /// <summary>
        /// Here project has replaced structure, but it still keys on id_structure. Floor heating
        /// detail lives in project_manifolds and manifold_circuits, and manifold_circuits has no
        /// foreign key. The trigger adds each inserted radiator's flow to its room's total_flow.
        /// For example, a radiator row with flow 12 raises room total_flow from 0 to 12 at the
        /// moment of insertion.
        /// </summary>
        private static readonly string[] V38 =
        {
            "CREATE TABLE client(id_client INTEGER PRIMARY KEY NOT NULL, full_name TEXT NOT NULL, street_name TEXT NOT NULL, street_number TEXT NOT NULL, city TEXT NOT NULL, post_code TEXT NOT NULL, phone TEXT NOT NULL, email TEXT, added TIMESTAMP DEFAULT CURRENT_TIMESTAMP, company TEXT, country TEXT)",
            "CREATE TABLE project(id_structure INTEGER PRIMARY KEY NOT NULL, id_client INTEGER NOT NULL, street_name TEXT NOT NULL, street_number TEXT NOT NULL, city TEXT NOT NULL, post_code TEXT NOT NULL, country TEXT, use_clients_address INTEGER NOT NULL DEFAULT 0, name TEXT NOT NULL, use_clients_name INTEGER NOT NULL DEFAULT 0, is_radiator_system INTEGER NOT NULL DEFAULT 0, flow_temperature REAL, return_temperature REAL, differential_pressure REAL, total_flow REAL NOT NULL DEFAULT 0, total_emissions REAL NOT NULL DEFAULT 0, is_floor_heating_system INTEGER NOT NULL DEFAULT 0, floor_heating_flow_temperature REAL, floor_heating_return_temperature REAL, added TIMESTAMP DEFAULT CURRENT_TIMESTAMP, FOREIGN KEY(id_client) REFERENCES client(id_client) ON DELETE CASCADE)",
            "CREATE TABLE room(id_room INTEGER PRIMARY KEY NOT NULL, id_structure INTEGER NOT NULL, identifier_number INTEGER NOT NULL, name TEXT NOT NULL, size_x REAL, size_y REAL, size_z REAL, total_flow REAL NOT NULL DEFAULT 0, total_emissions REAL NOT NULL DEFAULT 0, added TIMESTAMP DEFAULT CURRENT_TIMESTAMP, FOREIGN KEY(id_structure) REFERENCES project(id_structure) ON DELETE CASCADE)",
            "CREATE TABLE radiator(id_radiator INTEGER PRIMARY KEY NOT NULL, id_room INTEGER NOT NULL, name TEXT, type TEXT NOT NULL, width INTEGER, height INTEGER, special_dimension INTEGER, valve TEXT NOT NULL, valve_variant TEXT NOT NULL, valve_sensor TEXT NOT NULL, created_in_region TEXT NOT NULL, flow REAL NOT NULL DEFAULT 0, flow_temperature REAL, return_temperature REAL, emissions REAL NOT NULL DEFAULT 0, presetting TEXT NOT NULL DEFAULT 1, added TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP, FOREIGN KEY(id_room) REFERENCES room(id_room) ON DELETE CASCADE)",
            "CREATE TABLE project_manifolds(id_structure INTEGER NOT NULL, manifold_type TEXT, FOREIGN KEY(id_structure) REFERENCES project(id_structure) ON DELETE CASCADE)",
            "CREATE TABLE manifold_circuits(id_structure INTEGER NOT NULL, length INTEGER)",
            "CREATE TRIGGER flow_emission_sum_room AFTER INSERT ON radiator BEGIN UPDATE room SET total_flow = total_flow + NEW.flow WHERE id_room = NEW.id_room; END",
        };

        /// <summary>
        /// Keys are renamed to client_id, project_id, room_id and radiator_id and use
        /// AUTOINCREMENT, so a row inserted without an id gets the next number in insert order.
        /// Address columns are all NOT NULL. This layout has no foreign keys and no trigger. Floor
        /// heating fields sit on project and room, and added is stored as TEXT.
        /// </summary>
        private static readonly string[] V39 =
        {
            "CREATE TABLE client(client_id INTEGER PRIMARY KEY AUTOINCREMENT, full_name TEXT NOT NULL, street_name TEXT NOT NULL, street_number TEXT NOT NULL, city TEXT NOT NULL, post_code TEXT NOT NULL, country TEXT NOT NULL, phone TEXT NOT NULL, email TEXT NOT NULL, company TEXT NOT NULL, added TEXT NOT NULL DEFAULT CURRENT_TIMESTAMP)",
            "CREATE TABLE project(project_id INTEGER PRIMARY KEY AUTOINCREMENT, client_id INTEGER NOT NULL, name TEXT NOT NULL, use_clients_name INTEGER NOT NULL DEFAULT 0, street_name TEXT NOT NULL, street_number TEXT NOT NULL, city TEXT NOT NULL, post_code TEXT NOT NULL, country TEXT NOT NULL, use_clients_address INTEGER NOT NULL DEFAULT 0, is_radiator_system INTEGER NOT NULL DEFAULT 0, radiator_flow_temperature REAL, radiator_return_temperature REAL, radiator_differential_pressure REAL, radiator_total_flow REAL NOT NULL DEFAULT 0, radiator_total_emissions REAL NOT NULL DEFAULT 0, is_floor_heating_system INTEGER NOT NULL DEFAULT 0, floor_heating_manifold_type TEXT, floor_heating_temperature_difference INTEGER, floor_heating_target_temperature INTEGER, floor_heating_pipe_center_distance REAL, floor_heating_pipe_type TEXT, floor_heating_concrete_thickness INTEGER, floor_heating_flow_meter INTEGER, added TEXT NOT NULL DEFAULT CURRENT_TIMESTAMP)",
            "CREATE TABLE room(room_id INTEGER PRIMARY KEY AUTOINCREMENT, project_id INTEGER NOT NULL, name TEXT NOT NULL, radiator_total_flow REAL NOT NULL DEFAULT 0, radiator_total_emissions REAL NOT NULL DEFAULT 0, floor_heating_room_type TEXT, floor_heating_room_size INTEGER, floor_heating_heat_loss INTEGER, floor_heating_floor_type TEXT, floor_heating_flooring_height INTEGER, floor_heating_supply_pipe_length INTEGER, floor_heating_circuits_sizes TEXT, added TEXT NOT NULL DEFAULT CURRENT_TIMESTAMP)",
            "CREATE TABLE radiator(radiator_id INTEGER PRIMARY KEY AUTOINCREMENT, room_id INTEGER NOT NULL, type TEXT NOT NULL, width INTEGER NOT NULL, height INTEGER NOT NULL, special_dimension INTEGER, valve TEXT NOT NULL, valve_variant TEXT NOT NULL, valve_sensor TEXT NOT NULL, created_in_region TEXT NOT NULL, flow REAL NOT NULL DEFAULT 0, emissions REAL NOT NULL DEFAULT 0, presetting TEXT NOT NULL DEFAULT '1', added TEXT NOT NULL DEFAULT CURRENT_TIMESTAMP)",
        };

        /// <summary>
        /// Held open for the builder's whole life; every Row and Sql call goes through it until
        /// Dispose.
        /// </summary>
        private readonly SQLiteConnection db;

        /// <summary>Creates the old database of the device at DeviceDir, in the layout of version 13, 38 or 39.</summary>
        public LegacyDbBuilder(string deviceDir, int version)
        {
            // SQLite creates a missing database file but not a missing folder, so the databases
            // folder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(PathIn(deviceDir)));
            db = new SQLiteConnection(PathIn(deviceDir));
            // Only 13, 38 and 39 have a layout. Any other version throws before any statement
            // runs, although opening the connection above has already created the file.
            var schema = version switch { 13 => V13, 38 => V38, 39 => V39, _ => throw new ArgumentException($"no layout for version {version}") };
            // Statements run in array order, so the tables exist before the INSERTs that fill them
            // and before the version-38 trigger that refers to them.
            foreach (var sql in schema) db.Execute(sql);
            db.Execute($"PRAGMA user_version = {version}");
        }

        /// <summary>
        /// The tests also use this path to check what the app shares and what it names in its error
        /// log.
        /// </summary>
        public static string PathIn(string deviceDir) => Path.Combine(deviceDir, "databases", "DorreviaInstaller.db");

        /// <summary>
        /// The migrated copy is a separate file beside the old one. Its JSON backup is expected at
        /// this same path with ".json" appended.
        /// </summary>
        public static string MigratedPathIn(string deviceDir) => Path.Combine(deviceDir, "databases", "DorreviaInstaller.migrated.db");

        /// <summary>Inserts one row; the values are bound as parameters.</summary>
        public LegacyDbBuilder Row(string table, string columns, params object[] values)
        {
            // Each value gets one placeholder, so three values give "?, ?, ?". The table and
            // column names are pasted into the SQL as written. The column list must have as many
            // entries as there are values, or SQLite rejects the insert.
            var marks = string.Join(", ", values.Select(_ => "?"));
            // The values are bound to the placeholders in order, and a C# null is stored as SQL
            // NULL, as with the version-13 radiator whose size_z is null.
            db.Execute($"INSERT INTO {table}({columns}) VALUES ({marks})", values);
            // Returning the builder lets calls chain, as in db.Row(...).Row(...).
            return this;
        }

        /// <summary>Runs one statement, for a layout between the ones above.</summary>
        public LegacyDbBuilder Sql(string sql)
        {
            // Used to reshape a layout after the constructor has run, for example by dropping and
            // re-creating project and then setting user_version to 32.
            db.Execute(sql);
            return this;
        }

        /// <summary>A single value read from the migrated copy of the device at DeviceDir.</summary>
        public static T Migrated<T>(string deviceDir, string sql)
        {
            // Opens a new connection to the migrated file for each read and closes it when the
            // value has been returned.
            using var migrated = new SQLiteConnection(MigratedPathIn(deviceDir));
            // Returns the first column of the first row, converted to T; for example, count(*)
            // comes back as int and group_concat as string.
            return migrated.ExecuteScalar<T>(sql);
        }

        /// <summary>
        /// The tests dispose the builder before the app starts, so the old file is closed before
        /// the app opens it.
        /// </summary>
        public void Dispose() => db.Dispose();
    }
}
