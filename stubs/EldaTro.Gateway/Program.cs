// Stand-in for the eldatro gateway, which cannot be had here: a minimal API with its state in
// memory, serving only the routes that the EldaTro SDK calls. It moves no real money, talks to
// no payment processor and signs no webhooks.
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.Json;
using EldaTro.Gateway;
using EldaTro.Sdk.Models.Admin;
using EldaTro.Sdk.Models.Card;
using EldaTro.Sdk.Models.Common;
using EldaTro.Sdk.Models.Merchant;
using EldaTro.Sdk.Models.Public;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddHttpClient("webhooks", http => http.Timeout = TimeSpan.FromSeconds(5));
var app = builder.Build();
var webhooks = app.Services.GetRequiredService<IHttpClientFactory>().CreateClient("webhooks");

// The stand-in's data: units of each currency per US dollar.
var currencies = new (string Code, string Name, int Decimals, decimal PerUsd)[]
{
    ("USD", "US Dollar", 2, 1m),
    ("EUR", "Euro", 2, 0.92m),
    ("GBP", "Pound Sterling", 2, 0.79m),
    ("JPY", "Japanese Yen", 0, 151.5m),
    ("BTC", "Bitcoin", 8, 0.000011m),
}.ToDictionary(c => c.Code, StringComparer.OrdinalIgnoreCase);

var defaultApplication = new GatewayApplication("Default application", null);
var applications = new Dictionary<Guid, GatewayApplication> { [defaultApplication.Dto.Id] = defaultApplication };
var orders = new List<GatewayOrder>();
var keys = new List<(Guid ApplicationId, ApiKeyDto Key, string Secret)>();
var withdrawals = new List<(Guid ApplicationId, WithdrawalDto Withdrawal)>();
var paymentMethods = new List<(Guid ApplicationId, SavedPaymentMethodDto Method)>();
var deliveries = new List<WebhookDeliveryDto>();
var settings = new Dictionary<string, SystemSettingDto>();
string[] publicPaths = ["/api/v1/currencies", "/api/exchange/rates", "/api/exchange/convert"];
var gate = new SemaphoreSlim(1);

// One request at a time; every route but the public ones needs a credential. A key this gateway
// issued acts for its application, any other credential for the default application.
app.Use(async (context, next) =>
{
    await gate.WaitAsync();
    try
    {
        if (!publicPaths.Contains(context.Request.Path.Value, StringComparer.OrdinalIgnoreCase))
        {
            string? apiKey = context.Request.Headers["X-Api-Key"];
            var bearer = context.Request.Headers.Authorization.ToString().StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase);
            var issued = keys.FirstOrDefault(k => k.Secret == apiKey);
            if ((string.IsNullOrEmpty(apiKey) && !bearer) || issued.Key?.RevokedAtUtc is not null)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            context.Items["applicationId"] = issued.Key is null ? defaultApplication.Dto.Id : issued.ApplicationId;
        }
        await next(context);
    }
    finally
    {
        gate.Release();
    }
});

Guid Caller(HttpContext context) => (Guid)context.Items["applicationId"]!;
string BaseUrl(HttpContext context) => $"{context.Request.Scheme}://{context.Request.Host}";
string NewSecret(string prefix) => prefix + Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
IResult Error(int status, string message) => Results.Json(new { error = message }, statusCode: status);

PagedResult<T> Page<T>(IEnumerable<T> items, int page, int pageSize)
{
    var all = items.ToList();
    return new PagedResult<T> { Items = all.Skip((page - 1) * pageSize).Take(pageSize).ToList(), Page = page, PageSize = pageSize, TotalCount = all.Count };
}

