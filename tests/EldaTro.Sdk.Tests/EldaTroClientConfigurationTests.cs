/*
 * Checks that a client whose settings leave it unconfigured in either shown mode reports
 * IsConfigured false and refuses calls before any HTTP request is made.
 */
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Tests;

public sealed class EldaTroClientConfigurationTests
{
    [Theory]
    [InlineData("false", "PassportBearer")]
    [InlineData("true", "ApiKey")]
    public async Task UnconfiguredClientThrowsAndSendsNothing(string enabled, string mode)
    {
        var handler = new StubHandler(_ => new HttpResponseMessage(System.Net.HttpStatusCode.OK));
        var client = GatewayFixture.Resolve<IEldaTroClient>(new() { ["EldaTro:Enabled"] = enabled, ["EldaTro:Mode"] = mode }, handler);

        Assert.False(client.IsConfigured);
        await Assert.ThrowsAsync<EldaTroException>(() => client.CreateOrderAsync(
            new CreateOrderRequest { ExternalOrderId = "x", Amount = 1m, Currency = "USD" }));
        // The stub counts requests, and zero shows that the exception came before anything was
        // sent.
        Assert.Equal(0, handler.Requests);
    }
}
