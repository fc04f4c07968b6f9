/*
 * Returns From, To and Amount together with Rate and ConvertedAmount, each amount a decimal.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Public;

public sealed class ConvertResponse
{
    [JsonPropertyName("from")]
    public string From { get; set; } = string.Empty;

    [JsonPropertyName("to")]
    public string To { get; set; } = string.Empty;

    [JsonPropertyName("amount")]
    public decimal Amount { get; set; }

    [JsonPropertyName("rate")]
    public decimal Rate { get; set; }

    [JsonPropertyName("convertedAmount")]
    public decimal ConvertedAmount { get; set; }
}
