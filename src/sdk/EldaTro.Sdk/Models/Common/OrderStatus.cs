/*
 * Pending is 0, so an order status left unset reads as Pending.
 */
namespace EldaTro.Sdk.Models.Common;

public enum OrderStatus
{
    Pending,
    Paid,
    Released,
    Refunded,
    Failed,
}
