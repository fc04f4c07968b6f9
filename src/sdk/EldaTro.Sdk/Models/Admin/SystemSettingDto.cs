/*
 * Holds one setting as a string key and value. Category is nullable, and UpdatedAtUtc stays
 * DateTime.MinValue when the JSON omits it.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Admin;

public sealed class SystemSettingDto
{
    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("value")]
    public string Value { get; set; } = string.Empty;

    [JsonPropertyName("category")]
    public string? Category { get; set; }

    [JsonPropertyName("updatedAtUtc")]
    public DateTime UpdatedAtUtc { get; set; }
}
