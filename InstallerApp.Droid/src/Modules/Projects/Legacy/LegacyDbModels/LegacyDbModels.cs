/*
 * Maps rows of the legacy radiator and client SQLite tables and converts each into the newer
 * project models. Radiator.Migrate builds an RPTRadiator by turning the stored type, valve,
 * variant and sensor text into lowercase keys through four private lookup helpers, then places
 * special_dimension according to the radiator key it produced. Client.Migrate builds a client with
 * a fresh billing address, migrates each attached project and normalizes the country code through
 * CorrectCountryIso. Both migrations reuse EntryGuid from the base class as the new Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InstallerApp.Helpers;
using InstallerApp.Helpers.DbHelpers;
using InstallerApp.Projects.Models;
using SQLite;

namespace InstallerApp.Droid.Modules.Projects.Legacy.LegacyDbModels
{

    /// <summary>
    /// Declares no members; the legacy table models derive from it to share AutoGuidEntryBase.
    /// </summary>
    public abstract class LegacyEntryBase : AutoGuidEntryBase
    {
    }

    /// <summary>
    /// Row model for the legacy radiator table; the attribute and EntityName both read TableName,
    /// so the table name lives in one constant.
    /// </summary>
    [Table(Radiator.TableName)]
    public class Radiator : LegacyEntryBase
    {
        public const string TableName = "radiator";
        public override string DbName => "DorreviaInstaller.db";
        public override string EntityName => TableName;
        /// <summary>
        /// Exposes the integer row key, radiator_id, to the base class.
        /// </summary>
        public override int EntryId => RadiatorId;
        [Column("radiator_id")]
        public int RadiatorId { get; set; }
        [Column("room_id")]
        public int RoomId { get; set; }
        [Column("type")]
        public string Type { get; set; }
        [Column("width")]
        public int? Width { get; set; }
        [Column("height")]
        public int?  Height { get; set; }
        [Column("special_dimension")]
        public int?  SpecialDimension { get; set; }
        [Column("valve")]
        public string Valve { get; set; }
        [Column("valve_variant")]
        public string ValveVariant { get; set; }
        [Column("valve_sensor")]
        public string ValveSensor { get; set; }
        [Column("created_in_region")]
        public string CreatedInRegion { get; set; }
        [Column("flow")]
        public double Flow { get; set; }
        [Column("emissions")]
        public double? Emissions { get; set; }
        [Column("presetting")]
        public string Presetting { get; set; }
        [Column("added")]
        public DateTime? Added { get; set; }

        internal RPTRadiator Migrate()
        {
            var r = new RPTRadiator
                    {
                        RadiatorHeightDimension = Height,
                        RadiatorWidthDimension = Width,
                        Id = EntryGuid,
                        Presetting = Presetting,
                        RadiatorKey = StringToRadiatorKey(Type),
                        ValveKey = StringToValvesKey(Valve),
                        VariantKey = StringToVariantsKey(ValveVariant),
                        SensorKey = StringToSensorsKey(ValveSensor)
                    };

            // The translated key, not the raw Type, decides where special_dimension goes: Type
            // "PANEL" gives "panel", so a SpecialDimension of 22 becomes RadiatorTypeDimension 22,
            // while "towel" or a null key sets neither dimension.
            switch (r.RadiatorKey)
            {
                case "column":
                    r.RadiatorDepthDimension = SpecialDimension;
                    break;
                case "panel":
                    r.RadiatorTypeDimension = SpecialDimension;
                    break;
            }
            
            return r;
        }

        /// <summary>
        /// Matches exact uppercase text only, with no normalization: "PANEL" gives "panel", but
        /// "panel" or any other unknown non-null text falls back to "column", and null stays null.
        /// </summary>
        private static string StringToRadiatorKey(string value)
        {
            if (value == null) return null;
            switch (value)
            {
                case "COLUMN":
                    return "column";
                case "PANEL":
                    return "panel";
                case "TOWEL":
                    return "towel";
            }
            return "column";
        }
        private static string StringToValvesKey(string value)
        {
            // Strips underscores, hyphens and spaces and uppercases before matching, so "ra_dv",
            // "RA-DV" and "Ra Dv" all become "RADV" and map to "ra-dv".
            value = value?.Replace("_", string.Empty).Replace("-", string.Empty).Replace(" ", string.Empty).ToUpper();
            // The null-conditional chain passes a null input through untouched, so this check
            // still sees it; any other unmatched value falls back to "ra-dv".
            if (value == null) return null;
            switch (value)
            {
                case "RADV": return "ra-dv";
                case "RAIN": return "ra-in";
                case "RAN": return "ra-n";
                case "RAU": return "ra-u-11-step";
                case "RASB2": return "ras-b2";
                case "RAUN": return "ra-un";
                case "VHSDV": return "vhs-dv";
                case "RLVKDV": return "rlv-kdv";
            }
            return "ra-dv";
        }

        private static string StringToSensorsKey(string value)
        {
            // Same normalization as the valve lookup; "RAE" and "RAEK" share a key, as do "RASC"
            // and "RASCK", while "ras c 2" becomes "RASC2" and maps to "ras-c2", not "ras-c".
            value = value?.Replace("_", string.Empty).Replace("-", string.Empty).Replace(" ", string.Empty).ToUpper();
            if (value == null) return null;
            switch (value)
            {
                case "RA2000":
                    return "ra-2000";
                case "MANUAL":
                    return "manual";
                case "ECO":
                    return "dorrevia-eco™-bluetooth";
                case "RAE":
                case "RAEK":
                    return "rae";
                case "RAW":
                    return "raw";
                case "RTW":
                    return "rtw";
                case "RAX":
                    return "rax";
                case "TWA":
                    return "twa";
                case "CONNECT":
                    return "dorrevia-link™-connect";
                case "RASC":
                case "RASCK":
                    return "ras-c";
                case "RASC2":
                    return "ras-c2";
                case "RASD2":
                    return "ras-d2";
            }
            // Unknown non-null sensors default to "ra-2000".
            return "ra-2000";
        }

        private static string StringToVariantsKey(string value)
        {
            // Normalized like the other lookups, so "DN 15" or "dn-15" becomes "DN15".
            value = value?.Replace("_", string.Empty)
                        .Replace("-", string.Empty)
                        .Replace(" ", string.Empty)
                        .ToUpper();
            if (value == null) return null;
            switch (value)
            {
                case "DN10": return "dn-10-(3-8-)";
                case "DN15": return "dn-15-(1-2-)";
                case "DN20": return "dn-20-(3-4-)";
                case "DN25": return "dn-25-(1-)";
                case "WITHRANBIV": return "ra-n-built-in-valve";
                case "WITHRAUBIV": return "ra-u-built-in-valve";
                case "WITHNONDORREVIABIV": return "non-dorrevia-built-in-valve";
            }
            // Unlike the other lookups, an unknown variant gives null rather than a default key.
            return null;
        }
    }

    /// <summary>
    /// Row model for the legacy client table; Projects is marked Ignore, so it is not read from a
    /// column and must be filled before Migrate, otherwise the migrated client gets an empty
    /// project array.
    /// </summary>
    [Table(TableName)]
    public class Client : LegacyEntryBase
    {
        public const string TableName = "client";
        public override string DbName => "DorreviaInstaller.db";
        public override string EntityName => TableName;
        public override int EntryId => ClientId;
        [Column("client_id")]
        public int ClientId { get; set; }
        [Column("full_name")]
        public string FullName { get; set; }
        [Column("street_name")]
        public string StreetName { get; set; }
        [Column("street_number")]
        public string StreetNumber { get; set; }
        [Column("city")]
        public string City { get; set; }
        [Column("post_code")]
        public string PostCode { get; set; }
        [Column("country")]
        public string Country { get; set; }
        [Column("phone")]
        public string Phone { get; set; }
        [Column("email")]
        public string Email { get; set; }
        [Column("company")]
        public string Company { get; set; }
        [Column("added")]
        public DateTime?  Added { get; set; }
        [Ignore]
        public List<Project> Projects { get; set; }
        /// <summary>
        /// Uppercases, then trims, so " uk " becomes "GB" and " de" becomes "DE"; null stays null,
        /// and a blank value comes back trimmed to nothing. Only UK is rewritten.
        /// </summary>
        public static string CorrectCountryIso(string iso)
        {
            iso = iso?.ToUpper().Trim();
            if (string.IsNullOrWhiteSpace(iso)) return iso;
            return iso == "UK" ? "GB" : iso;
        }

        /// <summary>
        /// Each call creates a new Guid for the billing address, so migrating the same row twice
        /// gives two different address Ids; Phone fills both phone fields, and a null Added gives
        /// Created 0.
        /// </summary>
        internal InstallerApp.Projects.Models.Client Migrate()
        {
            return new InstallerApp.Projects.Models.Client
                   {
                       Id = EntryGuid,
                       FirstName = FullName,
                       Projects = Projects?.Select(x => x.Migrate()).ToArray() ?? new InstallerApp.Projects.Models.Project[0], 
                       Created = Added != null ? Added.Value.ToUnixEpochTimestamp() : 0,
                       BillingAddress = new Address
                                        {
                                            Id = Guid.NewGuid(),
                                            EmailAddress = Email,
                                            City = City,
                                            CompanyName = Company,
                                            Country = CorrectCountryIso(Country),
                                            HouseNumber = StreetNumber,
                                            MobilePhoneNumber = Phone,
                                            PhoneNumber = Phone,
                                            Street = StreetName,
                                            Zip = PostCode
                                        }
                   };
        }
    }
}
