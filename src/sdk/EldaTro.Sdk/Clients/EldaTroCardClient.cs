/*
 * Wraps the card-rail routes in typed async methods over one injected HttpClient: rail status,
 * saved-card setup, listing and removal, off-session charges against a saved card, and order
 * reconciliation. Each call builds a relative URL, escaping free-text values, passes the response
 * to the shared EldaTroClient.EnsureSuccessAsync check and only then deserializes with
 * EldaTroClient.JsonOptions. A null body becomes a default object or empty list for reads and an
 * EldaTroException for operations that must return data, while removal reports a 404 as false.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Card;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Clients;

/// <summary>
/// EldaTro's card-rail product surface: saved cards, off-session
/// charging, card-rail order reconciliation. Not intended to
/// be constructed directly — resolve <see cref="IEldaTroCardClient"/>.
/// </summary>
public sealed class EldaTroCardClient : IEldaTroCardClient
{
    /// <summary>
    /// Routes are relative and resolve against the BaseAddress of the supplied HttpClient.
    /// </summary>
    private readonly HttpClient _http;
    private readonly ILogger<EldaTroCardClient> _logger;

    public EldaTroCardClient(
        HttpClient http,
        ILogger<EldaTroCardClient>? logger = null)
    {
        _http = http ?? throw new ArgumentNullException(nameof(http));
        // The no-op logger fallback lets the charge and reconcile methods log unconditionally.
        _logger = logger ?? NullLogger<EldaTroCardClient>.Instance;
    }

    // ---------- Card rail ----------

    public async Task<CardRailStatus> GetCardRailStatusAsync(CancellationToken ct = default)
    {
        var response = await _http.GetAsync("api/payment-methods/status", ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "card rail status", ct).ConfigureAwait(false);
        // A JSON null body yields a default CardRailStatus rather than null.
        return await response.Content.ReadFromJsonAsync<CardRailStatus>(
            EldaTroClient.JsonOptions, ct).ConfigureAwait(false) ?? new CardRailStatus();
    }

    // ---------- Off-session charge against a SAVED card ----------

    /// <remarks>
    /// POST /api/orders/charge-saved.
    /// </remarks>
    public async Task<ChargeSavedResponse> ChargeSavedAsync(
        ChargeSavedRequest request,
        CancellationToken ct = default)
    {
        if (request is null) throw new ArgumentNullException(nameof(request));
        // Logged before the request is sent, so the entry appears even when the charge then fails.
        _logger.LogInformation(
            "eldatro: charge saved card external={ExternalOrderId} amount={Amount}",
            request.ExternalOrderId, request.Amount);

        var response = await _http.PostAsJsonAsync(
            "api/orders/charge-saved", request, EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "charge saved card", ct).ConfigureAwait(false);

        // A successful charge with an empty body throws, since a charge must produce a response.
        return await response.Content.ReadFromJsonAsync<ChargeSavedResponse>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from charge-saved");
    }

    public async Task<PaymentMethodSetupResponse> CreateSetupSessionAsync(
        PaymentMethodSetupRequest request,
        CancellationToken ct = default)
    {
        if (request is null) throw new ArgumentNullException(nameof(request));
        var response = await _http.PostAsJsonAsync(
            "api/payment-methods/setup", request, EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "card setup", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<PaymentMethodSetupResponse>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from payment-methods/setup");
    }

    public async Task<IReadOnlyList<SavedPaymentMethodDto>> ListPaymentMethodsAsync(
        string buyerIdentifier,
        CancellationToken ct = default)
    {
        // The buyer identifier is escaped into the query string; a null value throws from
        // EscapeDataString before any request.
        var response = await _http.GetAsync(
            "api/payment-methods?buyerIdentifier=" + Uri.EscapeDataString(buyerIdentifier),
            ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "list payment methods", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<List<SavedPaymentMethodDto>>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? new List<SavedPaymentMethodDto>();
    }

    public async Task<bool> RemovePaymentMethodAsync(
        string paymentMethodRef,
        CancellationToken ct = default)
    {
        var response = await _http.DeleteAsync(
            "api/payment-methods/" + Uri.EscapeDataString(paymentMethodRef), ct).ConfigureAwait(false);
        // A 404 means nothing was removed and returns false; any other failure goes to the shared
        // check, and success returns true.
        if (response.StatusCode == HttpStatusCode.NotFound) return false;
        await EldaTroClient.EnsureSuccessAsync(response, "remove payment method", ct).ConfigureAwait(false);
        return true;
    }

    public async Task<OrderStatusResponse> ReconcileOrderAsync(
        Guid orderId,
        CancellationToken ct = default)
    {
        _logger.LogInformation(
            "eldatro: reconcile card order {OrderId} with the processor", orderId);
        // Reconciliation is a bodyless POST; the order id in the path is the only input.
        var response = await _http.PostAsync(
            $"api/orders/{orderId}/reconcile", content: null, ct).ConfigureAwait(false);
        await EldaTroClient.EnsureSuccessAsync(response, "reconcile order", ct).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<OrderStatusResponse>(
                   EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
               ?? throw new EldaTroException("Empty response from reconcile");
    }
}
