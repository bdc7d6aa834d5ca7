/*
 * Rebuilds the radiator table three times. Each rebuild renames the table to radiator_tmp, creates
 * the new definition, copies the rows across and drops radiator_tmp. It then rewrites the copied
 * numeric catalogue ids into text names. Finally the catalogue tables are dropped. Each rebuild is
 * guarded by a column that the rebuild itself removes, so on a database where a step has already
 * run, that step is skipped.
 */
using System.Threading.Tasks;

using InstallerApp.Helpers.DbHelpers;

namespace InstallerApp.Droid.Modules.Projects.Legacy.LegacyMigrations;

// Introduce properties for new catalog approach (WI50340).
// Add/delete/migrate data in radiator table.
// Delete all catalog data.
public class MIGRATION_38 : SQLiteDbUpgrade
{
    /// <summary>
    /// This is the version number under which LegacyDbMigrator registers this upgrade.
    /// </summary>
    public const int Version = 38;

    /// <summary>
    /// The order matters because each step reads columns the previous step created. Step two copies
    /// valve_sensor, made by step one. Step three copies valve and valve_variant, made by step two.
    /// The catalogue tables are dropped only after the radiator table no longer declares foreign
    /// keys to them.
    /// </summary>
    public override async Task Upgrade(ISQLiteDbMigrator migrator)
    {
        migrator.LogInfo("Executing UpdateRadiatorTableValveSensorColumn");
        await UpdateRadiatorTableValveSensorColumn(migrator);

        migrator.LogInfo("Executing UpdateRadiatorTableValveSizeId");
        await UpdateRadiatorTableValveSizeId(migrator);

        migrator.LogInfo("Executing UpdateRadiatorTableWithEmbeddedRadiatorType");
        await UpdateRadiatorTableWithEmbeddedRadiatorType(migrator);

        migrator.LogInfo("Executing DeleteCatalogueData");
        await DeleteCatalogueData(migrator);
    }

    private async Task UpdateRadiatorTableValveSensorColumn(ISQLiteDbMigrator migrator)
    {
        // id_valve_sensor is the column this step replaces with valve_sensor. Once the step has
        // run, the check fails and the rebuild is not repeated.
        if (!await migrator.Db.TableHasColumn("radiator", "id_valve_sensor"))
        {
            migrator.LogInfo("Skip UpdateRadiatorTableValveSensorColumn. " +
                    "Column 'id_valve_sensor' does not exist in table 'radiator'");
            return;
        }

        // radiator_tmp must keep the old rows until the copy has finished, because the drop below
        // removes it. Each rebuild in this class reuses the same temporary name and drops it
        // before the next rebuild starts.
        var renameOldTable = "ALTER TABLE radiator RENAME TO radiator_tmp;";

        var v35CreateRadiatorTable = @"
                        CREATE TABLE radiator(
                            id_radiator INTEGER PRIMARY KEY NOT NULL,
                            id_room INTEGER NOT NULL,
                            id_valve_size INTEGER NOT NULL,
                            valve_sensor INTEGER NOT NULL,
                            id_radiator_type INTEGER NOT NULL,
                            id_radiator_sub_type INTEGER,
                            created_in_region TEXT NOT NULL,
                            name TEXT,
                            flow_temperature REAL,
                            return_temperature REAL,
                            height REAL,
                            width REAL,
                            depth REAL,
                            flow REAL NOT NULL DEFAULT 0,
                            emissions REAL NOT NULL DEFAULT 0,
                            presetting TEXT NOT NULL DEFAULT 1,
                            added TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        FOREIGN KEY(id_room) REFERENCES room(id_room) ON DELETE CASCADE,
                        FOREIGN KEY(id_valve_size) REFERENCES valve_size(id_valve_size),
                        FOREIGN KEY(id_radiator_type) REFERENCES radiator_type(id_radiator_type),
                        FOREIGN KEY(id_radiator_sub_type) REFERENCES radiator_sub_type(id_radiator_sub_type)
                        );";

        // The INSERT and SELECT lists are paired by position, which is how id_valve_sensor lands
        // in valve_sensor. A column added to one list must be added at the same place in the
        // other.
        var copyOldDataToNewSchema = @"
                    INSERT INTO radiator(
                        id_radiator, id_room, id_valve_size, valve_sensor,
                        id_radiator_type, id_radiator_sub_type, created_in_region, name,
                        flow_temperature, return_temperature,
                        height, width, depth,
                        added,
                        flow, emissions, presetting)
                    SELECT
                        id_radiator, id_room, id_valve_size, id_valve_sensor,
                        id_radiator_type, id_radiator_sub_type, created_in_region, name,
                        flow_temperature, return_temperature,
                        height, width, depth,
                        added,
                        flow, emissions, presetting
                    FROM radiator_tmp;";

        var dropTemporaryRadiatorTable = "DROP TABLE radiator_tmp;";

        migrator.LogInfo("Executing renameOldTable");
        await migrator.Db.ExecuteAsync(renameOldTable);

        migrator.LogInfo("Executing v35CreateRadiatorTable");
        await migrator.Db.ExecuteAsync(v35CreateRadiatorTable);

        migrator.LogInfo("Executing copyOldDataToNewSchema");
        await migrator.Db.ExecuteAsync(copyOldDataToNewSchema);

        migrator.LogInfo("Executing dropTemporaryRadiatorTable");
        await migrator.Db.ExecuteAsync(dropTemporaryRadiatorTable);

        // Each call rewrites one numeric id into a name in place; for example, valve_sensor 4
        // becomes 'ECO'. None of the names is numeric, so a row that has been renamed cannot match
        // a later WHERE. The INTEGER column keeps such non-numeric text as text. Rows with an id
        // outside 1 to 14 keep their number.
        await PerformValveSensorMapping(1, "RA2000");
        await PerformValveSensorMapping(2, "RAW");
        await PerformValveSensorMapping(3, "RAX");
        await PerformValveSensorMapping(4, "ECO");
        await PerformValveSensorMapping(5, "CONNECT");
        await PerformValveSensorMapping(6, "TWA");
        await PerformValveSensorMapping(7, "RASC");
        await PerformValveSensorMapping(8, "RASC2");
        await PerformValveSensorMapping(9, "RASCK");
        await PerformValveSensorMapping(10, "RASD2");
        await PerformValveSensorMapping(11, "RAE");
        await PerformValveSensorMapping(12, "RAEK");
        await PerformValveSensorMapping(13, "RTW");
        await PerformValveSensorMapping(14, "MANUAL");

        // This local function captures migrator and can be called above its declaration.
        // Parameters bind in order: newName goes to SET and oldId goes to WHERE.
        Task PerformValveSensorMapping(
            int oldId,
            string newName)
        {
            migrator.LogInfo($"performValveSensorMapping: OldId: {oldId}. newName: {newName}.");
            return migrator.Db.ExecuteAsync("UPDATE radiator SET valve_sensor = ? WHERE valve_sensor = ?;", newName, oldId);
        }
    }

