/*
 * The Android side of the old-app migration. It locates the old database and its migrated copy in
 * the app's databases folder. To read clients, it runs the legacy migrator and then the legacy
 * reader, converting each client to the current model.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using BrateVik.Mobile.Core;
using InstallerApp.Projects.Legacy;

namespace InstallerApp.Droid.Modules.Projects.Legacy;

/// <summary>
/// The old app's database file in the device's databases folder, and the migrated copy beside it.
/// </summary>
public static class LegacyDb
{
    /// <summary>
    /// The file name comes from the legacy client model, and both paths are built from it.
    /// </summary>
    private static readonly string DbName = new LegacyDbModels.Client().DbName;

    public static Java.IO.File Path => Application.Context.GetDatabasePath(DbName);

    public static Java.IO.File MigratedDbPath => Application.Context.GetDatabasePath(System.IO.Path.GetFileNameWithoutExtension(DbName) + ".migrated.db");
}

/// <summary>
/// Reads the old app's clients through the legacy migrations.
/// </summary>
public class LegacyDataProvider : LegacyDataProviderBase
{
    public override string DbFileName => LegacyDb.Path.AbsolutePath;

    public override string MigratedDbFileName => LegacyDb.MigratedDbPath.AbsolutePath;

    public override async Task<bool> HasLegacyClients() => (await ReadClients()).Any();

    public override async Task<InstallerApp.Projects.Models.Client[]> GetClients() => (await ReadClients()).Select(c => c.Migrate()).ToArray();

    public override void ReportIssue() => App.LogError($"Legacy migration failed: old database {DbFileName}, migrated database {MigratedDbFileName}");

    private async Task<List<LegacyDbModels.Client>> ReadClients()
    {
        // Without an old database file, neither the migrator nor the reader runs and the answer is
        // empty, so HasLegacyClients is false.
        if (!File.Exists(DbFileName)) return new List<LegacyDbModels.Client>();
        await new LegacyDbMigrator().Migrate();
        return await LegacyDbReader.GetClients();
    }
}
