using EldaTro.Sdk.Models.Public;

namespace EldaTro.Sdk.Abstractions;

/// <summary>The gateway's anonymous read calls: currencies and exchange rates.</summary>
public interface IEldaTroPublicClient
{
    /// <summary>
    /// Registered without X-Api-Key, so these calls work with no key configured.
    /// </summary>
    Task<IReadOnlyList<CurrencyDto>> GetCurrenciesAsync(CancellationToken ct = default);

    Task<ExchangeRatesDto> GetExchangeRatesAsync(CancellationToken ct = default);

    Task<ConvertResponse> ConvertAsync(ConvertRequest request, CancellationToken ct = default);
}
