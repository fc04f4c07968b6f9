/*
 * Sends only the new key's name, which defaults to an empty string.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Admin;

public sealed class CreateApiKeyRequest
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}
