/*
 * Shared base for the SQLite entities, with an Id primary key, a Name and an indexed Key column.
 * Key can be derived from Name through DescribedEntityHelper.StringToId.
 */
using BrateVik.Core.Helpers;
using SQLite;

namespace BrateVik.Core.TRT.Models
{
    public abstract class EntityBase
    {
        public const string IdColumnName = nameof(Id);

        [Column(nameof(Id))]
        [PrimaryKey]
        public int Id { get; set; }

        [Column(nameof(Name))]
        public string Name { get; set; }

        [Column(nameof(Key))]
        [Indexed]
        public string Key { get; set; }

        /// <summary>
        /// Overwrites Key from the current Name, so Name must be set first for key lookups to find
        /// the row.
        /// </summary>
        public void UpdateKeyFromName()
        {
            this.Key = GetKeyFromName(Name);
        }

        public static string GetKeyFromName(string name)
        {
            return DescribedEntityHelper.StringToId(name);
        }
    }
}
