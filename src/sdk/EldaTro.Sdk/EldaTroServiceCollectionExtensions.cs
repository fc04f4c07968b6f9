/*
 * Wires the SDK into dependency injection. The options are bound once, and each typed HttpClient
 * reads them back through IOptions when the factory builds it. ConfigureWithCredentials runs
 * ConfigureAnonymous first, so all five clients get the same base address and timeout. Only the
 * four credentialed clients can also gain the key header.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Clients;
using EldaTro.Sdk.Configuration;

namespace EldaTro.Sdk;

public static class EldaTroServiceCollectionExtensions
{
    /// <summary>
    /// Binds <see cref="EldaTroSdkOptions"/> from the <c>EldaTro</c> section and registers the five
    /// clients as typed HttpClients under their interfaces. All but the public client carry
    /// <c>X-Api-Key</c> when <see cref="EldaTroClientMode.ApiKey"/> is chosen and a key is set.
    /// </summary>
    public static IServiceCollection AddEldaTroSdk(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<EldaTroSdkOptions>(configuration.GetSection(EldaTroSdkOptions.SectionName));
        services.AddHttpClient<IEldaTroClient, EldaTroClient>(ConfigureWithCredentials);
        services.AddHttpClient<IEldaTroMerchantClient, EldaTroMerchantClient>(ConfigureWithCredentials);
        services.AddHttpClient<IEldaTroCardClient, EldaTroCardClient>(ConfigureWithCredentials);
        services.AddHttpClient<IEldaTroAdminClient, EldaTroAdminClient>(ConfigureWithCredentials);
        services.AddHttpClient<IEldaTroPublicClient, EldaTroPublicClient>(ConfigureAnonymous);
        return services;
    }

    private static void ConfigureAnonymous(IServiceProvider services, HttpClient http)
    {
        var options = services.GetRequiredService<IOptions<EldaTroSdkOptions>>().Value;
        // new Uri throws if BaseAddress is empty or not an absolute URI. This happens when a
        // client is first resolved, not when AddEldaTroSdk runs.
        http.BaseAddress = new Uri(options.BaseAddress);
        http.Timeout = options.Timeout;
    }

    private static void ConfigureWithCredentials(IServiceProvider services, HttpClient http)
    {
        ConfigureAnonymous(services, http);
        var options = services.GetRequiredService<IOptions<EldaTroSdkOptions>>().Value;
        // PassportBearer mode, or a blank key, leaves the default headers untouched. No
        // Authorization header is set here.
        if (options.Mode == EldaTroClientMode.ApiKey && !string.IsNullOrWhiteSpace(options.ApiKey))
        {
            http.DefaultRequestHeaders.Add("X-Api-Key", options.ApiKey);
        }
    }
}
