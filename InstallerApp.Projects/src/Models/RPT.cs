/*
 * Holds serialization models for RPT data: an RPTSystemProperties record lists RPTRoom entries,
 * and each room lists RPTRadiator entries. A radiator derives SensorMediaKey from SensorKey
 * through a fixed case-insensitive table, and null optional fields are omitted from JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace InstallerApp.Projects.Models;

public class RPTRadiator
{
    public Guid Id { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? ValveKey { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? VariantKey { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? SensorKey { get; set; }

    /// <summary>
    /// Read-only and computed on each read, so it is written to JSON, but any incoming value for it
    /// is not stored.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? SensorMediaKey => SensorKeyToSensorMediaKey(SensorKey);

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? RadiatorKey { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Presetting { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? RadiatorWidthDimension { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? RadiatorHeightDimension { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? RadiatorDepthDimension { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? RadiatorTypeDimension { get; set; }

    /// <summary>
    /// Example: "RAS-C" matches "ras-c" because the table ignores case, and it yields "liquid"; an
    /// unknown or null key yields null, which the Ignore setting then drops from the output.
    /// </summary>
    private static string? SensorKeyToSensorMediaKey(string? value)
    {
        if (value == null)
            return null;

        if (SensorMediaMap.TryGetValue(value, out var result))
            return result;

        return null;
    }

    /// <summary>
    /// A static field initializer runs before the field is first used, so SensorMediaKey can rely
    /// on this table even though it is declared after the method.
    /// </summary>
    static Dictionary<string, string> SensorMediaMap = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
    {
        ["ra-2000"] = "gas",
        ["dorrevia-ally™"] = "other",
        ["dorrevia-eco™-bluetooth"] = "other",
        ["dorrevia-link™-connect"] = "other",
        ["rae"] = "liquid",
        ["ras-c"] = "liquid",
        ["ras-c2"] = "liquid",
        ["ras-d2"] = "liquid",
        ["raw"] = "liquid",
        ["rax"] = "liquid",
        ["rtw"] = "liquid",
        ["twa"] = "other",
        ["manual"] = "other",
    };
}

public class RPTRoom
{
    public Guid Id { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Name { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public RPTRadiator[]? Radiators { get; set; }
}

public class RPTSystemProperties
{
    public Guid Id { get; set; }

    public double FlowTemp { get; set; }
    public double ReturnTemp { get; set; }
    public double DifferentialPressure { get; set; }
    public double TotalFlow { get; set; }

    /// <summary>
    /// The key is fixed as rPTRooms, independent of how a naming strategy would case RPTRooms.
    /// </summary>
    [JsonProperty("rPTRooms", NullValueHandling = NullValueHandling.Ignore)]
    public RPTRoom[]? RPTRooms { get; set; }
}
