/*
 * Holds serialization models for FHH system data: an FHHSystemProperties record lists FHHRoom
 * entries, and each room lists FHHCircuit entries. Most text and optional number fields are
 * omitted from JSON when null, while plain double and bool fields are always written. Several
 * values that look numeric, such as SupplyTemperature or TotalFlow, are held as strings and pass
 * through without parsing.
 */
using System;
using Newtonsoft.Json;

namespace InstallerApp.Projects.Models;

public class FHHCircuit
{
    public Guid Id { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Name { get; set; }

    public bool IsAdjusted { get; set; }

    public bool IsForced { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? Output { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Presetting { get; set; }

    /// <summary>
    /// FloorSurfaceTemperature is a non-nullable double, so its Ignore setting never removes it; it
    /// is written even when 0.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double FloorSurfaceTemperature { get; set; }

    public double Length { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? Flow { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? PressureLossInCircuit { get; set; }
}

public class FHHRoom
{
    public Guid Id { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Name { get; set; }

    /// <summary>
    /// Circuits has no attribute, so a null array follows the serializer's own null handling rather
    /// than being skipped.
    /// </summary>
    public FHHCircuit[]? Circuits { get; set; }

    public double Area { get; set; }

    public double HeatLoss { get; set; }

    public string? FlooringTypeKey { get; set; }

    public double FlooringHeight { get; set; }

    public double FeedPipeDistance { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? IsBathroom { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? FloorTemperature { get; set; }
}

public class FHHSystemProperties
{
    public Guid Id { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? SupplyTemperature { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? PumpPressure { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? TotalEffect { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? TotalFlow { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? TotalPipeLength { get; set; }

    /// <summary>
    /// The key is fixed as fHHRooms, so the JSON name does not depend on how a naming strategy
    /// would case FHHRooms.
    /// </summary>
    [JsonProperty("fHHRooms", NullValueHandling = NullValueHandling.Ignore)]
    public FHHRoom[]? FHHRooms { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? ManifoldKey { get; set; }

    /// <summary>
    /// These doubles carry Ignore but can never be null, so they always appear in the output.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double RoomTemperature { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double PipeCenterDistance { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? PipeTypeKey { get; set; }

    public double TemperatureDifference { get; set; }

    public double ConcreteLayerThickness { get; set; }
}