// Tells the order's application, when it has a webhook URL, and logs the attempt.
async Task NotifyAsync(GatewayOrder order)
{
    if (!applications.TryGetValue(order.ApplicationId, out var owner) || string.IsNullOrEmpty(owner.Dto.WebhookUrl)) return;
    var eventType = order.Status == OrderStatus.Pending ? "order.created" : "order." + order.Status.ToString().ToLowerInvariant();
    var delivery = new WebhookDeliveryDto
    {
        Id = Guid.NewGuid(), ApplicationId = owner.Dto.Id, OrderId = order.Id, DeliveryId = Guid.NewGuid(), AttemptNumber = 1,
        EventType = eventType, WebhookUrl = owner.Dto.WebhookUrl, SentAtUtc = DateTime.UtcNow,
    };
    var watch = Stopwatch.StartNew();
    try
    {
        var response = await webhooks.PostAsJsonAsync(owner.Dto.WebhookUrl, new { eventType, order });
        var body = await response.Content.ReadAsStringAsync();
        delivery.HttpStatusCode = (int)response.StatusCode;
        delivery.ResponseBodyExcerpt = body.Length > 200 ? body[..200] : body;
        delivery.IsSuccess = response.IsSuccessStatusCode;
    }
    catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
    {
        delivery.ErrorMessage = ex.Message;
    }
    delivery.DurationMs = (int)watch.ElapsedMilliseconds;
    deliveries.Add(delivery);
}

async Task<GatewayOrder> AddOrderAsync(HttpContext context, string externalOrderId, decimal amount, string currency, OrderStatus status)
{
    var order = new GatewayOrder { ApplicationId = Caller(context), ExternalOrderId = externalOrderId, Amount = amount, Currency = currency, Status = status };
    order.PaymentUrl = $"{BaseUrl(context)}/pay/{order.Id}";
    orders.Add(order);
    await NotifyAsync(order);
    return order;
}

IResult CallersOrder(HttpContext c, Guid orderId)
    => orders.FirstOrDefault(o => o.Id == orderId && o.ApplicationId == Caller(c)) is { } order ? Results.Ok(order) : Results.NotFound();

// A Paid order can be released or refunded; applicationId null lets an admin act on any order.
async Task<IResult> SettleAsync(Guid orderId, Guid? applicationId, OrderStatus to)
{
    var order = orders.FirstOrDefault(o => o.Id == orderId && (applicationId is null || o.ApplicationId == applicationId));
    if (order is null) return Results.NotFound();
    if (order.Status != OrderStatus.Paid)
        return Error(StatusCodes.Status409Conflict, $"Order {orderId} is {order.Status}; only a Paid order can become {to}.");
    order.Status = to;
    await NotifyAsync(order);
    return Results.Ok(order);
}

List<BalanceDto> Balances(Func<Guid, bool> of)
{
    var owned = orders.Where(o => of(o.ApplicationId)).ToList();
    var withdrawn = withdrawals.Where(w => of(w.ApplicationId)).Select(w => w.Withdrawal).ToList();
    return owned.Select(o => o.Currency).Concat(withdrawn.Select(w => w.Currency)).Distinct().Select(currency => new BalanceDto
    {
        Currency = currency,
        Pending = owned.Where(o => o.Currency == currency && o.Status == OrderStatus.Paid).Sum(o => o.Amount),
        Available = owned.Where(o => o.Currency == currency && o.Status == OrderStatus.Released).Sum(o => o.Amount)
                    - withdrawn.Where(w => w.Currency == currency).Sum(w => w.Amount),
    }).ToList();
}

StripeConnectStatusDto ConnectStatus(GatewayApplication application)
    => new() { Connected = application.ConnectedAccountId is not null, AccountId = application.ConnectedAccountId };

