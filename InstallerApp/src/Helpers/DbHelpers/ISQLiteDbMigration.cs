/*
 * Contract for one database migration step that a migrator runs forward or backward.
 */
using System.Threading.Tasks;

namespace InstallerApp.Helpers.DbHelpers
{
    public interface ISQLiteDbMigration
    {
        Task Upgrade(ISQLiteDbMigrator migrator);

        Task Downgrade(ISQLiteDbMigrator migrator);
    }
}
