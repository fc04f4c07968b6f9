/*
 * IsConfigured is a synchronous property, so a caller can check it before any request goes out.
 * Each order and escrow call is asynchronous and takes a CancellationToken.
 */
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Abstractions;

/// <summary>The integrated app's calls: orders and escrow.</summary>
public interface IEldaTroClient
{
    bool IsConfigured { get; }

    Task<CreateOrderResponse> CreateOrderAsync(CreateOrderRequest request, CancellationToken ct = default);

    Task<OrderStatusResponse> GetOrderAsync(Guid orderId, CancellationToken ct = default);

    Task<EscrowOperationResult> ReleaseEscrowAsync(Guid orderId, EscrowConfirmRequest request, CancellationToken ct = default);

    Task<EscrowOperationResult> RefundEscrowAsync(Guid orderId, EscrowRefundRequest request, CancellationToken ct = default);
}
