/*
 * Sends an order in the caller's terms. ExternalOrderId is the caller's own reference, Amount is a
 * decimal, and only Description may be null.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Common;

public sealed class CreateOrderRequest
{
    [JsonPropertyName("externalOrderId")]
    public string ExternalOrderId { get; set; } = string.Empty;

    [JsonPropertyName("amount")]
    public decimal Amount { get; set; }

    [JsonPropertyName("currency")]
    public string Currency { get; set; } = string.Empty;

    [JsonPropertyName("description")]
    public string? Description { get; set; }
}
