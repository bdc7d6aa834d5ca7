/*
 * Loads every client with its projects, rooms and radiators from the migrated legacy database, and
 * sets up the migrator that builds that database from the legacy file. GetClients reads
 * LegacyDb.MigratedDbPath, the same path the migrator passes to its base as the migrated database
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;

using InstallerApp.Droid.Modules.Projects.Legacy.LegacyDbModels;
using InstallerApp.Droid.Modules.Projects.Legacy.LegacyMigrations;
using InstallerApp.Helpers.DbHelpers;

namespace InstallerApp.Droid.Modules.Projects.Legacy;

public class LegacyDbReader
{
    public static async Task<List<Client>> GetClients()
    {
        // use the migrated db as source; its added columns hold SQLite's text timestamps in UTC, not ticks
        var ctx = new SQLiteAsyncConnection(LegacyDb.MigratedDbPath.AbsolutePath, storeDateTimeAsTicks: false);

        List<Client> clients = null;

        try
        {
            var dbClients = await ctx.Table<Client>().ToListAsync();
            clients = dbClients.Where(x => x != null).ToList();

            var projects = await ctx.Table<Project>().ToListAsync();

            var rooms = await ctx.Table<Room>().ToListAsync();

            var radiators = await ctx.Table<Radiator>().ToListAsync();

            // Children are attached to parents in memory by matching ids. For example, a project
            // with ClientId 5 goes into the Projects list of the client whose ClientId is 5. Rows
            // whose parent id matches nothing are loaded but cannot be reached from any returned
            // client.
            clients.ForEach(c => c.Projects = projects.Where(x => x?.ClientId == c.ClientId).ToList());
            projects.ForEach(p => p.Rooms = rooms.Where(x => x?.ProjectId == p.ProjectId).ToList());
            rooms.ForEach(r => r.Radiators = radiators.Where(x => x?.RoomId == r.RoomId).ToList());
        }
        finally
        {
            // This runs even when a query throws, and the exception still propagates. A caller
            // therefore never receives the null initial value.
            await ctx.CloseAsync();
        }

        return clients;
    }
}

public class LegacyDbMigrator : SQLiteDbMigrator
{
    /// <summary>
    /// The target version comes from MIGRATION_40.Version, the same constant used to register the
    /// last migration.
    /// </summary>
    public LegacyDbMigrator() :
        base(
            LegacyDb.Path.AbsolutePath,
            version: Migrations.MIGRATION_40.Version,
            migratedDbBaseName: LegacyDb.MigratedDbPath.AbsolutePath)
    {
        RegisterMigration<LegacyMigrations.MIGRATION_14>(LegacyMigrations.MIGRATION_14.Version);
        RegisterMigration<LegacyMigrations.MIGRATION_33>(LegacyMigrations.MIGRATION_33.Version);
        RegisterMigration<LegacyMigrations.MIGRATION_38>(LegacyMigrations.MIGRATION_38.Version);
        RegisterMigration<LegacyMigrations.MIGRATION_39>(LegacyMigrations.MIGRATION_39.Version);
        RegisterMigration<Migrations.MIGRATION_40>(Migrations.MIGRATION_40.Version);
    }
}
