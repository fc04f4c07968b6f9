/*
 * Declares the card-rail calls. Saved cards are listed by buyerIdentifier and removed by
 * paymentMethodRef, both plain strings. ReconcileOrderAsync takes an order id and returns the same
 * OrderStatusResponse type as IEldaTroClient.GetOrderAsync. RemovePaymentMethodAsync reports its
 * outcome only as a bool.
 */
using EldaTro.Sdk.Models.Card;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Abstractions;

/// <summary>The card-rail calls: saved cards, off-session charging and order reconciliation.</summary>
public interface IEldaTroCardClient
{
    Task<CardRailStatus> GetCardRailStatusAsync(CancellationToken ct = default);

    Task<ChargeSavedResponse> ChargeSavedAsync(ChargeSavedRequest request, CancellationToken ct = default);

    Task<PaymentMethodSetupResponse> CreateSetupSessionAsync(PaymentMethodSetupRequest request, CancellationToken ct = default);

    Task<IReadOnlyList<SavedPaymentMethodDto>> ListPaymentMethodsAsync(string buyerIdentifier, CancellationToken ct = default);

    Task<bool> RemovePaymentMethodAsync(string paymentMethodRef, CancellationToken ct = default);

    Task<OrderStatusResponse> ReconcileOrderAsync(Guid orderId, CancellationToken ct = default);
}