// API keys and Stripe Connect, for the caller's application (merchant) or one named by id (admin).
void MapApplicationRoutes(RouteGroupBuilder group, Func<HttpContext, GatewayApplication?> find)
{
    group.MapGet("keys", (HttpContext c) => find(c) is { } a
        ? Results.Ok(keys.Where(k => k.ApplicationId == a.Dto.Id).Select(k => k.Key))
        : Results.NotFound());
    group.MapPost("keys", (HttpContext c, CreateApiKeyRequest request) =>
    {
        if (find(c) is not { } a) return Results.NotFound();
        var secret = NewSecret("eldk_");
        var key = new ApiKeyDto { Id = Guid.NewGuid(), Name = request.Name, Prefix = secret[..9], CreatedAtUtc = DateTime.UtcNow };
        keys.Add((a.Dto.Id, key, secret));
        return Results.Ok(new ApiKeyDto { Id = key.Id, Name = key.Name, Prefix = key.Prefix, Key = secret, CreatedAtUtc = key.CreatedAtUtc });
    });
    group.MapDelete("keys/{keyId:guid}", (HttpContext c, Guid keyId) =>
    {
        var key = keys.FirstOrDefault(k => k.Key.Id == keyId && k.ApplicationId == find(c)?.Dto.Id).Key;
        if (key is null) return Results.NotFound();
        key.RevokedAtUtc ??= DateTime.UtcNow;
        return Results.NoContent();
    });
    group.MapPost("stripe-connect/start", (HttpContext c) =>
    {
        if (find(c) is not { } a) return Results.NotFound();
        a.ConnectState = NewSecret("");
        return Results.Ok(new StripeConnectStartDto { OnboardingUrl = $"{BaseUrl(c)}/connect/onboarding?state={a.ConnectState}", State = a.ConnectState });
    });
    group.MapPost("stripe-connect/complete", (HttpContext c, StripeConnectCompleteRequest request) =>
    {
        if (find(c) is not { } a) return Results.NotFound();
        if (a.ConnectState is null || request.State != a.ConnectState) return Error(StatusCodes.Status400BadRequest, "Unknown Stripe Connect state.");
        a.ConnectState = null;
        a.ConnectedAccountId = "acct_" + request.Code;
        return Results.Ok(ConnectStatus(a));
    });
    group.MapGet("stripe-connect/status", (HttpContext c) => find(c) is { } a ? Results.Ok(ConnectStatus(a)) : Results.NotFound());
    group.MapDelete("stripe-connect", (HttpContext c) =>
    {
        if (find(c) is not { } a) return Results.NotFound();
        a.ConnectedAccountId = null;
        return Results.Ok(ConnectStatus(a));
    });
}

// ---------- Public ----------

app.MapGet("api/v1/currencies", () => currencies.Values.Select(c => new CurrencyDto { Code = c.Code, Name = c.Name, Decimals = c.Decimals }));
app.MapGet("api/exchange/rates", () => new ExchangeRatesDto { BaseCurrency = "USD", Rates = currencies.Values.ToDictionary(c => c.Code, c => c.PerUsd) });
app.MapPost("api/exchange/convert", (ConvertRequest request) =>
{
    if (!currencies.TryGetValue(request.From, out var from) || !currencies.TryGetValue(request.To, out var to))
        return Error(StatusCodes.Status400BadRequest, $"Unknown currency in {request.From} -> {request.To}.");
    var rate = to.PerUsd / from.PerUsd;
    return Results.Ok(new ConvertResponse
    {
        From = from.Code, To = to.Code, Amount = request.Amount, Rate = rate,
        ConvertedAmount = Math.Round(request.Amount * rate, to.Decimals, MidpointRounding.AwayFromZero),
    });
});

// ---------- Orders ----------

app.MapPost("api/orders", async (HttpContext c, CreateOrderRequest request)
    => Results.Ok(await AddOrderAsync(c, request.ExternalOrderId, request.Amount, request.Currency, OrderStatus.Pending)));
app.MapGet("api/orders/{orderId:guid}", CallersOrder);
app.MapGet("api/orders/external/{externalOrderId}", (HttpContext c, string externalOrderId)
    => orders.LastOrDefault(o => o.ExternalOrderId == externalOrderId && o.ApplicationId == Caller(c)) is { } order ? Results.Ok(order) : Results.NotFound());
app.MapGet("api/orders", (HttpContext c, int page, int pageSize, OrderStatus? status, DateTime? fromUtc, DateTime? toUtc, string? externalOrderId)
    => Page(Enumerable.Reverse(orders).Where(o => o.ApplicationId == Caller(c)
        && (status is null || o.Status == status)
        && (fromUtc is null || o.CreatedAtUtc >= fromUtc.Value.ToUniversalTime())
        && (toUtc is null || o.CreatedAtUtc <= toUtc.Value.ToUniversalTime())
        && (externalOrderId is null || o.ExternalOrderId == externalOrderId)), page, pageSize));
