/*
 * Holds one row of the legacy "room" table and converts it to the newer room models stored in a
 * project's tool data. Project.Migrate calls MigrateFHH for floor-heating projects and
 * MigrateToRPT for radiator projects. Both conversions reuse the entry's EntryGuid as the new Id.
 * Radiators is not loaded from the table and has to be set before MigrateToRPT runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrateVik.Core.Extensions;
using BrateVik.Mobile.Core;
using InstallerApp.Projects.Models;
using SQLite;

namespace InstallerApp.Droid.Modules.Projects.Legacy.LegacyDbModels
{
    [Table(TableName)]
    public class Room : LegacyEntryBase
    {
        public const string TableName = "room";
        /// <summary>
        /// Name the legacy database file and the table this row is read from; EntryId exposes
        /// RoomId as the row's integer key.
        /// </summary>
        public override string DbName => "DorreviaInstaller.db";
        public override string EntityName => TableName;
        public override int EntryId => RoomId;

        [Column("room_id")]
        public int RoomId { get; set; }

        /// <summary>
        /// Id of project to which the room belongs
        /// </summary>
        [Column("project_id")]
        public int ProjectId { get; set; }

        /// <summary>
        /// Name of the room
        /// </summary>
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// Room total flow
        /// </summary>
        [Column("radiator_total_flow")]
        public double RadiatorTotalFlow { get; set; }

        /// <summary>
        /// Room total emissions
        /// </summary>
        [Column("radiator_total_emissions")]
        public double RadiatorTotalEmissions { get; set; }

        /// <summary>
        /// Room type (living room, kitchen etc.)
        /// </summary>
        [Column("floor_heating_room_type")]
        public string FloorHeatingRoomType { get; set; }

        /// <summary>
        /// Room size in square meters
        /// </summary>
        [Column("floor_heating_room_size")]
        public int FloorHeatingRoomSize { get; set; }

        /// <summary>
        /// Room heat loss
        /// </summary>
        [Column("floor_heating_heat_loss")]
        public int FloorHeatingHeatLoss { get; set; }

        /// <summary>
        /// Floor heating room flooring
        /// </summary>
        [Column("floor_heating_floor_type")]
        public string FloorHeatingFloorType { get; set; }

        /// <summary>
        /// Floor heating height of the flooring
        /// </summary>
        [Column("floor_heating_flooring_height")]
        public int FloorHeatingFlooringHeight { get; set; }

        /// <summary>
        /// Floor heating supply pipe length
        /// </summary>
        [Column("floor_heating_supply_pipe_length")]
        public int FloorHeatingSupplyPipeLength { get; set; }

        /// <summary>
        /// Comma-separated circuit lengths; MigrateFHH turns each integer entry into one FHHCircuit
        /// and drops the rest.
        /// </summary>
        [Column("floor_heating_circuits_sizes")]
        public string FloorHeatingCircuitsSizes { get; set; }

        /// <summary>
        /// Timestamp when room was created
        /// </summary>
        [Column("added")]
        public string Added { get; set; }

        /// <summary>
        /// Marked Ignore, so SQLite does not map it; the radiators must be assigned separately
        /// because MigrateToRPT reads them.
        /// </summary>
        [Ignore]
        public List<Radiator> Radiators { get; set; }

        /// <summary>
        /// Builds the floor-heating room. IsBathroom is stored as a string: "true" only when
        /// FloorHeatingRoomType is exactly "BATHROOM" (case-sensitive), and "false" otherwise.
        /// </summary>
        internal FHHRoom MigrateFHH()
        {
            // For Circuits, the text is split on commas, each entry is trimmed and parsed, and
            // entries that fail to parse become -1 and are filtered out, which also drops a
            // literal -1. Names are numbered after filtering, so "40,abc,55" gives "C 0" with
            // length 40 and "C 1" with length 55. A null column gives an empty array.
            var migrated = new FHHRoom
            {
                Id = EntryGuid,
                FeedPipeDistance = FloorHeatingSupplyPipeLength,
                Area = FloorHeatingRoomSize,
                FlooringHeight = FloorHeatingFlooringHeight,
                HeatLoss = FloorHeatingHeatLoss,
                IsBathroom = (FloorHeatingRoomType == "BATHROOM").ToString().ToLower(),
                Name = Name,
                FlooringTypeKey = StringToFloorType(FloorHeatingFloorType),
                Circuits = FloorHeatingCircuitsSizes?.Split(",",
                        StringSplitOptions.RemoveEmptyEntries)
                    .Where(x => x.IsNotEmpty())
                    .Select(x => int.TryParse(x.Trim(), out var parsed) ? parsed : -1)
                    .Where(x => x != -1)
                    .Select((x, i) =>
                        new FHHCircuit
                        {
                            Name = $"C {i}", Id = Guid.NewGuid(), IsAdjusted = false,
                            IsForced = false, Length = x
                        })
                    .ToArray() ??
                            Array.Empty<FHHCircuit>()
            };

            return migrated;
        }

        /// <summary>
        /// Converts each radiator with Radiator.Migrate in list order; Radiators must be assigned
        /// before this is called.
        /// </summary>
        internal RPTRoom MigrateToRPT()
        {
            var migrated = new RPTRoom
            {
                Id = EntryGuid,
                Name = Name,
                Radiators = Radiators.Select(x => x.Migrate()).ToArray()
            };

            return migrated;
        }

        /// <summary>
        /// Matches the legacy uppercase names exactly and case-sensitively. Null stays null, and
        /// any other value, including a differently cased one, becomes "tile".
        /// </summary>
        private static string? StringToFloorType(string value)
        {
            if (value == null) return null;
            switch (value)
            {
                case "PINE_WOOD":
                    return "pine-wood";
                case "BEECH_OAK":
                    return "beech-oak";
                case "CARPET_ON_CONCRETE":
                    return "carpet-on-concrete";
                default:
                    return "tile";
            }
        }
    }
}
