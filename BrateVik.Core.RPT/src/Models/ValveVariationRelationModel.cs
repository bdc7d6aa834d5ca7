/*
 * Stores one link between a valve and a valve variation in a SQLite-net table, with a flag to
 * ignore presetting.
 */
#region

using SQLite;

#endregion

namespace BrateVik.Core.RPT.Models
{
  [Table("ValveVarationRelations")]
  public class ValveVariationRelationModel
  {
    #region Properties
    /// <summary>
    /// ValveId and ValveVariationId together form the composite index ValveVariationLookup, with
    /// ValveId first, so lookups go by valve and then by variation.
    /// </summary>
    [Indexed("ValveVariationLookup", 1)]
    [Column("ValveId")]
    public int ValveId { get; set; }

    [Indexed("ValveVariationLookup", 2)]
    [Column("ValveVariationId")]
    public int ValveVariationId { get; set; }

    [Column("IgnorePresetting")]
    public bool IgnorePresetting { get; set; }
    #endregion
  }
}
