using SQLite;

using BrateVik.Core.Helpers;

namespace BrateVik.Core.HBT.Models
{
    /// <summary>
    /// Shared Id, Name and Key columns; lookups by Key depend on Key holding the StringToId form of
    /// Name.
    /// </summary>
    public abstract class EntityBase
    {
        [Column("Id"), PrimaryKey]
        public int Id { get; set; }

        [Column("Name")]
        public string Name { get; set; }

        [Column("Key"), Indexed]
        public string Key { get; set; }

        /// <summary>
        /// Calculates <see cref="Key"/> based on <see cref="Name"/> using <see cref="DescribedEntityHelper.StringToId(string)"/> method.
        /// Make sure <see cref="Name"/> is set prior to this method call.
        /// </summary>
        public void UpdateKeyFromName()
        {
            // A null Name leaves Key as whatever StringToId returns for null.
            this.Key = GetKeyFromName(this.Name);
        }

        /// <summary>
        /// Calculates <see cref="Key"/> value based on <paramref name="name"/> using <see cref="DescribedEntityHelper.StringToId(string)"/> method.
        /// </summary>
        public static string GetKeyFromName(string name)
        {
            return DescribedEntityHelper.StringToId(name);
        }
    }
}