app.MapPost("api/orders/{orderId:guid}/reconcile", CallersOrder);

// ---------- Card rail ----------

app.MapGet("api/payment-methods/status", (HttpContext c)
    => new CardRailStatus { Enabled = applications.GetValueOrDefault(Caller(c))?.ConnectedAccountId is not null });
app.MapPost("api/payment-methods/setup", (HttpContext c, PaymentMethodSetupRequest request) =>
{
    // The processor's hosted page is skipped: the buyer's card is saved at once.
    var session = Guid.NewGuid().ToString("N");
    var method = new SavedPaymentMethodDto
    {
        PaymentMethodRef = "pm_" + session, BuyerIdentifier = request.BuyerIdentifier,
        Brand = "test", Last4 = Random.Shared.Next(10000).ToString("D4"),
    };
    paymentMethods.Add((Caller(c), method));
    return new PaymentMethodSetupResponse { SessionId = "seti_" + session, SetupUrl = $"{BaseUrl(c)}/setup/{session}" };
});
app.MapGet("api/payment-methods", (HttpContext c, string buyerIdentifier)
    => paymentMethods.Where(m => m.ApplicationId == Caller(c) && m.Method.BuyerIdentifier == buyerIdentifier).Select(m => m.Method));
app.MapDelete("api/payment-methods/{paymentMethodRef}", (HttpContext c, string paymentMethodRef)
    => paymentMethods.RemoveAll(m => m.ApplicationId == Caller(c) && m.Method.PaymentMethodRef == paymentMethodRef) > 0 ? Results.NoContent() : Results.NotFound());
app.MapPost("api/orders/charge-saved", async (HttpContext c, ChargeSavedRequest request) =>
{
    if (!paymentMethods.Any(m => m.ApplicationId == Caller(c) && m.Method.BuyerIdentifier == request.BuyerIdentifier && m.Method.PaymentMethodRef == request.PaymentMethodRef))
        return Error(StatusCodes.Status400BadRequest, "The buyer has no saved payment method with that reference.");
    var order = await AddOrderAsync(c, request.ExternalOrderId, request.Amount, request.Currency, OrderStatus.Paid);
    return Results.Ok(new ChargeSavedResponse { OrderId = order.Id, Status = order.Status });
});

// ---------- Escrow ----------

app.MapPost("api/v1/escrow/{orderId:guid}/confirm", (HttpContext c, Guid orderId) => SettleAsync(orderId, Caller(c), OrderStatus.Released));
app.MapPost("api/v1/escrow/{orderId:guid}/refund", (HttpContext c, Guid orderId) => SettleAsync(orderId, Caller(c), OrderStatus.Refunded));
app.MapPost("api/v1/escrow/{orderId:guid}/admin/release", (Guid orderId) => SettleAsync(orderId, null, OrderStatus.Released));
app.MapPost("api/v1/escrow/{orderId:guid}/admin/refund", (Guid orderId, JsonElement body) =>
{
    var percentage = body.GetProperty("percentage").GetInt32();
    return percentage is < 1 or > 100
        ? Task.FromResult(Error(StatusCodes.Status400BadRequest, "Percentage must be from 1 to 100."))
        : SettleAsync(orderId, null, OrderStatus.Refunded);
});

// ---------- Balances and withdrawals ----------

app.MapGet("api/v1/balances/me", (HttpContext c) => Balances(id => id == Caller(c)));
app.MapGet("api/v1/balances/global", () => Balances(_ => true));
app.MapGet("api/v1/balances/application/{applicationId:guid}", (Guid applicationId) => Balances(id => id == applicationId));
app.MapGet("api/v1/balances/withdrawals", (HttpContext c)
    => withdrawals.Where(w => w.ApplicationId == Caller(c)).Select(w => w.Withdrawal));
