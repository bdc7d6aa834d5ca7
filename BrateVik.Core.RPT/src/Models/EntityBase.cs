/*
 * Supplies the Id, Type and Key columns shared by entities that are looked up by key.
 */
using System;
using SQLite;

namespace BrateVik.Core.RPT.Models
{
    public abstract class EntityBase
    {
        [Column("Id"), PrimaryKey]
        public int Id { get; set; }

        [Column("Type")]
        public string Type { get; set; }

        [Column("Key"), Indexed]
        public string Key { get; set; }

        /// <summary>
        /// Key is not kept in sync with Type automatically; call this after setting Type.
        /// </summary>
        public void UpdateKeyFromType()
        {
            this.Key = EntityBase.GetKeyFromType(this.Type);
        }
        public static string GetKeyFromType(string type)
        {
            return BrateVik.Core.Helpers.DescribedEntityHelper.StringToId(type);
        }
    }
}
