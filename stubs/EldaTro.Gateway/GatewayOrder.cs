// Stand-in for the eldatro gateway: an order as the gateway keeps it, in memory.
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Gateway;

public sealed class GatewayOrder
{
    public Guid Id { get; } = Guid.NewGuid();

    public Guid ApplicationId { get; init; }

    public string ExternalOrderId { get; init; } = string.Empty;

    public decimal Amount { get; init; }

    public string Currency { get; init; } = string.Empty;

    public OrderStatus Status { get; set; }

    public DateTime CreatedAtUtc { get; } = DateTime.UtcNow;

    public string PaymentUrl { get; set; } = string.Empty;
}
