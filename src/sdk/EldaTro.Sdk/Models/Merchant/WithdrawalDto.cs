/*
 * Describes a withdrawal. Unlike an order, its Status is a plain string rather than OrderStatus,
 * so no enum limits its values.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Merchant;

public sealed class WithdrawalDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("currency")]
    public string Currency { get; set; } = string.Empty;

    [JsonPropertyName("amount")]
    public decimal Amount { get; set; }

    [JsonPropertyName("destination")]
    public string Destination { get; set; } = string.Empty;

    [JsonPropertyName("status")]
    public string Status { get; set; } = string.Empty;

    [JsonPropertyName("requestedAtUtc")]
    public DateTime RequestedAtUtc { get; set; }
}
