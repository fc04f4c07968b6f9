/*
 * Names the currency, decimal amount and destination of a withdrawal. The strings default to
 * empty.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Merchant;

public sealed class CreateWithdrawalRequest
{
    [JsonPropertyName("currency")]
    public string Currency { get; set; } = string.Empty;

    [JsonPropertyName("amount")]
    public decimal Amount { get; set; }

    [JsonPropertyName("destination")]
    public string Destination { get; set; } = string.Empty;
}
