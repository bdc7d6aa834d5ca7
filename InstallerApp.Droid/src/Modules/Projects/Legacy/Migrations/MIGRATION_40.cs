/*
 * Final migration at version 40. It changes no data and only logs the row count of the client,
 * project, room and radiator tables.
 */
using System.Threading.Tasks;

using InstallerApp.Droid.Modules.Projects.Legacy.LegacyDbModels;
using InstallerApp.Helpers.DbHelpers;

namespace InstallerApp.Droid.Modules.Projects.Legacy.Migrations;

public class MIGRATION_40 : SQLiteDbUpgrade
{
    public const int Version = 40;

    public override async Task Upgrade(ISQLiteDbMigrator migrator)
    {
        await CountRows<Client>(migrator);
        await CountRows<Project>(migrator);
        await CountRows<Room>(migrator);
        await CountRows<Radiator>(migrator);
    }

    private async Task CountRows<T>(ISQLiteDbMigrator migrator)
        where T : LegacyEntryBase, new()
    {
        // An instance is created only to read EntityName for the log, which is why T requires
        // new().
        var sample = new T();
        migrator.LogInfo("Counting rows of table " + sample.EntityName);

        var count = await migrator.Db.Table<T>().CountAsync();
        migrator.LogInfo($"Found {count} row in {sample.EntityName}");
    }
}
