/*
 * Has the fields of OrderStatusResponse plus CreatedAtUtc. The merchant single-order reads return
 * it as nullable.
 */
using System.Text.Json.Serialization;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Models.Merchant;

public sealed class MerchantOrderDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("externalOrderId")]
    public string ExternalOrderId { get; set; } = string.Empty;

    [JsonPropertyName("amount")]
    public decimal Amount { get; set; }

    [JsonPropertyName("currency")]
    public string Currency { get; set; } = string.Empty;

    [JsonPropertyName("status")]
    public OrderStatus Status { get; set; }

    [JsonPropertyName("createdAtUtc")]
    public DateTime CreatedAtUtc { get; set; }
}
