/*
 * Maps an API key's JSON by fixed camelCase names. Name and Prefix default to empty strings, while
 * Key and RevokedAtUtc are nullable.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Admin;

public sealed class ApiKeyDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("prefix")]
    public string Prefix { get; set; } = string.Empty;

    /// <summary>The secret itself: sent only in the answer that creates the key.</summary>
    [JsonPropertyName("key")]
    public string? Key { get; set; }

    [JsonPropertyName("createdAtUtc")]
    public DateTime CreatedAtUtc { get; set; }

    [JsonPropertyName("revokedAtUtc")]
    public DateTime? RevokedAtUtc { get; set; }
}
