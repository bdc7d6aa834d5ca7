/*
 * Maps a row of the ValveVariants table to a ValveVariantDto.
 */
#region Using Statements

using BrateVik.Core.RPT.Models.Dtos;
using SQLite;

#endregion

namespace BrateVik.Core.RPT.Models
{
  [Table("ValveVariants")]
  public class ValveVariantModel : EntityBase
  {
    #region Methods
    /// <summary>
    /// Copies Id, Key and Type, which come from EntityBase, into a new DTO on each call.
    /// </summary>
    public ValveVariantDto ToDto()
    {
      return new ValveVariantDto
      {
        Id = Id,
        Key = Key,
        Type = Type
      };
    }
    #endregion
  }
}
