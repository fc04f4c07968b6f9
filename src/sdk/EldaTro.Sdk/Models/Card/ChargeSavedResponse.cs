/*
 * Returns the gateway's id for the charged order and its status as the OrderStatus enum.
 */
using System.Text.Json.Serialization;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Models.Card;

public sealed class ChargeSavedResponse
{
    [JsonPropertyName("orderId")]
    public Guid OrderId { get; set; }

    [JsonPropertyName("status")]
    public OrderStatus Status { get; set; }
}