app.MapPost("api/v1/balances/withdrawals", (HttpContext c, CreateWithdrawalRequest request) =>
{
    var available = Balances(id => id == Caller(c)).FirstOrDefault(b => b.Currency == request.Currency)?.Available ?? 0m;
    if (request.Amount > available)
        return Error(StatusCodes.Status400BadRequest, $"Withdrawal of {request.Amount} {request.Currency} exceeds the available {available}.");
    var withdrawal = new WithdrawalDto
    {
        Id = Guid.NewGuid(), Currency = request.Currency, Amount = request.Amount, Destination = request.Destination,
        Status = "Pending", RequestedAtUtc = DateTime.UtcNow,
    };
    withdrawals.Add((Caller(c), withdrawal));
    return Results.Ok(withdrawal);
});

// ---------- Merchant: its own application ----------

MapApplicationRoutes(app.MapGroup("api/v1/merchant"), c => applications.GetValueOrDefault(Caller(c)));

// ---------- Admin: applications ----------

var admin = app.MapGroup("api/v1/admin/applications");
admin.MapGet("", () => applications.Values.Select(a => a.Dto));
admin.MapGet("{applicationId:guid}", (Guid applicationId)
    => applications.TryGetValue(applicationId, out var a) ? Results.Ok(a.Dto) : Results.NotFound());
admin.MapPost("", (CreateApplicationRequest request) =>
{
    var application = new GatewayApplication(request.Name, request.WebhookUrl);
    applications[application.Dto.Id] = application;
    return application.Dto;
});
admin.MapPut("{applicationId:guid}", (Guid applicationId, UpdateApplicationRequest request) =>
{
    if (!applications.TryGetValue(applicationId, out var a)) return Results.NotFound();
    a.Dto.Name = request.Name;
    a.Dto.WebhookUrl = request.WebhookUrl;
    a.Dto.IsActive = request.IsActive;
    return Results.Ok(a.Dto);
});
admin.MapDelete("{applicationId:guid}", (Guid applicationId)
    => applications.Remove(applicationId) ? Results.NoContent() : Results.NotFound());

var one = admin.MapGroup("{applicationId:guid}");
MapApplicationRoutes(one, c => applications.GetValueOrDefault(Guid.Parse((string)c.Request.RouteValues["applicationId"]!)));
one.MapGet("webhook-secret", (Guid applicationId) => applications.TryGetValue(applicationId, out var a)
    ? Results.Ok(new WebhookSecretDto { Configured = a.WebhookSecret is not null, RotatedAtUtc = a.WebhookSecretRotatedAtUtc })
    : Results.NotFound());
one.MapPost("webhook-secret/rotate", (Guid applicationId) =>
{
    if (!applications.TryGetValue(applicationId, out var a)) return Results.NotFound();
    a.WebhookSecret = NewSecret("whsec_");
    a.WebhookSecretRotatedAtUtc = DateTime.UtcNow;
    return Results.Ok(new WebhookSecretDto { Configured = true, Secret = a.WebhookSecret, RotatedAtUtc = a.WebhookSecretRotatedAtUtc });
});
one.MapGet("webhook-deliveries", (Guid applicationId, int page, int pageSize, bool? successOnly)
    => Page(Enumerable.Reverse(deliveries).Where(d => d.ApplicationId == applicationId && (successOnly is null || d.IsSuccess == successOnly)), page, pageSize));

// ---------- Settings ----------

app.MapGet("api/v1/settings", (string? category) => settings.Values.Where(s => category is null || s.Category == category));
app.MapGet("api/v1/settings/{key}", (string key) => settings.TryGetValue(key, out var s) ? Results.Ok(s) : Results.NotFound());
app.MapPut("api/v1/settings/{key}", (string key, SystemSettingDto body) =>
{
    var dot = key.IndexOf('.');
    return settings[key] = new SystemSettingDto { Key = key, Value = body.Value, Category = dot > 0 ? key[..dot] : null, UpdatedAtUtc = DateTime.UtcNow };
});

app.Run();
