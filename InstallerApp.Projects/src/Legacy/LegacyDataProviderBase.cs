/*
 * Defines the legacy-data contract and a base class that tracks migration with one flag in the
 * projects store, where a value of 1 means migration is done. Subclasses supply the database file
 * names, the client lookup and issue reporting.
 */
using InstallerApp.Projects.Models;
using Newtonsoft.Json.Linq;

namespace InstallerApp.Projects.Legacy;

public interface ILegacyDataProvider
{
    string DbFileName { get; }
    string MigratedDbFileName { get; }

    /// <summary>
    /// Check whether the current app-setup requires migratin
    /// </summary>
    Task<bool> IsMigrationRequired();
    Task<bool> HasLegacyClients();
    Task MigrationDidComplete();
    Task<Client[]> GetClients();
    void ReportIssue();
}

public abstract class LegacyDataProviderBase : ILegacyDataProvider
{
    const string MigrationFalgKey = "legacy-migration-target";
    const int MigrationFalgValue = 1;

    public abstract string DbFileName { get; }
    public abstract string MigratedDbFileName { get; }

    public BrateVik.Mobile.Core.Handlers.StoreHandler StoreHandler => BrateVik.Mobile.Core.App.GetRegisteredHandler<BrateVik.Mobile.Core.Handlers.StoreHandler>("store", ProjectsModule.Scope);

    /// <summary>
    /// Check whether the current app-setup requires migratin
    /// </summary>
    public async Task<bool> IsMigrationRequired()
    {
        // A missing flag counts as 0, so an unset flag means migration is still pending.
        var codeInt = await StoreHandler.GetValue(MigrationFalgKey) ?? JToken.FromObject(0);

        var result = codeInt.Value<int>() != MigrationFalgValue;

        // With no legacy clients there is nothing to migrate, so the flag is set here and later
        // calls return false without checking clients again.
        if (result && !await HasLegacyClients())
        {
            await MigrationDidComplete();
            return false;
        }

        return result;
    }

    public abstract Task<bool> HasLegacyClients();
    public abstract Task<Client[]> GetClients();
    public abstract void ReportIssue();

    public Task MigrationDidComplete()
    {
       return  StoreHandler.Set(MigrationFalgKey, JToken.FromObject(MigrationFalgValue));
    }
}