    private async Task UpdateRadiatorTableValveSizeId(ISQLiteDbMigrator migrator)
    {
        // id_valve_size is dropped by this rebuild, so a database that has already been converted
        // skips the step.
        if (!await migrator.Db.TableHasColumn("radiator", "id_valve_size"))
        {
            migrator.LogInfo("Skip UpdateRadiatorTableValveSizeId. Column 'id_valve_size' does not exist in table 'radiator'");
            return;
        }

        var renameOldTable = "ALTER TABLE radiator RENAME TO radiator_tmp;";

        // This definition drops the valve_size foreign key and replaces id_valve_size with the
        // text columns valve and valve_variant.
        var v36CreateRadiatorTable = @"
                    CREATE TABLE radiator(
                        id_radiator INTEGER PRIMARY KEY NOT NULL,
                        id_room INTEGER NOT NULL,
                        valve TEXT NOT NULL,
                        valve_variant TEXT NOT NULL,
                        valve_sensor INTEGER NOT NULL,
                        id_radiator_type INTEGER NOT NULL,
                        id_radiator_sub_type INTEGER,
                        created_in_region TEXT NOT NULL,
                        name TEXT,
                        flow_temperature REAL,
                        return_temperature REAL,
                        height REAL,
                        width REAL,
                        depth REAL,
                        flow REAL NOT NULL DEFAULT 0,
                        emissions REAL NOT NULL DEFAULT 0,
                        presetting TEXT NOT NULL DEFAULT 1,
                        added TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    FOREIGN KEY(id_room) REFERENCES room(id_room) ON DELETE CASCADE,
                    FOREIGN KEY(id_radiator_type) REFERENCES radiator_type(id_radiator_type),
                    FOREIGN KEY(id_radiator_sub_type) REFERENCES radiator_sub_type(id_radiator_sub_type)
                    )";

        // The old id_valve_size number is copied into valve as a placeholder until the mapping
        // below runs. valve_variant receives '' to satisfy NOT NULL. Rows whose id is not mapped
        // keep both of these values.
        var copyOldDataToNewSchema = @"
                    INSERT INTO radiator(
                        id_radiator, id_room, valve, valve_variant, valve_sensor,
                        id_radiator_type, id_radiator_sub_type, created_in_region, name,
                        flow_temperature, return_temperature,
                        height, width, depth,
                        added,
                        flow, emissions, presetting)
                    SELECT
                        id_radiator, id_room, id_valve_size, '', valve_sensor, 
                        id_radiator_type, id_radiator_sub_type, created_in_region, name, 
                        flow_temperature, return_temperature, 
                        height, width, depth, 
                        added, 
                        flow, emissions, presetting
                    FROM radiator_tmp;";

        var dropTemporaryRadiatorTable = "DROP TABLE radiator_tmp;";

        migrator.LogInfo("Executing renameOldTable");
        await migrator.Db.ExecuteAsync(renameOldTable);

        migrator.LogInfo("Executing v36CreateRadiatorTable");
        await migrator.Db.ExecuteAsync(v36CreateRadiatorTable);

        migrator.LogInfo("Executing copyOldDataToNewSchema");
        await migrator.Db.ExecuteAsync(copyOldDataToNewSchema);

        migrator.LogInfo("Executing dropTemporaryRadiatorTable");
        await migrator.Db.ExecuteAsync(dropTemporaryRadiatorTable);

        // Each old valve size id becomes a valve name and a variant; for example, old id 6 becomes
        // valve 'RA-UN' with variant 'DN_15'. Different old ids can produce the same pair, as ids
        // 5 and 10 both do.
        await PerformValveAndValveVariantMapping(1, "RA-N", "DN_10");
        await PerformValveAndValveVariantMapping(2, "RA-N", "DN_15");
        await PerformValveAndValveVariantMapping(3, "RA-N", "DN_20");
        await PerformValveAndValveVariantMapping(4, "RA-N", "DN_25");
        await PerformValveAndValveVariantMapping(5, "RA-UN", "DN_10");
        await PerformValveAndValveVariantMapping(6, "RA-UN", "DN_15");
        await PerformValveAndValveVariantMapping(7, "RA-DV", "DN_10");
        await PerformValveAndValveVariantMapping(8, "RA-DV", "DN_15");
        await PerformValveAndValveVariantMapping(9, "RA-DV", "DN_20");
        await PerformValveAndValveVariantMapping(10, "RA-UN", "DN_10");
        await PerformValveAndValveVariantMapping(11, "RA-U", "DN_11");
        await PerformValveAndValveVariantMapping(12, "RA-UN", "DN_15");
        await PerformValveAndValveVariantMapping(13, "RLV-KDV", "WITH_RA_N_BIV");
        await PerformValveAndValveVariantMapping(14, "RLV-KDV", "WITH_RA_U_BIV");

        Task PerformValveAndValveVariantMapping(
            int oldId,
            string valveName,
            string valveVariantName)
        {
            migrator.LogInfo($"performValveAndValveVariantMapping: OldId: {oldId}. valveName: {valveName}. valveVariantName: {valveVariantName}.");
            // valve holds the copied number as text because the column has TEXT affinity. SQLite
            // applies that affinity to the integer parameter in the comparison, so oldId 6 matches
            // the stored '6'.
            return migrator.Db.ExecuteAsync(@"
                    UPDATE radiator
                    SET

                        valve = ?,
                        valve_variant = ?
                    WHERE valve = ?", valveName, valveVariantName, oldId);
        }
    }

    private async Task UpdateRadiatorTableWithEmbeddedRadiatorType(ISQLiteDbMigrator migrator)
    {
        // depth is the column this rebuild folds into special_dimension and then removes.
        if (!await migrator.Db.TableHasColumn("radiator", "depth"))
        {
            migrator.LogInfo("Skip UpdateRadiatorTableValveSizeId. " +
                "Column 'radiator' does not exist in table 'radiator'");
            return;
        }

        // The new definition drops the foreign keys to radiator_type and radiator_sub_type.
        // IFNULL(depth, id_radiator_sub_type) fills special_dimension with depth when it is
        // present, otherwise with the sub type id. For example, depth NULL with sub type 3 gives
        // 3, which the mapping below turns into 20 for PANEL rows.
        var renameOldTable = "ALTER TABLE radiator RENAME TO radiator_tmp;";

        // depth removed
        // add type (not null), special_dimension
        var createNewRadiatorTable = @"
                    CREATE TABLE radiator(
                        id_radiator INTEGER PRIMARY KEY NOT NULL,
                        id_room INTEGER NOT NULL,
                        name TEXT,
                        type TEXT NOT NULL,
                        width INTEGER,
                        height INTEGER,
                        special_dimension INTEGER,
                        valve TEXT NOT NULL,
                        valve_variant TEXT NOT NULL,
                        valve_sensor TEXT NOT NULL,
                        created_in_region TEXT NOT NULL,
                        flow REAL NOT NULL DEFAULT 0,
                        flow_temperature REAL,
                        return_temperature REAL,
                        emissions REAL NOT NULL DEFAULT 0,
                        presetting TEXT NOT NULL DEFAULT 1,
                        added TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    FOREIGN KEY(id_room) REFERENCES room(id_room) ON DELETE CASCADE)";

        // ensure same order as in columns
        var copyOldDataToNewSchema = @"
                    INSERT INTO radiator(
                        id_radiator, id_room, name,
                        type, width, height, special_dimension,
                        valve, valve_variant, valve_sensor,
                        created_in_region,
                        flow, flow_temperature, return_temperature,
                        emissions, presetting,
                        added)
                    SELECT
                        id_radiator, id_room, name,
                        id_radiator_type, width, height, IFNULL(depth, id_radiator_sub_type), 
                        valve, valve_variant, valve_sensor, 
                        created_in_region, 
                        flow, flow_temperature, return_temperature, 
                        emissions, presetting, 
                        added
                    FROM radiator_tmp;";

        var dropTemporaryRadiatorTable = "DROP TABLE radiator_tmp;";

        migrator.LogInfo("Executing renameOldTable");
        await migrator.Db.ExecuteAsync(renameOldTable);

        migrator.LogInfo("Executing createNewRadiatorTable");
        await migrator.Db.ExecuteAsync(createNewRadiatorTable);

        migrator.LogInfo("Executing copyOldDataToNewSchema");
        await migrator.Db.ExecuteAsync(copyOldDataToNewSchema);

        migrator.LogInfo("Executing dropTemporaryRadiatorTable");
        await migrator.Db.ExecuteAsync(dropTemporaryRadiatorTable);

        // Types must be mapped first, because the special dimension updates only touch rows whose
        // type is already 'PANEL'. COLUMN and TOWEL rows keep the special_dimension value they
        // were copied with.
        await PerformRadiatorTypeMapping(1, "PANEL");
        await PerformRadiatorTypeMapping(2, "COLUMN");
        await PerformRadiatorTypeMapping(3, "TOWEL");

        // The new values (10, 11, 20, 21, 22, 30, 33) never overlap the old range 1 to 7. A row
        // changed by one call therefore cannot be matched again by a later call.
        await PerformRadiatorSpecialDimensionMapping(1, 10);
        await PerformRadiatorSpecialDimensionMapping(2, 11);
        await PerformRadiatorSpecialDimensionMapping(3, 20);
        await PerformRadiatorSpecialDimensionMapping(4, 21);
        await PerformRadiatorSpecialDimensionMapping(5, 22);
        await PerformRadiatorSpecialDimensionMapping(6, 30);
        await PerformRadiatorSpecialDimensionMapping(7, 33);

        Task PerformRadiatorTypeMapping(
            int oldId,
            string newName)
        {
            migrator.LogInfo($"performRadiatorTypeMapping: OldId: {oldId}. newName: {newName}.");
            // The copied id_radiator_type is stored as text in the TEXT type column, so oldId is
            // compared in its string form.
            return migrator.Db.ExecuteAsync("UPDATE radiator SET type = ? WHERE type = ?;", newName, oldId.ToString());
        }

        Task PerformRadiatorSpecialDimensionMapping(
            int oldSpecialDimensionId,
            int newSpecialDimensionId)
        {
            migrator.LogInfo($"performRadiatorSpecialDimensionMapping: oldSpecialDimensionId: {oldSpecialDimensionId}. newSpecialDimensionId: {newSpecialDimensionId}.");
            return migrator.Db.ExecuteAsync("UPDATE radiator SET special_dimension = ? WHERE type = 'PANEL' AND special_dimension = ?;", newSpecialDimensionId, oldSpecialDimensionId);
        }
    }

    /// <summary>
    /// The drops use DROP TABLE IF EXISTS, so a table that is already missing is passed over
    /// without an error.
    /// </summary>
    private async Task DeleteCatalogueData(ISQLiteDbMigrator migrator)
    {
        await DropTable("valve_region");
        await DropTable("valve_sensor_region");
        await DropTable("valve_size");
        await DropTable("valve_sensor_replaces_valve_sensor_old_product");
        await DropTable("valve_sensor_old_product");
        await DropTable("valve_sensor_product");
        await DropTable("valve_sensor");
        await DropTable("valve");
        await DropTable("radiator_type_width");
        await DropTable("radiator_type_height");
        await DropTable("radiator_type_depth");
        await DropTable("radiator_sub_type");
        await DropTable("radiator_type");
        await DropTable("compatibility_timer_replacement_product");
        await DropTable("compatibility_timer_table");
        await DropTable("timer_replacement_product");
        await DropTable("timer_product");

        Task DropTable(string tableName)
        {
            migrator.LogInfo("dropTable: tableName: " + tableName + ".");
            return migrator.Db.ExecuteAsync("DROP TABLE IF EXISTS " + tableName + ";");
        }
    }
}
