/*
 * Maps a Sizes row using only the Id, Name and Key columns inherited from EntityBase.
 */
using SQLite;

namespace BrateVik.Core.HBT.Models
{
    [Table("Sizes")]
    public class SizeModel : EntityBase
    {
    }
}
