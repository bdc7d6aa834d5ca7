using System;
using System.Collections.Generic;
using System.Linq;
using InstallerApp.Helpers;
using InstallerApp.Projects.Models;
using SQLite;

namespace InstallerApp.Droid.Modules.Projects.Legacy.LegacyDbModels
{
    [Table(TableName)]
    public class Project : LegacyEntryBase
    {
        public const string TableName = "project";
        public override string DbName => "DorreviaInstaller.db";
        public override string EntityName => TableName;
        public override int EntryId => ProjectId;

        [Column("project_id")]
        public int ProjectId { get; set; }

        /// <summary>
        /// Id of related client
        /// </summary>
        [Column("client_id")]
        public int ClientId { get; set; }

        /// <summary>
        /// Name of project
        /// </summary>
        [Column("name")]
        public string? Name { get; set; }

        /// <summary>
        /// Flag if client's name is used
        /// </summary>
        [Column("use_clients_name")]
        public bool UseClientsName { get; set; }

        /// <summary>
        /// Name of the project street
        /// </summary>
        [Column("street_name")]
        public string StreetName { get; set; }

        /// <summary>
        /// House number of the project
        /// </summary>
        [Column("street_number")]
        public string StreetNumber { get; set; }

        /// <summary>
        /// City of the project
        /// </summary>
        [Column("city")]
        public string City { get; set; }

        /// <summary>
        /// Post code of the project
        /// </summary>
        [Column("post_code")]
        public string PostCode { get; set; }

        /// <summary>
        /// Country code of the project
        /// </summary>
        [Column("country")]
        public string Country { get; set; }

        /// <summary>
        /// If client address is used
        /// </summary>
        [Column("use_clients_address")]
        public bool UseClientsAddress { get; set; }

        /// <summary>
        /// If system is radiator based
        /// </summary>
        [Column("is_radiator_system")]
        public bool IsRadiatorSystem { get; set; }

        /// <summary>
        /// System flow temperature
        /// </summary>
        [Column("radiator_flow_temperature")]
        public double RadiatorFlowTemperature { get; set; }

        /// <summary>
        /// System return temperature
        /// </summary>
        [Column("radiator_return_temperature")]
        public double RadiatorReturnTemperature { get; set; }

        /// <summary>
        /// System pressure difference
        /// </summary>
        [Column("radiator_differential_pressure")]
        public double RadiatorDifferentialPressure { get; set; }

        /// <summary>
        /// Total system flow
        /// </summary>
        [Column("radiator_total_flow")]
        public double RadiatorTotalFlow { get; set; }

        /// <summary>
        /// Total system emissions
        /// </summary>
        [Column("radiator_total_emissions")]
        public double RadiatorTotalEmissions { get; set; }

        /// <summary>
        /// If system is floor heating system
        /// </summary>
        [Column("is_floor_heating_system")]
        public bool IsFloorHeatingSystem { get; set; }

        /// <summary>
        /// Floor heating manifold info
        /// </summary>
        [Column("floor_heating_manifold_type")]
        public string FloorHeatingManifoldType { get; set; }

        /// <summary>
        /// Floor heating temperature difference
        /// </summary>
        [Column("floor_heating_temperature_difference")]
        public int FloorHeatingTemperatureDifference { get; set; }

        /// <summary>
        /// Floor heating target temperature
        /// </summary>
        [Column("floor_heating_target_temperature")]
        public int FloorHeatingTargetTemperature { get; set; }

        /// <summary>
        /// Floor heating pipe center distance
        /// </summary>
        [Column("floor_heating_pipe_center_distance")]
        public double FloorHeatingPipeCenterDistance { get; set; }

        /// <summary>
        /// Floor heating pipe type
        /// </summary>
        [Column("floor_heating_pipe_type")]
        public string FloorHeatingPipeType { get; set; }

        /// <summary>
        /// Floor heating concrete layer thickness
        /// </summary>
        [Column("floor_heating_concrete_thickness")]
        public int FloorHeatingConcreteThickness { get; set; }

        /// <summary>
        /// Floor heating flow meter
        /// </summary>
        [Column("floor_heating_flow_meter")]
        public int FloorHeatingFlowMeter { get; set; }

