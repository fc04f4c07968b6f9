/*
 * Names the source and target currency codes and the decimal amount to convert.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Public;

public sealed class ConvertRequest
{
    [JsonPropertyName("from")]
    public string From { get; set; } = string.Empty;

    [JsonPropertyName("to")]
    public string To { get; set; } = string.Empty;

    [JsonPropertyName("amount")]
    public decimal Amount { get; set; }
}
