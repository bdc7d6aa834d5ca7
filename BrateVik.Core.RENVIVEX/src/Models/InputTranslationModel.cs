/*
 * Row of the InputTranslations table linking a product to one input condition and the
 * comma-separated attribute ids it contributes when that condition holds.
 */
using SQLite;
using System;

namespace BrateVik.Core.RENVIVEX.Models
{
    [Table("InputTranslations")]
    public class InputTranslationModel
    {
        [Column("Id"), PrimaryKey]
        public int Id { get; set; }

        [Column("ProductId")]
        public int ProductId { get; set; }

        public enum InputNames
        {
            ConnectionType,
            TypeOfThermostat,
            FlushOrWallMounted,
            SystemType,
            SmartphoneConnection,
            AutomaticOrDemandedTemp,
            SupplyVoltage,
            /// <summary>
            /// A row with this input name applies to its product for any configuration.
            /// </summary>
            Null,
            ReuseExistingActuators,
            ExistingManifold,
            ActuatorAdapterType,
            SilhouetteType,
            ThreadDiameter,
            ThreadType,
            ValveOpeningDiameter
        }
        [Column("InputName")]
        public InputNames InputName { get; set; }

        [Column("InputValue")]
        string _InputValue { get; set; }
        public string InputValue
        {
            get => _InputValue;
            // Lowercased and trimmed on set so it compares directly with the normalized
            // configuration values.
            set => _InputValue = value?.Trim().ToLower();
        }

        /// <summary>
        /// Comma-separated integer ids such as "3,7,12", each looked up in the Attributes table.
        /// </summary>
        [Column("AttributeIds")]
        public string AttributeIds { get; set; }
    }
}
