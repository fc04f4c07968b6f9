/*
 * Returns the gateway's Guid for the new order beside the caller's ExternalOrderId. PaymentUrl is
 * nullable, so a caller must handle it being missing.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Common;

public sealed class CreateOrderResponse
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("externalOrderId")]
    public string ExternalOrderId { get; set; } = string.Empty;

    [JsonPropertyName("status")]
    public OrderStatus Status { get; set; }

    [JsonPropertyName("paymentUrl")]
    public string? PaymentUrl { get; set; }
}
