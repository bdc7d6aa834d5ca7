/*
 * Models the legacy client records returned by get-legacy-data: a client owns projects, each
 * project may carry its own building address and tool data, and both clients and projects use the
 * Address type. Properties marked with NullValueHandling.Ignore are left out of the JSON when
 * null.
 */
using System;
using Newtonsoft.Json;

namespace InstallerApp.Projects.Models;

public class Client
{
    public Guid Id { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? FirstName { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? LastName { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public Project[]? Projects { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public Address? BillingAddress { get; set; }

    /// <summary>
    /// Created carries no attribute, so like Id it follows the serializer's own null handling,
    /// though neither can ever be null.
    /// </summary>
    public long Created { get; set; }
}

public class Project
{
    public Guid Id { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Name { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public Address? BuildingAddress { get; set; }

    /// <summary>
    /// A bool can never be null, so the Ignore setting never drops HasDifferentAddress or
    /// UseClientsName from the output.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public bool HasDifferentAddress { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public bool UseClientsName { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public ToolData? ToolData { get; set; }

    public long Created { get; set; }
}

public class Address
{
    public Guid Id { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? CompanyName { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Street { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? HouseNumber { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? City { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Zip { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? EmailAddress { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? PhoneNumber { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? MobilePhoneNumber { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Country { get; set; }
}

public class ToolData
{
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? ToolType { get; set; }

    /// <summary>
    /// Data is typed as object, so Json.NET reads any JSON shape into it, objects and arrays as
    /// JToken values, without a fixed model.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public object? Data { get; set; }
}
