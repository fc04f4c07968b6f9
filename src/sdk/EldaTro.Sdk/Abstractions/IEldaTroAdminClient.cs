/*
 * Declares the admin surface. Most calls take an applicationId, settings are keyed by a string and
 * the escrow calls by an order id. Only GetApplicationAsync and GetSettingAsync return a nullable
 * DTO, so callers of those two must handle null. The other calls return non-nullable types or a
 * bare Task. Both balance reads are marked obsolete, so code calling them builds with a warning.
 */
using EldaTro.Sdk.Models.Admin;
using EldaTro.Sdk.Models.Card;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Abstractions;

/// <summary>The admin calls: applications and their API keys, webhooks, balances, settings, escrow and Stripe Connect.</summary>
public interface IEldaTroAdminClient
{
    Task<IReadOnlyList<ApplicationDto>> ListApplicationsAsync(CancellationToken ct = default);

    Task<ApplicationDto?> GetApplicationAsync(Guid applicationId, CancellationToken ct = default);

    Task<ApplicationDto> CreateApplicationAsync(CreateApplicationRequest request, CancellationToken ct = default);

    Task<ApplicationDto> UpdateApplicationAsync(Guid applicationId, UpdateApplicationRequest request, CancellationToken ct = default);

    Task DeleteApplicationAsync(Guid applicationId, CancellationToken ct = default);

    Task<IReadOnlyList<ApiKeyDto>> ListApiKeysAsync(Guid applicationId, CancellationToken ct = default);

    Task<ApiKeyDto> CreateApiKeyAsync(Guid applicationId, CreateApiKeyRequest request, CancellationToken ct = default);

    Task RevokeApiKeyAsync(Guid applicationId, Guid apiKeyId, CancellationToken ct = default);

    Task<WebhookSecretDto> GetWebhookSecretStatusAsync(Guid applicationId, CancellationToken ct = default);

    Task<WebhookSecretDto> RotateWebhookSecretAsync(Guid applicationId, CancellationToken ct = default);

    /// <summary>
    /// page and pageSize default to 1 and 25, the same defaults as ListOrdersQuery. successOnly is
    /// a nullable bool, so it can be left unset. The result carries TotalCount, so a caller can
    /// work out the page count: 60 deliveries at 25 per page make 3 pages.
    /// </summary>
    Task<PagedResult<WebhookDeliveryDto>> ListWebhookDeliveriesAsync(Guid applicationId, int page = 1, int pageSize = 25, bool? successOnly = null, CancellationToken ct = default);

    [Obsolete("Custodial surfaces are parked (spec 2026-11-06 §Stage 6); scheduled for removal in SDK 2.0")]
    Task<IReadOnlyList<BalanceDto>> GetGlobalBalancesAsync(CancellationToken ct = default);

    [Obsolete("Custodial surfaces are parked (spec 2026-11-06 §Stage 6); scheduled for removal in SDK 2.0")]
    Task<IReadOnlyList<BalanceDto>> GetApplicationBalancesAsync(Guid applicationId, CancellationToken ct = default);

    Task<IReadOnlyList<SystemSettingDto>> ListSettingsAsync(string? category = null, CancellationToken ct = default);

    Task<SystemSettingDto?> GetSettingAsync(string key, CancellationToken ct = default);

    Task<SystemSettingDto> UpsertSettingAsync(string key, string value, CancellationToken ct = default);

    Task<EscrowOperationResult> AdminReleaseEscrowAsync(Guid orderId, string reason, CancellationToken ct = default);

    /// <summary>
    /// Takes refundAddress and an int percentage as plain arguments. The application-side
    /// RefundEscrowAsync instead takes an EscrowRefundRequest, which has no percentage.
    /// </summary>
    Task<EscrowOperationResult> AdminRefundEscrowAsync(Guid orderId, string refundAddress, int percentage, string reason, CancellationToken ct = default);

    Task<StripeConnectStartDto> StartStripeConnectAsync(Guid applicationId, CancellationToken ct = default);

    /// <summary>
    /// The StripeConnectStartDto returned by the start call and this call's
    /// StripeConnectCompleteRequest both carry a State string.
    /// </summary>
    Task<StripeConnectStatusDto> CompleteStripeConnectAsync(Guid applicationId, StripeConnectCompleteRequest request, CancellationToken ct = default);

    Task<StripeConnectStatusDto> GetStripeConnectStatusAsync(Guid applicationId, CancellationToken ct = default);

    Task<StripeConnectStatusDto> DisconnectStripeAsync(Guid applicationId, CancellationToken ct = default);
}
