/*
 * Filters an order listing. Page and PageSize default to 1 and 25. Status, FromUtc, ToUtc and
 * ExternalOrderId are nullable, so each can be left unset.
 */
using System.Text.Json.Serialization;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Models.Merchant;

public sealed class ListOrdersQuery
{
    [JsonPropertyName("page")]
    public int Page { get; set; } = 1;

    [JsonPropertyName("pageSize")]
    public int PageSize { get; set; } = 25;

    [JsonPropertyName("status")]
    public OrderStatus? Status { get; set; }

    [JsonPropertyName("fromUtc")]
    public DateTime? FromUtc { get; set; }

    [JsonPropertyName("toUtc")]
    public DateTime? ToUtc { get; set; }

    [JsonPropertyName("externalOrderId")]
    public string? ExternalOrderId { get; set; }
}
