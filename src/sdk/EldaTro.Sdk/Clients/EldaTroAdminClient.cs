/*
 * Wraps the admin REST routes in typed async methods over one injected HttpClient: applications,
 * their API keys, the webhook secret and delivery log, balances, system settings, escrow overrides
 * and connect onboarding. Most methods build a relative URL, send the request, pass the response
 * to the shared EldaTroClient.EnsureSuccessAsync check and only then deserialize with
 * EldaTroClient.JsonOptions. List calls fall back to an empty collection when the body
 * deserializes to null, single-item getters return null on 404, and writes throw EldaTroException
 * on an empty body. The two escrow methods skip the success check and turn the status into an
 * EscrowOperationResult.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Admin;
using EldaTro.Sdk.Models.Card;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Clients;

/// <summary>
/// EldaTro's admin / recovery tooling: merchant-portal applications and
/// their API keys, system settings, and escrow admin operations.
/// Siblings: <see cref="EldaTroCardClient"/>. Not intended to be
/// constructed directly — resolve <see cref="IEldaTroAdminClient"/>.
/// </summary>
public sealed class EldaTroAdminClient : IEldaTroAdminClient
{
    /// <summary>
    /// All routes are relative, so they resolve against whatever BaseAddress the supplied
    /// HttpClient carries; this class never sets one.
    /// </summary>
    private readonly HttpClient _http;
    /// <summary>
    /// Used only by the escrow failure path in ToEscrowResultAsync; the other methods do not log.
    /// </summary>
    private readonly ILogger<EldaTroAdminClient> _logger;

    public EldaTroAdminClient(
        HttpClient http,
        ILogger<EldaTroAdminClient>? logger = null)
    {
        // A missing HttpClient fails at construction rather than on the first request.
        _http = http ?? throw new ArgumentNullException(nameof(http));
        // Substituting the no-op logger lets the escrow path log without null checks.
        _logger = logger ?? NullLogger<EldaTroAdminClient>.Instance;
    }

    // ---------- Applications ----------

    public async Task<IReadOnlyList<ApplicationDto>> ListApplicationsAsync(
        CancellationToken ct = default)
    {
        // Every await uses ConfigureAwait(false), so continuations do not return to a captured
        // synchronization context.
        var response = await _http.GetAsync("api/v1/admin/applications", ct).ConfigureAwait(false);
        // The body is read only after this call returns, so deserialization never runs on a
        // response the check rejects.
        await EldaTroClient.EnsureSuccessAsync(response, "list applications", ct).ConfigureAwait(false);

        // A literal JSON null body yields an empty list instead of null, so callers can enumerate
        // the result directly.
        return await response.Content.ReadFromJsonAsync<List<ApplicationDto>>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? new List<ApplicationDto>();
    }

    public async Task<ApplicationDto?> GetApplicationAsync(
        Guid applicationId,
        CancellationToken ct = default)
    {
        var response = await _http.GetAsync(
            $"api/v1/admin/applications/{applicationId}", ct).ConfigureAwait(false);
        // The 404 test must come before the success check; otherwise a missing application would
        // go through the failure handling instead of returning null.
        if (response.StatusCode == HttpStatusCode.NotFound) return null;
        await EldaTroClient.EnsureSuccessAsync(response, "get application", ct).ConfigureAwait(false);
        // Can still return null on a successful response whose body is JSON null, which matches
        // the nullable return type.
        return await response.Content.ReadFromJsonAsync<ApplicationDto>(
            EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
    }

    public async Task<ApplicationDto> CreateApplicationAsync(
        CreateApplicationRequest request,
        CancellationToken ct = default)
    {
        // Rejects a null request before any network call is made.
        if (request is null) throw new ArgumentNullException(nameof(request));
        var response = await _http.PostAsJsonAsync(
            "api/v1/admin/applications", request,
            EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "create application", ct).ConfigureAwait(false);
        // Unlike the getter, a create must yield an application, so a null body throws instead of
        // returning null.
        return await response.Content.ReadFromJsonAsync<ApplicationDto>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from create-application");
    }

    public async Task<ApplicationDto> UpdateApplicationAsync(
        Guid applicationId,
        UpdateApplicationRequest request,
        CancellationToken ct = default)
    {
        if (request is null) throw new ArgumentNullException(nameof(request));
        var response = await _http.PutAsJsonAsync(
            $"api/v1/admin/applications/{applicationId}", request,
            EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "update application", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<ApplicationDto>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from update-application");
    }

    /// <summary>
    /// Nothing is read from the response; completing without an exception is the only result.
    /// </summary>
    public async Task DeleteApplicationAsync(
        Guid applicationId,
        CancellationToken ct = default)
    {
        var response = await _http.DeleteAsync(
            $"api/v1/admin/applications/{applicationId}", ct).ConfigureAwait(false);
        // No 404 special case here, so deleting an unknown id is handled by the shared check like
        // any other non-success status.
        await EldaTroClient.EnsureSuccessAsync(response, "delete application", ct).ConfigureAwait(false);
    }

    // ---------- API Keys ----------

    public async Task<IReadOnlyList<ApiKeyDto>> ListApiKeysAsync(
        Guid applicationId,
        CancellationToken ct = default)
    {
        // Keys are addressed under their application, so the same applicationId must be passed to
        // create and revoke them.
        var response = await _http.GetAsync(
            $"api/v1/admin/applications/{applicationId}/keys", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "list api keys", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<List<ApiKeyDto>>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? new List<ApiKeyDto>();
    }

    public async Task<ApiKeyDto> CreateApiKeyAsync(
        Guid applicationId,
        CreateApiKeyRequest request,
        CancellationToken ct = default)
    {
        if (request is null) throw new ArgumentNullException(nameof(request));
        var response = await _http.PostAsJsonAsync(
            $"api/v1/admin/applications/{applicationId}/keys", request,
            EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "create api key", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<ApiKeyDto>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from create-api-key");
    }

    public async Task RevokeApiKeyAsync(
        Guid applicationId,
        Guid apiKeyId,
        CancellationToken ct = default)
    {
        // Both ids are Guids, so no escaping is needed to build the path.
        var response = await _http.DeleteAsync(
            $"api/v1/admin/applications/{applicationId}/keys/{apiKeyId}", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "revoke api key", ct).ConfigureAwait(false);
    }

    // ---------- Webhook secret + delivery log ----------

    public async Task<WebhookSecretDto> GetWebhookSecretStatusAsync(
        Guid applicationId,
        CancellationToken ct = default)
    {
        var response = await _http.GetAsync(
            $"api/v1/admin/applications/{applicationId}/webhook-secret", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "get webhook secret status", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<WebhookSecretDto>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from webhook-secret status");
    }

    public async Task<WebhookSecretDto> RotateWebhookSecretAsync(
        Guid applicationId,
        CancellationToken ct = default)
    {
        // The rotation is a POST with no request body; the route alone selects the action.
        var response = await _http.PostAsync(
            $"api/v1/admin/applications/{applicationId}/webhook-secret/rotate",
            content: null, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "rotate webhook secret", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<WebhookSecretDto>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from webhook-secret rotation");
    }

    public async Task<PagedResult<WebhookDeliveryDto>> ListWebhookDeliveriesAsync(
        Guid applicationId,
        int page = 1,
        int pageSize = 25,
        bool? successOnly = null,
        CancellationToken ct = default)
    {
        // Paging values are sent as given with no range check, e.g. page=2, pageSize=50 produces
        // ...?page=2&pageSize=50.
        var url = $"api/v1/admin/applications/{applicationId}/webhook-deliveries?page={page}&pageSize={pageSize}";
        // A null filter omits the parameter entirely; a set value is written as lowercase true or
        // false because bool.ToString would give True or False.
        if (successOnly is not null) url += $"&successOnly={(successOnly.Value ? "true" : "false")}";
        var response = await _http.GetAsync(url, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "list webhook deliveries", ct).ConfigureAwait(false);
        // A null body becomes an empty PagedResult rather than null.
        return await response.Content.ReadFromJsonAsync<PagedResult<WebhookDeliveryDto>>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? new PagedResult<WebhookDeliveryDto>();
    }

    // ---------- Global balances ----------

    [Obsolete("Custodial surfaces are parked (spec 2026-11-06 §Stage 6); scheduled for removal in SDK 2.0")]
    public async Task<IReadOnlyList<BalanceDto>> GetGlobalBalancesAsync(
        CancellationToken ct = default)
    {
        // Balance routes sit under api/v1/balances rather than the admin application prefix.
        var response = await _http.GetAsync("api/v1/balances/global", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "get global balances", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<List<BalanceDto>>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? new List<BalanceDto>();
    }

    /// <summary>
    /// Same null-to-empty handling as the global call, scoped to one application.
    /// </summary>
    [Obsolete("Custodial surfaces are parked (spec 2026-11-06 §Stage 6); scheduled for removal in SDK 2.0")]
    public async Task<IReadOnlyList<BalanceDto>> GetApplicationBalancesAsync(
        Guid applicationId,
        CancellationToken ct = default)
    {
        var response = await _http.GetAsync(
            $"api/v1/balances/application/{applicationId}", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "get application balances", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<List<BalanceDto>>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? new List<BalanceDto>();
    }

    // ---------- Settings ----------

    public async Task<IReadOnlyList<SystemSettingDto>> ListSettingsAsync(
        string? category = null,
        CancellationToken ct = default)
    {
        // A null or empty category drops the query string; otherwise it is escaped, so "a b&c" is
        // sent as a%20b%26c.
        var url = string.IsNullOrEmpty(category)
            ? "api/v1/settings"
            : "api/v1/settings?category=" + Uri.EscapeDataString(category);
        var response = await _http.GetAsync(url, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "list settings", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<List<SystemSettingDto>>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? new List<SystemSettingDto>();
    }

    public async Task<SystemSettingDto?> GetSettingAsync(
        string key,
        CancellationToken ct = default)
    {
        // EscapeDataString keeps the whole key in one path segment, turning a slash into %2F, and
        // throws on a null key.
        var response = await _http.GetAsync(
            "api/v1/settings/" + Uri.EscapeDataString(key), ct).ConfigureAwait(false);
        // As with applications, the 404 check precedes the success check so an unknown key returns
        // null.
        if (response.StatusCode == HttpStatusCode.NotFound) return null;
        await EldaTroClient.EnsureSuccessAsync(response, "get setting", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<SystemSettingDto>(
            EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
    }

    public async Task<SystemSettingDto> UpsertSettingAsync(
        string key,
        string value,
        CancellationToken ct = default)
    {
        // The anonymous object sends a body with a single value property; the key travels only in
        // the URL.
        var body = new { value };
        var response = await _http.PutAsJsonAsync(
            "api/v1/settings/" + Uri.EscapeDataString(key), body,
            EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "upsert setting", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<SystemSettingDto>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from upsert-setting");
    }

    // ---------- Escrow admin ----------

    public async Task<EscrowOperationResult> AdminReleaseEscrowAsync(
        Guid orderId,
        string reason,
        CancellationToken ct = default)
    {
        // Posts the reason as the only body field; the response body is not read on success.
        var body = new { reason };
        var response = await _http.PostAsJsonAsync(
            $"api/v1/escrow/{orderId}/admin/release", body,
            EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        // Routed through ToEscrowResultAsync instead of the shared check, so a non-success status
        // comes back as a result rather than an exception.
        return await ToEscrowResultAsync(response, "admin-release", ct).ConfigureAwait(false);
    }

    public async Task<EscrowOperationResult> AdminRefundEscrowAsync(
        Guid orderId,
        string refundAddress,
        int percentage,
        string reason,
        CancellationToken ct = default)
    {
        // percentage and refundAddress are passed through unvalidated; any range rule is left to
        // the server.
        var body = new { refundAddress, percentage, reason };
        var response = await _http.PostAsJsonAsync(
            $"api/v1/escrow/{orderId}/admin/refund", body,
            EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        return await ToEscrowResultAsync(response, "admin-refund", ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Maps an escrow response to a result object, reading the body only when the call failed.
    /// </summary>
    private async Task<EscrowOperationResult> ToEscrowResultAsync(
        HttpResponseMessage response, string opName, CancellationToken ct)
    {
        if (response.IsSuccessStatusCode)
        {
            // ProcessedAt is the client's UTC clock at the moment the response is handled, not a
            // time reported by the server.
            return new EscrowOperationResult
            {
                Success = true,
                ProcessedAt = DateTime.UtcNow,
            };
        }
        // The failure body is read in full for the log; only the error message is shortened.
        var body = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
        _logger.LogWarning(
            "eldatro admin escrow {Op} failed: {Status} - {Body}",
            opName, response.StatusCode, body);
        return new EscrowOperationResult
        {
            Success = false,
            ErrorMessage = $"eldatro returned {(int)response.StatusCode}: {EldaTroClient.Truncate(body, 500)}",
        };
    }

    // ---------- Stripe Connect onboarding ----------

    public async Task<StripeConnectStartDto> StartStripeConnectAsync(
        Guid applicationId,
        CancellationToken ct = default)
    {
        // Starting onboarding sends no body; the returned DTO is whatever the route reports for
        // the next step.
        var response = await _http.PostAsync(
            $"api/v1/admin/applications/{applicationId}/stripe-connect/start",
            content: null, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "stripe connect start", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<StripeConnectStartDto>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from stripe connect start");
    }

    public async Task<StripeConnectStatusDto> CompleteStripeConnectAsync(
        Guid applicationId,
        StripeConnectCompleteRequest request,
        CancellationToken ct = default)
    {
        if (request is null) throw new ArgumentNullException(nameof(request));
        // The completion request is posted as JSON and the reply is the resulting connection
        // status.
        var response = await _http.PostAsJsonAsync(
            $"api/v1/admin/applications/{applicationId}/stripe-connect/complete",
            request, EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "stripe connect complete", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<StripeConnectStatusDto>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from stripe connect complete");
    }

    public async Task<StripeConnectStatusDto> GetStripeConnectStatusAsync(
        Guid applicationId,
        CancellationToken ct = default)
    {
        var response = await _http.GetAsync(
            $"api/v1/admin/applications/{applicationId}/stripe-connect/status", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "stripe connect status", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<StripeConnectStatusDto>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from stripe connect status");
    }

    public async Task<StripeConnectStatusDto> DisconnectStripeAsync(
        Guid applicationId,
        CancellationToken ct = default)
    {
        // Disconnecting uses DELETE yet still expects a status body, throwing if it is empty.
        var response = await _http.DeleteAsync(
            $"api/v1/admin/applications/{applicationId}/stripe-connect", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "stripe connect disconnect", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<StripeConnectStatusDto>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from stripe connect disconnect");
    }
}
