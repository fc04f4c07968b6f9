/*
 * Calls the gateway's anonymous read endpoints for currencies, exchange rates and conversion on an
 * injected HttpClient that adds no auth. Each method sends one request, checks its status through
 * EldaTroClient.EnsureSuccessAsync, and deserializes the body with the shared JsonOptions.
 * HttpRequestException is logged and rewrapped as EldaTroException, while status errors already
 * arrive as EldaTroException with their code. There is no configuration gate, so calls go out
 * whatever the SDK options say.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Common;
using EldaTro.Sdk.Models.Public;

namespace EldaTro.Sdk.Clients;

/// <summary>
/// Anonymous client for the gateway's public read endpoints. The HttpClient instance is
/// expected to come from a typed-client or named-client registration rooted at the gateway
/// base URL — the SDK does not stamp auth headers per-call. Use
/// <see cref="IEldaTroMerchantClient"/> for the merchant-scoped surface.
/// </summary>
public sealed class EldaTroPublicClient : IEldaTroPublicClient
{
    private readonly HttpClient _http;
    private readonly ILogger<EldaTroPublicClient> _logger;

    public EldaTroPublicClient(HttpClient http, ILogger<EldaTroPublicClient>? logger = null)
    {
        _http = http ?? throw new ArgumentNullException(nameof(http));
        _logger = logger ?? NullLogger<EldaTroPublicClient>.Instance;
    }

    /// <summary>
    /// A status error thrown by EnsureSuccessAsync is an EldaTroException, so it passes the catch
    /// below untouched. Only network-level failures are rewrapped.
    /// </summary>
    public async Task<IReadOnlyList<CurrencyDto>> GetCurrenciesAsync(CancellationToken ct = default)
    {
        try
        {
            var response = await _http.GetAsync("api/v1/currencies", ct).ConfigureAwait(false);
            await EldaTroClient.EnsureSuccessAsync(response, "get currencies", ct).ConfigureAwait(false);
            // A null body becomes an empty list, unlike rates and convert, which throw on a null
            // body.
            return await response.Content.ReadFromJsonAsync<List<CurrencyDto>>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
                   ?? new List<CurrencyDto>();
        }
        catch (HttpRequestException ex)
        {
            _logger.LogError(ex, "eldatro: get currencies transport error");
            throw new EldaTroException("Network error talking to eldatro", ex);
        }
    }

    public async Task<ExchangeRatesDto> GetExchangeRatesAsync(CancellationToken ct = default)
    {
        try
        {
            // Uses the unversioned api/exchange path, not the api/v1 prefix used for currencies.
            var response = await _http.GetAsync("api/exchange/rates", ct).ConfigureAwait(false);
            await EldaTroClient.EnsureSuccessAsync(response, "get exchange rates", ct).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<ExchangeRatesDto>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
                   ?? throw new EldaTroException("Empty response from eldatro get-rates");
        }
        catch (HttpRequestException ex)
        {
            _logger.LogError(ex, "eldatro: get rates transport error");
            throw new EldaTroException("Network error talking to eldatro", ex);
        }
    }

    public async Task<ConvertResponse> ConvertAsync(ConvertRequest request, CancellationToken ct = default)
    {
        // A null request throws ArgumentNullException before any request is sent, outside the try,
        // so it is never rewrapped.
        ArgumentNullException.ThrowIfNull(request);
        try
        {
            var response = await _http.PostAsJsonAsync("api/exchange/convert", request, EldaTroClient.JsonOptions, ct).ConfigureAwait(false);
            await EldaTroClient.EnsureSuccessAsync(response, "convert", ct).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<ConvertResponse>(EldaTroClient.JsonOptions, ct).ConfigureAwait(false)
                   ?? throw new EldaTroException("Empty response from eldatro convert");
        }
        catch (HttpRequestException ex)
        {
            // JSON errors from the response body are not HttpRequestException, so they pass
            // through this catch unchanged.
            _logger.LogError(ex, "eldatro: convert transport error");
            throw new EldaTroException("Network error talking to eldatro", ex);
        }
    }
}
