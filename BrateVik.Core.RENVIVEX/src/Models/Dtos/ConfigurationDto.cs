/*
 * Carries the user's answers that decide which products match and how many are needed. String and
 * bool fields are read by input name and compared after lowercasing, while the int fields and
 * FloorHeatingManifolds feed the quantity formulas.
 */
namespace BrateVik.Core.RENVIVEX.Models.Dtos
{
    public class ConfigurationDto
    {
        // Step 1
        public string SystemType { get; set; }
        public string SupplyVoltage { get; set; }
        public string ConnectionType { get; set; }
        public bool SmartphoneConnection { get; set; }
        public bool AutomaticOrDemandedTemp { get; set; }

        // Step 2
        public string ThermostatType { get; set; }
        public int ThermostatAmount { get; set; }
        public int FloorSensorRooms { get; set; }
        public int RepeaterAmount { get; set; }
        /// <summary>
        /// One entry per manifold, each holding that manifold's circuit count; its length and sum
        /// drive the manifold, circuit and conversion module amounts.
        /// </summary>
        public int[] FloorHeatingManifolds { get; set; }
        public string WiredThermostatMount { get; set; }

        // Step 3
        public bool ReuseExistingActuators { get; set; }
        public string ExistingManifold { get; set; }
        public string ScrewThreadFlange { get; set; }
        public string SelectedFlangeSilhouette { get; set; }
        public string ThreadDiameter { get; set; }
        public string InternalOrExternal { get; set; }
        public string ValveOpening { get; set; }
    }
}
