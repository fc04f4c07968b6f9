// The host application's part: register the SDK, resolve its clients and call the gateway.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using EldaTro.Sdk;
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Common;
using EldaTro.Sdk.Models.Public;

// Builds a generic host and registers the SDK from the host's configuration. The public client
// then lists the currencies and converts 100 USD to EUR. The order client creates a 25 USD order
// and reads it back.
var builder = Host.CreateApplicationBuilder(args);
builder.Services.AddEldaTroSdk(builder.Configuration);
using var host = builder.Build();

var publicClient = host.Services.GetRequiredService<IEldaTroPublicClient>();
foreach (var currency in await publicClient.GetCurrenciesAsync())
{
    Console.WriteLine($"{currency.Code}: {currency.Name}, {currency.Decimals} decimals");
}
var converted = await publicClient.ConvertAsync(new ConvertRequest { From = "USD", To = "EUR", Amount = 100m });
Console.WriteLine($"{converted.Amount} {converted.From} = {converted.ConvertedAmount} {converted.To} at {converted.Rate}");

var client = host.Services.GetRequiredService<IEldaTroClient>();
var created = await client.CreateOrderAsync(new CreateOrderRequest
{
    ExternalOrderId = "example-" + Guid.NewGuid().ToString("N")[..8],
    Amount = 25m,
    Currency = "USD",
    Description = "EldaTro SDK example",
});
Console.WriteLine($"Created order {created.Id} ({created.ExternalOrderId}): {created.Status}, pay at {created.PaymentUrl}");
// The read uses created.Id, the gateway's own Guid for the order. It does not use the
// ExternalOrderId made above from the first eight hex digits of a new Guid.
var order = await client.GetOrderAsync(created.Id);
Console.WriteLine($"Order {order.Id}: {order.Amount} {order.Currency}, {order.Status}");
