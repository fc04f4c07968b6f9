/*
 * Gives BaseCurrency and a code-to-rate dictionary that starts empty rather than null.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Public;

public sealed class ExchangeRatesDto
{
    [JsonPropertyName("baseCurrency")]
    public string BaseCurrency { get; set; } = string.Empty;

    [JsonPropertyName("rates")]
    public Dictionary<string, decimal> Rates { get; set; } = new();
}
