/*
 * Sends order and escrow calls to the eldatro gateway over an injected HttpClient, with a
 * configuration gate checked before any request. Each public method first calls EnsureConfigured,
 * which reads IsConfigured from the bound options, then posts or gets a relative path.
 * EnsureSuccessAsync turns non-success statuses into EldaTroException carrying the status code,
 * and HttpRequestException is rewrapped. Escrow calls go through CallEscrowAsync, which reports
 * HTTP and transport failures as a result object instead of throwing. JsonOptions,
 * EnsureSuccessAsync and Truncate are internal statics that the merchant and public clients also
 * use.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Configuration;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Clients;

/// <summary>
/// HTTP client that calls into the eldatro gateway on behalf of an integrated app.
/// Auth is configurable: either X-Api-Key (service-to-service) or
/// Authorization: Bearer (end-user passport). When disabled or under-configured every
/// public method throws a <see cref="EldaTroException"/>; callers can check
/// <see cref="IsConfigured"/> first to skip calls when the gateway is not configured.
/// </summary>
public sealed class EldaTroClient : IEldaTroClient
{
    /// <summary>
    /// Shared by all three clients: reads match property names without regard to case, and writes
    /// use camelCase. The instance is shared, so changing it after first use fails, and any change
    /// alters every client's wire format.
    /// </summary>
    internal static readonly JsonSerializerOptions JsonOptions = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    };

    private readonly HttpClient _http;
    private readonly EldaTroSdkOptions _options;
    private readonly ILogger<EldaTroClient> _logger;

    /// <summary>
    /// The logger is optional and falls back to NullLogger, so the logging calls below never need
    /// null checks. Options are read once through options.Value, so later option changes are not
    /// seen by this instance.
    /// </summary>
    public EldaTroClient(
        HttpClient http,
        IOptions<EldaTroSdkOptions> options,
        ILogger<EldaTroClient>? logger = null)
    {
        _http = http ?? throw new ArgumentNullException(nameof(http));
        ArgumentNullException.ThrowIfNull(options);
        _options = options.Value ?? throw new ArgumentNullException(nameof(options));
        _logger = logger ?? NullLogger<EldaTroClient>.Instance;
    }

    /// <summary>
    /// True when the SDK is enabled AND has been configured with enough credentials to call
    /// the gateway. Callers can branch on this to skip writes when the gateway isn't wired.
    /// </summary>
    public bool IsConfigured => _options.Enabled && _options.Mode switch
    {
        EldaTroClientMode.ApiKey           => !string.IsNullOrWhiteSpace(_options.ApiKey),
        EldaTroClientMode.PassportBearer   => true,
        _                                       => false,
    };

    /// <summary>
    /// Order of failure: an unconfigured SDK throws before the request argument is checked. A
    /// non-success status throws from EnsureSuccessAsync, which is not caught below. Only
    /// HttpRequestException is rewrapped. JSON and cancellation exceptions pass through unchanged.
    /// </summary>
    public async Task<CreateOrderResponse> CreateOrderAsync(CreateOrderRequest request, CancellationToken ct = default)
    {
        EnsureConfigured();
        ArgumentNullException.ThrowIfNull(request);

        _logger.LogInformation("eldatro: create order external={ExternalId} amount={Amount} {Currency}",
            request.ExternalOrderId, request.Amount, request.Currency);

        try
        {
            var response = await _http.PostAsJsonAsync("api/orders", request, JsonOptions, ct).ConfigureAwait(false);
            await EnsureSuccessAsync(response, "create order", ct).ConfigureAwait(false);

            // A body that deserializes to null, such as the literal "null", is treated as an error
            // rather than returned.
            var body = await response.Content.ReadFromJsonAsync<CreateOrderResponse>(JsonOptions, ct).ConfigureAwait(false)
                       ?? throw new EldaTroException("Empty response from eldatro create-order");

            _logger.LogInformation("eldatro: created order {OrderId} for external {ExternalId}",
                body.Id, body.ExternalOrderId);
            return body;
        }
        catch (HttpRequestException ex)
        {
            _logger.LogError(ex, "eldatro: create order failed for {ExternalId}", request.ExternalOrderId);
            throw new EldaTroException("Network error talking to eldatro", ex);
        }
    }

    /// <summary>
    /// Unlike the merchant client, a 404 is not mapped to null here. It throws EldaTroException
    /// with code 404 from EnsureSuccessAsync.
    /// </summary>
    public async Task<OrderStatusResponse> GetOrderAsync(Guid orderId, CancellationToken ct = default)
    {
        EnsureConfigured();
        try
        {
            var response = await _http.GetAsync($"api/orders/{orderId}", ct).ConfigureAwait(false);
            await EnsureSuccessAsync(response, "get order", ct).ConfigureAwait(false);

            return await response.Content.ReadFromJsonAsync<OrderStatusResponse>(JsonOptions, ct).ConfigureAwait(false)
                   ?? throw new EldaTroException($"Empty response from eldatro for order {orderId}");
        }
        catch (HttpRequestException ex)
        {
            _logger.LogError(ex, "eldatro: get order {OrderId} failed", orderId);
            throw new EldaTroException("Network error talking to eldatro", ex);
        }
    }

    /// <summary>
    /// Release and refund differ only in the path segment (confirm or refund) and the operation
    /// name used in logs.
    /// </summary>
    public Task<EscrowOperationResult> ReleaseEscrowAsync(Guid orderId, EscrowConfirmRequest request, CancellationToken ct = default)
    {
        return CallEscrowAsync(orderId, $"api/v1/escrow/{orderId}/confirm", request, "release", ct);
    }

    public Task<EscrowOperationResult> RefundEscrowAsync(Guid orderId, EscrowRefundRequest request, CancellationToken ct = default)
    {
        return CallEscrowAsync(orderId, $"api/v1/escrow/{orderId}/refund", request, "refund", ct);
    }

    /// <summary>
    /// Unlike the other methods, this reports a non-success status or a transport error as
    /// Success=false and does not throw. It still throws when the SDK is unconfigured or the body
    /// is null. For example, a 409 with body "x" gives ErrorMessage "eldatro returned 409: x".
    /// </summary>
    private async Task<EscrowOperationResult> CallEscrowAsync<TBody>(
        Guid orderId,
        string path,
        TBody? body,
        string opName,
        CancellationToken ct)
    {
        EnsureConfigured();
        ArgumentNullException.ThrowIfNull(body);

        _logger.LogInformation("eldatro: escrow {Op} order={OrderId}", opName, orderId);

        try
        {
            var response = await _http.PostAsJsonAsync(path, body, JsonOptions, ct).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                var text = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
                _logger.LogWarning("eldatro: escrow {Op} failed for {OrderId}: {Status} - {Body}",
                    opName, orderId, response.StatusCode, text);
                return new EscrowOperationResult
                {
                    Success = false,
                    ErrorMessage = $"eldatro returned {(int)response.StatusCode}: {Truncate(text, 500)}",
                };
            }

            // The success response body is not read. ProcessedAt is the local UTC clock at the
            // moment the response arrived, not a time reported by the server.
            return new EscrowOperationResult { Success = true, ProcessedAt = DateTime.UtcNow };
        }
        catch (HttpRequestException ex)
        {
            _logger.LogError(ex, "eldatro: escrow {Op} {OrderId} transport error", opName, orderId);
            // A transport failure keeps only the exception message. The exception itself goes to
            // the error log.
            return new EscrowOperationResult { Success = false, ErrorMessage = ex.Message };
        }
    }

    private void EnsureConfigured()
    {
        if (!IsConfigured)
        {
            throw new EldaTroException("EldaTro SDK is not configured. Set Enabled=true and supply credentials for the chosen Mode.");
        }
    }

    /// <summary>
    /// Returns silently on 2xx. Otherwise it reads the whole body as text and throws with the
    /// numeric status attached, so callers can branch on the code.
    /// </summary>
    internal static async Task EnsureSuccessAsync(HttpResponseMessage response, string op, CancellationToken ct)
    {
        if (response.IsSuccessStatusCode) return;
        var body = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
        throw new EldaTroException(
            $"eldatro {op} returned {(int)response.StatusCode}: {Truncate(body, 500)}",
            (int)response.StatusCode);
    }

    /// <summary>
    /// Null or empty strings and strings of at most max characters come back unchanged. A
    /// 600-character body with max 500 becomes its first 500 characters plus an ellipsis, 501
    /// characters in all.
    /// </summary>
    internal static string? Truncate(string? value, int max)
        => string.IsNullOrEmpty(value) || value.Length <= max ? value : value[..max] + "…";
}
