/*
 * Row of the Attributes table, with a name and value trimmed when set, plus a NumericValue parsed
 * from the value and not stored.
 */
using SQLite;
using System;
using System.Globalization;

namespace BrateVik.Core.RENVIVEX.Models
{
    [Table("Attributes")]
    public class AttributeModel
    {
        [Column("Id"), PrimaryKey]
        public int Id { get; set; }

        [Column("Name")]
        string _Name { get; set; }
        public string Name
        {
            get => _Name;
            set => _Name = value?.Trim();
        }

        [Column("Value")]
        string _Value { get; set; }
        public string Value
        {
            get => _Value;
            set => _Value = value?.Trim();
        }

        [Ignore]
        public decimal? NumericValue
        {
            get
            {
                decimal nValue;
                // Parsing uses en-US with NumberStyles.Any, so "1,250.5" gives 1250.5; a null or
                // non-numeric Value yields null instead of throwing.
                return decimal.TryParse(Value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out nValue) ? nValue : (decimal?)null;
            }
        }
    }
}
