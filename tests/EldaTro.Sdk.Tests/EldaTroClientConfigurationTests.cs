using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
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
        var handler = new RecordingHandler();
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["EldaTro:Enabled"] = enabled, ["EldaTro:Mode"] = mode })
            .Build();
        var services = new ServiceCollection().AddEldaTroSdk(configuration);
        services.ConfigureHttpClientDefaults(b => b.ConfigurePrimaryHttpMessageHandler(() => handler));
        var client = services.BuildServiceProvider().GetRequiredService<IEldaTroClient>();

        Assert.False(client.IsConfigured);
        await Assert.ThrowsAsync<EldaTroException>(() => client.CreateOrderAsync(
            new CreateOrderRequest { ExternalOrderId = "x", Amount = 1m, Currency = "USD" }));
        Assert.Equal(0, handler.Requests);
    }

    private sealed class RecordingHandler : HttpMessageHandler
    {
        public int Requests { get; private set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            Requests++;
            return Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK));
        }
    }
}
