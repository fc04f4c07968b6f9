/*
 * Wraps the merchant-scoped gateway endpoints: orders, balances and withdrawals, escrow, API keys
 * and connect onboarding. Every method follows the same path: build a relative URL, send it on the
 * injected HttpClient, check the status, then deserialize the body. It reuses EldaTroClient's
 * JsonOptions, EnsureSuccessAsync and Truncate, so errors carry the same message format and status
 * code. There is no configuration gate here, and transport errors are not wrapped. They surface as
 * HttpRequestException from HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Admin;
using EldaTro.Sdk.Models.Card;
using EldaTro.Sdk.Models.Common;
using EldaTro.Sdk.Models.Merchant;

namespace EldaTro.Sdk.Clients;

/// <summary>
/// Client for the merchant-scoped endpoints of the eldatro server (orders, balances,
/// withdrawals, escrow, API keys and Stripe Connect onboarding).
/// This client is meant to be registered against an <see cref="HttpClient"/> whose default
/// request headers already carry the merchant's credentials — the client itself never adds
/// auth headers per-call.
/// </summary>
public sealed class EldaTroMerchantClient : IEldaTroMerchantClient
{
    private readonly HttpClient _http;
    private readonly ILogger<EldaTroMerchantClient> _logger;

    public EldaTroMerchantClient(HttpClient http, ILogger<EldaTroMerchantClient>? logger = null)
    {
        _http = http ?? throw new ArgumentNullException(nameof(http));
        _logger = logger ?? NullLogger<EldaTroMerchantClient>.Instance;
    }

    /// <summary>
    /// Same request and response shape as EldaTroClient.CreateOrderAsync, but without its
    /// configuration check, logging or wrapping of transport errors.
    /// </summary>
    public async Task<CreateOrderResponse> CreateOrderAsync(CreateOrderRequest request, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        var response = await _http.PostAsJsonAsync("api/orders", request, EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "create order", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<CreateOrderResponse>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from create-order");
    }

    /// <summary>
    /// A missing order yields null instead of an exception. Other non-success codes still throw
    /// EldaTroException. A 2xx body of "null" also returns null.
    /// </summary>
    public async Task<MerchantOrderDto?> GetOrderAsync(Guid orderId, CancellationToken ct = default)
    {
        var response = await _http.GetAsync($"api/orders/{orderId}", ct).ConfigureAwait(false);
        // The 404 check must come before EnsureSuccessAsync, which would otherwise throw for it.
        if (response.StatusCode == HttpStatusCode.NotFound) return null;
        await EldaTroClient.EnsureSuccessAsync(response, "get order", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<MerchantOrderDto>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
    }

    public async Task<MerchantOrderDto?> GetOrderByExternalIdAsync(string externalOrderId, CancellationToken ct = default)
    {
        // The external id is escaped as one path segment, so characters such as '/' or '?' stay
        // inside the id. A null id would throw in EscapeDataString before any request is made.
        var response = await _http.GetAsync($"api/orders/external/{Uri.EscapeDataString(externalOrderId)}", ct).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.NotFound) return null;
        await EldaTroClient.EnsureSuccessAsync(response, "get order by external id", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<MerchantOrderDto>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the query string by hand, always with page and pageSize and each filter only when it
    /// is set. For example, Page=2, PageSize=50 and Status with numeric value 3 give
    /// "api/orders?page=2&amp;pageSize=50&amp;status=3".
    /// </summary>
    public async Task<PagedResult<MerchantOrderDto>> ListOrdersAsync(ListOrdersQuery query, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(query);

        var sb = new StringBuilder("api/orders?");
        sb.Append("page=").Append(query.Page);
        sb.Append("&pageSize=").Append(query.PageSize);
        if (query.Status.HasValue)
        {
            // The status filter is sent as the enum's numeric value, not its name, so the enum's
            // numbering must match the server's.
            sb.Append("&status=").Append((int)query.Status.Value);
        }
        if (query.FromUtc.HasValue)
        {
            // Dates are sent in round-trip "o" format and escaped, since the format contains ':'
            // and possibly '+'.
            sb.Append("&fromUtc=").Append(Uri.EscapeDataString(query.FromUtc.Value.ToString("o")));
        }
        if (query.ToUtc.HasValue)
        {
            sb.Append("&toUtc=").Append(Uri.EscapeDataString(query.ToUtc.Value.ToString("o")));
        }
        if (!string.IsNullOrEmpty(query.ExternalOrderId))
        {
            // An empty external id is treated the same as no filter.
            sb.Append("&externalOrderId=").Append(Uri.EscapeDataString(query.ExternalOrderId));
        }

        var response = await _http.GetAsync(sb.ToString(), ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "list orders", ct).ConfigureAwait(false);
        // A null body becomes an empty page rather than an error.
        return await response.Content.ReadFromJsonAsync<PagedResult<MerchantOrderDto>>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? new PagedResult<MerchantOrderDto>();
    }

    [Obsolete("Custodial surfaces are parked (spec 2026-11-06 §Stage 6); scheduled for removal in SDK 2.0")]
    public async Task<IReadOnlyList<MerchantBalanceDto>> GetMyBalancesAsync(CancellationToken ct = default)
    {
        // This and the two withdrawal methods are marked Obsolete. They still send requests, and a
        // null list body becomes an empty list.
        var response = await _http.GetAsync("api/v1/balances/me", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "get my balances", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<List<MerchantBalanceDto>>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? new List<MerchantBalanceDto>();
    }

    [Obsolete("Custodial surfaces are parked (spec 2026-11-06 §Stage 6); scheduled for removal in SDK 2.0")]
    public async Task<WithdrawalDto> RequestWithdrawalAsync(CreateWithdrawalRequest request, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        // A null withdrawal body throws here, while the two list methods fall back to empty lists.
        var response = await _http.PostAsJsonAsync("api/v1/balances/withdrawals", request, EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "request withdrawal", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<WithdrawalDto>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from request-withdrawal");
    }

    [Obsolete("Custodial surfaces are parked (spec 2026-11-06 §Stage 6); scheduled for removal in SDK 2.0")]
    public async Task<IReadOnlyList<WithdrawalDto>> ListWithdrawalsAsync(CancellationToken ct = default)
    {
        var response = await _http.GetAsync("api/v1/balances/withdrawals", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "list withdrawals", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<List<WithdrawalDto>>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? new List<WithdrawalDto>();
    }

    /// <summary>
    /// Release and refund send the request, then hand the response to ToEscrowResultAsync, so HTTP
    /// error statuses come back as a failed result rather than an exception.
    /// </summary>
    public async Task<EscrowOperationResult> ReleaseEscrowAsync(Guid orderId, EscrowConfirmRequest request, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        var response = await _http.PostAsJsonAsync($"api/v1/escrow/{orderId}/confirm", request, EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        return await ToEscrowResultAsync(response, "release", ct).ConfigureAwait(false);
    }

    public async Task<EscrowOperationResult> RefundEscrowAsync(Guid orderId, EscrowRefundRequest request, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        var response = await _http.PostAsJsonAsync($"api/v1/escrow/{orderId}/refund", request, EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        return await ToEscrowResultAsync(response, "refund", ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Shared result mapping for both escrow calls, matching the message format of
    /// EldaTroClient.CallEscrowAsync. For example, a 400 with a 700-character body gives
    /// ErrorMessage "eldatro returned 400: " followed by 500 characters and an ellipsis, while the
    /// warning log keeps the full body.
    /// </summary>
    private async Task<EscrowOperationResult> ToEscrowResultAsync(HttpResponseMessage response, string opName, CancellationToken ct)
    {
        if (response.IsSuccessStatusCode)
        {
            // ProcessedAt is the client's UTC clock when the response was handled. The success
            // body is ignored.
            return new EscrowOperationResult { Success = true, ProcessedAt = DateTime.UtcNow };
        }
        var text = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
        _logger.LogWarning("eldatro merchant escrow {Op} failed: {Status} - {Body}", opName, response.StatusCode, text);
        return new EscrowOperationResult
        {
            Success = false,
            ErrorMessage = $"eldatro returned {(int)response.StatusCode}: {EldaTroClient.Truncate(text, 500)}",
        };
    }

    /// <summary>
    /// A null body yields an empty list.
    /// </summary>
    public async Task<IReadOnlyList<ApiKeyDto>> ListMyKeysAsync(CancellationToken ct = default)
    {
        var response = await _http.GetAsync("api/v1/merchant/keys", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "list my api keys", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<List<ApiKeyDto>>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? new List<ApiKeyDto>();
    }

    /// <summary>
    /// The created key is returned as the server's ApiKeyDto. An empty body is an error.
    /// </summary>
    public async Task<ApiKeyDto> CreateMyKeyAsync(CreateApiKeyRequest request, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        var response = await _http.PostAsJsonAsync("api/v1/merchant/keys", request, EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "create my api key", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<ApiKeyDto>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from create-my-api-key");
    }

    public async Task RevokeMyKeyAsync(Guid keyId, CancellationToken ct = default)
    {
        // Only the status code matters. Any 2xx completes, and the response body is never read.
        var response = await _http.DeleteAsync($"api/v1/merchant/keys/{keyId}", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "revoke my api key", ct).ConfigureAwait(false);
    }

    public async Task<StripeConnectStartDto> StartStripeConnectAsync(CancellationToken ct = default)
    {
        // Posts with no request body. The returned DTO is the only output, and an empty body
        // throws.
        var response = await _http.PostAsync("api/v1/merchant/stripe-connect/start", content: null, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "stripe connect start", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<StripeConnectStartDto>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from stripe connect start");
    }

    /// <summary>
    /// Completion, status and disconnect all return the connect status DTO, and each throws on a
    /// null body.
    /// </summary>
    public async Task<StripeConnectStatusDto> CompleteStripeConnectAsync(StripeConnectCompleteRequest request, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        var response = await _http.PostAsJsonAsync("api/v1/merchant/stripe-connect/complete", request, EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "stripe connect complete", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<StripeConnectStatusDto>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from stripe connect complete");
    }

    public async Task<StripeConnectStatusDto> GetStripeConnectStatusAsync(CancellationToken ct = default)
    {
        var response = await _http.GetAsync("api/v1/merchant/stripe-connect/status", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "stripe connect status", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<StripeConnectStatusDto>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from stripe connect status");
    }

    public async Task<StripeConnectStatusDto> DisconnectStripeAsync(CancellationToken ct = default)
    {
        // Disconnect uses DELETE but, unlike key revocation, expects a status body back.
        var response = await _http.DeleteAsync("api/v1/merchant/stripe-connect", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "stripe connect disconnect", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<StripeConnectStatusDto>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from stripe connect disconnect");
    }
}
