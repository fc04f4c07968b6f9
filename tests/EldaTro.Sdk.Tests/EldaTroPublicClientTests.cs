/*
 * Tests the public currency endpoints. It checks currency metadata, exchange rates quoted against
 * USD, and conversion between two non-base currencies. The rates read back from the gateway are
 * used to work out the expected result, and an unknown currency is refused with 400.
 */
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Public;

namespace EldaTro.Sdk.Tests;

public sealed class EldaTroPublicClientTests(GatewayFixture gateway) : IClassFixture<GatewayFixture>
{
    [Fact]
    public async Task ListsCurrenciesAndRates()
    {
        var client = gateway.Resolve<IEldaTroPublicClient>();

        var currencies = await client.GetCurrenciesAsync();
        var rates = await client.GetExchangeRatesAsync();

        Assert.Equal(0, currencies.Single(c => c.Code == "JPY").Decimals);
        Assert.Equal("USD", rates.BaseCurrency);
        // Every listed currency has a rate, and every rate has a listed currency.
        Assert.Equal(currencies.Select(c => c.Code).Order(), rates.Rates.Keys.Order());
    }

    [Fact]
    public async Task ConvertsAnAmountAndRefusesAnUnknownCurrency()
    {
        var client = gateway.Resolve<IEldaTroPublicClient>();
        var rates = (await client.GetExchangeRatesAsync()).Rates;

        var converted = await client.ConvertAsync(new ConvertRequest { From = "EUR", To = "JPY", Amount = 10m });
        var refused = await Assert.ThrowsAsync<EldaTroException>(() => client.ConvertAsync(new ConvertRequest { From = "USD", To = "XYZ", Amount = 1m }));

        // Both rates are quoted against USD, so the EUR→JPY rate is the JPY rate divided by the
        // EUR rate.
        Assert.Equal(rates["JPY"] / rates["EUR"], converted.Rate);
        // The result is rounded to JPY's 0 decimals; for example, a rate of 160 turns 10 EUR into
        // 1600.
        Assert.Equal(Math.Round(10m * rates["JPY"] / rates["EUR"], 0), converted.ConvertedAmount);
        Assert.Equal(400, refused.StatusCode);
    }
}
