/*
 * Row of the Manifolds table, returned per country by GetManifolds; CountryIso is kept exactly as
 * set, without normalization.
 */
using SQLite;

namespace BrateVik.Core.RENVIVEX.Models
{
    [Table("Manifolds")]
    public class ManifoldModel
    {
        [Column("Name")]
        public string Name { get; set; }

        [Column("CountryIso")]
        public string CountryIso { get; set; }

        [Column("CodeNumber")]
        public string CodeNumber { get; set; }
    }
}