        /// <summary>
        /// Timestamp when project was created
        /// </summary>
        [Column("added")]
        public DateTime? Added { get; set; }

        [Ignore]
        public List<Room> Rooms { get; set; }

        /// <summary>
        /// Builds a current-format project from this legacy row. Rooms must be loaded into Rooms
        /// first; when Rooms is null the tool gets an empty room array rather than failing.
        /// </summary>
        internal InstallerApp.Projects.Models.Project Migrate()
        {
            var p = new InstallerApp.Projects.Models.Project
            {
                Id = EntryGuid,
                Name = Name,
                UseClientsName = UseClientsName,
                HasDifferentAddress = !UseClientsAddress,
                Created = Added?.ToUnixEpochTimestamp() ?? 0
            };
            // When the client's address is used, no separate building address is stored, matching
            // HasDifferentAddress being false.
            p.BuildingAddress = UseClientsAddress ? null : new Address
            {
                Id = Guid.NewGuid(),
                City = City,
                Country = Client.CorrectCountryIso(Country),
                Street = StreetName,
                HouseNumber = StreetNumber,
                Zip = PostCode
            };

            // ToolData is always set, but ToolType and Data stay unset when the project is neither
            // radiator nor floor heating.
            p.ToolData = new ToolData();
            // Radiator takes precedence: a row with both flags set migrates only as a radiator
            // system and its floor heating data is dropped.
            if (IsRadiatorSystem)
            {
                p.ToolData.ToolType = "rpt";
                p.ToolData.Data = new RPTSystemProperties
                {
                    DifferentialPressure = RadiatorDifferentialPressure,
                    FlowTemp = RadiatorFlowTemperature,
                    ReturnTemp = RadiatorReturnTemperature,
                    TotalFlow = RadiatorTotalFlow,
                    Id = Guid.NewGuid(),
                    RPTRooms = Rooms?.Select(x => x.MigrateToRPT()).ToArray() ??
                               Array.Empty<RPTRoom>()
                };
            }
            else if (IsFloorHeatingSystem)
            {
                // The tool type keys "rpt" and "fhh" select which properties class sits in Data;
                // they must match the shape assigned below.
                p.ToolData.ToolType = "fhh";
                p.ToolData.Data = new FHHSystemProperties
                {
                    PipeCenterDistance = FloorHeatingPipeCenterDistance,
                    TemperatureDifference = FloorHeatingTemperatureDifference,
                    ConcreteLayerThickness = FloorHeatingConcreteThickness,
                    Id = Guid.NewGuid(),
                    RoomTemperature = FloorHeatingTargetTemperature,
                    ManifoldKey = StringToManifoldType(FloorHeatingManifoldType),
                    PipeTypeKey = StringToPipeType(FloorHeatingPipeType),
                    FHHRooms = Rooms?.Select(x => x.MigrateFHH()).ToArray() ??
                               Array.Empty<FHHRoom>()
                };
            }


            return p;
        }

        /// <summary>
        /// Maps a free-form legacy manifold string to a current manifold key. Underscores, dashes
        /// and spaces are stripped and case is ignored, so "ssm-f", "SSM F" and "ssm_f" all become
        /// "SSMF" and map to "ssm-f".
        /// </summary>
        private static string? StringToManifoldType(string value)
        {
            if (value == null) return null;
            value = value.Replace("_", string.Empty).Replace("-", string.Empty)
                .Replace(" ", string.Empty).Trim().ToUpper();
            switch (value)
            {
                case "FHF":
                    return "fhf";
                case "FHFF":
                    return "fhf-f";
                case "SSM":
                    return "ssm";
                case "SSMF":
                    return "ssm-f";
                // Any unrecognised non-null value, including an empty string, counts as a
                // third-party manifold rather than failing.
                default:
                    return "non-dorrevia-manifold";
            }
        }

        /// <summary>
        /// Unlike manifold names, pipe types are matched exactly and case-sensitively; any other
        /// non-null value falls back to "pex-20x2".
        /// </summary>
        private static string? StringToPipeType(string value)
        {
            if (value == null) return null;
            switch (value)
            {
                case "AluPEX16":
                    return "alupex-16x2";
                case "AluPEX17":
                    return "alupex-17x2";
                default:
                    return "pex-20x2";
            }
        }
    }
}
