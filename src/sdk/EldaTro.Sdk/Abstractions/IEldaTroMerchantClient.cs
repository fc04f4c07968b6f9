/*
 * Declares the merchant-scoped surface, which mirrors parts of IEldaTroAdminClient without an
 * applicationId. The key and Stripe Connect calls take no application argument, so the caller does
 * not choose which application they act on. Unlike IEldaTroClient.GetOrderAsync, the two
 * single-order reads here return a nullable MerchantOrderDto, which also carries CreatedAtUtc. The
 * balance and withdrawal calls are marked obsolete, so using them builds with a warning.
 */
using EldaTro.Sdk.Models.Admin;
using EldaTro.Sdk.Models.Card;
using EldaTro.Sdk.Models.Common;
using EldaTro.Sdk.Models.Merchant;

namespace EldaTro.Sdk.Abstractions;

/// <summary>The merchant-scoped calls: orders, balances, withdrawals, escrow, API keys and Stripe Connect.</summary>
public interface IEldaTroMerchantClient
{
    Task<CreateOrderResponse> CreateOrderAsync(CreateOrderRequest request, CancellationToken ct = default);

    Task<MerchantOrderDto?> GetOrderAsync(Guid orderId, CancellationToken ct = default);

    /// <summary>
    /// Looks the order up by the caller's own ExternalOrderId string, as sent in
    /// CreateOrderRequest, instead of by the gateway's Guid.
    /// </summary>
    Task<MerchantOrderDto?> GetOrderByExternalIdAsync(string externalOrderId, CancellationToken ct = default);

    /// <summary>
    /// Paging and filtering come in one ListOrdersQuery object, whose Page and PageSize default to
    /// 1 and 25.
    /// </summary>
    Task<PagedResult<MerchantOrderDto>> ListOrdersAsync(ListOrdersQuery query, CancellationToken ct = default);

    [Obsolete("Custodial surfaces are parked (spec 2026-11-06 §Stage 6); scheduled for removal in SDK 2.0")]
    Task<IReadOnlyList<MerchantBalanceDto>> GetMyBalancesAsync(CancellationToken ct = default);

    [Obsolete("Custodial surfaces are parked (spec 2026-11-06 §Stage 6); scheduled for removal in SDK 2.0")]
    Task<WithdrawalDto> RequestWithdrawalAsync(CreateWithdrawalRequest request, CancellationToken ct = default);

    [Obsolete("Custodial surfaces are parked (spec 2026-11-06 §Stage 6); scheduled for removal in SDK 2.0")]
    Task<IReadOnlyList<WithdrawalDto>> ListWithdrawalsAsync(CancellationToken ct = default);

    Task<EscrowOperationResult> ReleaseEscrowAsync(Guid orderId, EscrowConfirmRequest request, CancellationToken ct = default);

    Task<EscrowOperationResult> RefundEscrowAsync(Guid orderId, EscrowRefundRequest request, CancellationToken ct = default);

    Task<IReadOnlyList<ApiKeyDto>> ListMyKeysAsync(CancellationToken ct = default);

    Task<ApiKeyDto> CreateMyKeyAsync(CreateApiKeyRequest request, CancellationToken ct = default);

    Task RevokeMyKeyAsync(Guid keyId, CancellationToken ct = default);

    Task<StripeConnectStartDto> StartStripeConnectAsync(CancellationToken ct = default);

    Task<StripeConnectStatusDto> CompleteStripeConnectAsync(StripeConnectCompleteRequest request, CancellationToken ct = default);

    Task<StripeConnectStatusDto> GetStripeConnectStatusAsync(CancellationToken ct = default);

    Task<StripeConnectStatusDto> DisconnectStripeAsync(CancellationToken ct = default);
}
