using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Admin;
using EldaTro.Sdk.Models.Card;

namespace EldaTro.Sdk.Tests;

/// <summary>
/// Hosts the gateway stand-in in the test process; its webhooks reach a receiver that answers
/// 200 on the host hooks.ok and 500 elsewhere.
/// </summary>
public sealed class GatewayFixture : WebApplicationFactory<Program>
{
    public const string DefaultKey = "any-key";

    /// <summary>Resolves a client through <c>AddEldaTroSdk</c> from in-memory settings, as a caller does.</summary>
    public static T Resolve<T>(Dictionary<string, string?> settings, HttpMessageHandler? handler) where T : notnull
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
        var services = new ServiceCollection().AddEldaTroSdk(configuration);
        if (handler is not null)
        {
            // Every HttpClient the SDK builds then sends through this handler; with null, the
            // default network handler is kept.
            services.ConfigureHttpClientDefaults(b => b.ConfigurePrimaryHttpMessageHandler(() => handler));
        }
        return services.BuildServiceProvider().GetRequiredService<T>();
    }

    public T Resolve<T>(string apiKey = DefaultKey) where T : notnull
        => Resolve<T>(new() { ["EldaTro:BaseAddress"] = "http://localhost/", ["EldaTro:ApiKey"] = apiKey }, Server.CreateHandler());

    /// <summary>A new application and an API key that acts for it.</summary>
    public async Task<(Guid ApplicationId, string ApiKey)> NewApplicationAsync(string? webhookUrl = null)
    {
        var admin = Resolve<IEldaTroAdminClient>();
        var application = await admin.CreateApplicationAsync(new CreateApplicationRequest { Name = "test", WebhookUrl = webhookUrl });
        var key = await admin.CreateApiKeyAsync(application.Id, new CreateApiKeyRequest { Name = "test" });
        return (application.Id, key.Key!);
    }

    /// <summary>A Paid order of the key's application, charged to a saved card.</summary>
    public async Task<Guid> PaidOrderAsync(string apiKey, decimal amount, string currency = "USD")
    {
        var card = Resolve<IEldaTroCardClient>(apiKey);
        await card.CreateSetupSessionAsync(new PaymentMethodSetupRequest { BuyerIdentifier = "buyer" });
        // Relies on the setup session leaving a saved method at once; index 0 throws if none is
        // listed.
        var method = (await card.ListPaymentMethodsAsync("buyer"))[0];
        var charged = await card.ChargeSavedAsync(new ChargeSavedRequest
        {
            ExternalOrderId = Guid.NewGuid().ToString("N"), Amount = amount, Currency = currency,
            BuyerIdentifier = "buyer", PaymentMethodRef = method.PaymentMethodRef,
        });
        return charged.OrderId;
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
        => builder.ConfigureTestServices(services => services.AddHttpClient("webhooks").ConfigurePrimaryHttpMessageHandler(
            () => new StubHandler(r => new HttpResponseMessage(r.RequestUri!.Host == "hooks.ok" ? HttpStatusCode.OK : HttpStatusCode.InternalServerError))));
}
