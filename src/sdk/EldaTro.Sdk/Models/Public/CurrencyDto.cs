/*
 * Describes one currency by Code, Name and an integer Decimals. The strings default to empty.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Public;

public sealed class CurrencyDto
{
    [JsonPropertyName("code")]
    public string Code { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("decimals")]
    public int Decimals { get; set; }
}
