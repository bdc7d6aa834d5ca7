/*
 * Maps a SQLite table named Info that holds one row per owner, with the last action moment and UI
 * compatibility version.
 */
using SQLite;

namespace InstallerApp.Handlers.Core;

[Table("Info")]
public class InfoRow
{
    [PrimaryKey]
    public string OwenrId { get; set; }
    public string LastActionMoment { get; set; }
    public int LastUICompatibilityVersion { get; set; }
}
