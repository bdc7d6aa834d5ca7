/*
 * Maps the Categories table using only the inherited Id, Name and Key columns.
 */
using SQLite;

namespace BrateVik.Core.TRT.Models
{
    [Table("Categories")]
    public class CategoryModel : EntityBase
    {
    }
}
