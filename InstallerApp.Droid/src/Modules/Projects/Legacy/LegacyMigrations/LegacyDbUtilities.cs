/*
 * Extension helpers on SQLiteAsyncConnection that let migrations check whether a table exists, or
 * has a named column, before they alter it.
 */
using System.Linq;
using System.Threading.Tasks;
using SQLite;

using InstallerApp.Helpers.DbHelpers;

namespace InstallerApp.Droid.Modules.Projects.Legacy.LegacyMigrations;

public static class LegacyDbUtilities
{
    public static Task<bool> CheckTableExistence(this SQLiteAsyncConnection db, string tableName)
    {
        return SQLiteDbInfo.TableExists(db, tableName);
    }

    public static async Task<bool> TableHasColumn(this SQLiteAsyncConnection db, string tableName, string searchColumnName)
    {
        var tableData = await SQLiteDbTableInfo.GetColumnInfo(db, tableName);
        // The match ignores case, so searching for "ID_VALVE_SIZE" finds id_valve_size.
        return tableData.Any(x => x.Name.Equals(searchColumnName, System.StringComparison.OrdinalIgnoreCase));
    }
}
