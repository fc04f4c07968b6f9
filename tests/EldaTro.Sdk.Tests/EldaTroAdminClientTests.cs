/*
 * Drives the admin client against the in-process gateway through applications, API keys, balances,
 * webhook secrets and delivery logs, settings, escrow actions and Stripe Connect. All tests in the
 * class share one fixture and server. Most tests create their own application through
 * NewApplicationAsync, or measure shared totals before changing them, so earlier tests don't
 * disturb the asserts. Paid orders come from PaidOrderAsync, which charges a saved card and
 * returns the order id.
 */
#pragma warning disable CS0618 // the custodial surfaces are parked, not gone
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Admin;
using EldaTro.Sdk.Models.Card;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Tests;

public sealed class EldaTroAdminClientTests(GatewayFixture gateway) : IClassFixture<GatewayFixture>
{
    /// <summary>
    /// Resolved with the fixture's default key against the in-process server, so admin calls need
    /// no application of their own.
    /// </summary>
    private readonly IEldaTroAdminClient _admin = gateway.Resolve<IEldaTroAdminClient>();

    [Fact]
    public async Task ManagesApplications()
    {
        var created = await _admin.CreateApplicationAsync(new CreateApplicationRequest { Name = "shop", WebhookUrl = "http://hooks.ok/" });
        var updated = await _admin.UpdateApplicationAsync(created.Id, new UpdateApplicationRequest { Name = "shop 2", IsActive = false });

        Assert.Contains(await _admin.ListApplicationsAsync(), a => a.Id == created.Id);
        // The update request leaves WebhookUrl out, and the test expects null, so an update
        // replaces omitted fields instead of keeping them.
        Assert.Equal(("shop 2", null, false), (updated.Name, updated.WebhookUrl, updated.IsActive));
        Assert.Equal("shop 2", (await _admin.GetApplicationAsync(created.Id))!.Name);

        await _admin.DeleteApplicationAsync(created.Id);
        // A deleted or unknown application reads back as null, not as an exception.
        Assert.Null(await _admin.GetApplicationAsync(created.Id));
    }

    [Fact]
    public async Task ManagesApiKeysAndReadsBalances()
    {
        var (applicationId, apiKey) = await gateway.NewApplicationAsync();
        var created = await _admin.CreateApiKeyAsync(applicationId, new CreateApiKeyRequest { Name = "second" });
        await _admin.RevokeApiKeyAsync(applicationId, created.Id);
        var keys = await _admin.ListApiKeysAsync(applicationId);
        // Two keys: the one NewApplicationAsync made plus "second"; a revoked key stays listed and
        // only gains RevokedAtUtc.
        Assert.Equal(2, keys.Count);
        Assert.NotNull(keys.Single(k => k.Id == created.Id).RevokedAtUtc);
        // Only the key's prefix is listed, and the full key returned at creation must begin with
        // it.
        Assert.StartsWith(keys.Single(k => k.Id != created.Id).Prefix, apiKey);

        // Read first because other tests may already have left GBP pending; a missing GBP row
        // counts as 0.
        var globalBefore = (await _admin.GetGlobalBalancesAsync()).SingleOrDefault(b => b.Currency == "GBP")?.Pending ?? 0m;
        await gateway.PaidOrderAsync(apiKey, 4m, "GBP");
        // This order belongs to the default key's application, so it adds to the global total but
        // not to this application's.
        await gateway.PaidOrderAsync(GatewayFixture.DefaultKey, 6m, "GBP");
        Assert.Equal(4m, Assert.Single(await _admin.GetApplicationBalancesAsync(applicationId)).Pending);
        // Global rises by 4 + 6 = 10 over the earlier reading.
        Assert.Equal(globalBefore + 10m, (await _admin.GetGlobalBalancesAsync()).Single(b => b.Currency == "GBP").Pending);
    }

    [Fact]
    public async Task RotatesTheWebhookSecretAndLogsDeliveries()
    {
        var (applicationId, apiKey) = await gateway.NewApplicationAsync("http://hooks.ok/events");
        // A new application starts with no webhook secret.
        Assert.False((await _admin.GetWebhookSecretStatusAsync(applicationId)).Configured);
        var rotated = await _admin.RotateWebhookSecretAsync(applicationId);
        var status = await _admin.GetWebhookSecretStatusAsync(applicationId);
        Assert.False(string.IsNullOrEmpty(rotated.Secret));
        // The status call reports that a secret exists and when it was rotated, but returns Secret
        // as null; only the rotate call shows it.
        Assert.Equal((true, null, rotated.RotatedAtUtc), (status.Configured, status.Secret, status.RotatedAtUtc));

        // Paid while the webhook points at hooks.ok, so this delivery gets 200.
        var orderId = await gateway.PaidOrderAsync(apiKey, 1m);
        // Moving the webhook to another host makes the next delivery get 500.
        await _admin.UpdateApplicationAsync(applicationId, new UpdateApplicationRequest { Name = "test", WebhookUrl = "http://hooks.down/", IsActive = true });
        await _admin.AdminReleaseEscrowAsync(orderId, "done");

        var all = await _admin.ListWebhookDeliveriesAsync(applicationId);
        // Deliveries are listed newest first, so the failed release event leads.
        Assert.Equal(["order.released", "order.paid"], all.Items.Select(d => d.EventType));
        Assert.Equal((500, false), (all.Items[0].HttpStatusCode, all.Items[0].IsSuccess));
        var succeeded = await _admin.ListWebhookDeliveriesAsync(applicationId, successOnly: true);
        Assert.Equal(("order.paid", 200, orderId), (Assert.Single(succeeded.Items).EventType, succeeded.Items[0].HttpStatusCode, succeeded.Items[0].OrderId));
        // With one item per page, page 2 holds the older paid event.
        Assert.Equal("order.paid", Assert.Single((await _admin.ListWebhookDeliveriesAsync(applicationId, page: 2, pageSize: 1)).Items).EventType);
    }

    [Fact]
    public async Task UpsertsGetsAndListsSettings()
    {
        await _admin.UpsertSettingAsync("fees.card", "2.9");
        // Upserting an existing key overwrites it, so "fees.card" is stored once with value 3.1.
        var updated = await _admin.UpsertSettingAsync("fees.card", "3.1");
        await _admin.UpsertSettingAsync("limits.daily", "1000");

        Assert.Equal(("fees", "3.1"), (updated.Category, (await _admin.GetSettingAsync("fees.card"))!.Value));
        Assert.Null(await _admin.GetSettingAsync("fees.unknown"));
        Assert.Equal("fees.card", Assert.Single(await _admin.ListSettingsAsync("fees")).Key);
        // Two settings, not three, because the repeated upsert did not add a row.
        Assert.Equal(2, (await _admin.ListSettingsAsync()).Count);
    }

    [Fact]
    public async Task ReleasesAndRefundsAnyApplicationsEscrow()
    {
        var apiKey = (await gateway.NewApplicationAsync()).ApiKey;
        var released = await gateway.PaidOrderAsync(apiKey, 3m);
        var refunded = await gateway.PaidOrderAsync(apiKey, 3m);

        Assert.True((await _admin.AdminReleaseEscrowAsync(released, "delivered")).Success);
        // The third argument is refused at 101 and at 0 here and accepted at 50.
        Assert.False((await _admin.AdminRefundEscrowAsync(refunded, "addr", 101, "too much")).Success);
        Assert.False((await _admin.AdminRefundEscrowAsync(refunded, "addr", 0, "too little")).Success);
        Assert.True((await _admin.AdminRefundEscrowAsync(refunded, "addr", 50, "half")).Success);

        // The admin acts across applications; the result is read back through the owning
        // application's merchant client.
        var merchant = gateway.Resolve<IEldaTroMerchantClient>(apiKey);
        Assert.Equal(OrderStatus.Released, (await merchant.GetOrderAsync(released))!.Status);
        Assert.Equal(OrderStatus.Refunded, (await merchant.GetOrderAsync(refunded))!.Status);
    }

    [Fact]
    public async Task ConnectsStripeForAnApplication()
    {
        var applicationId = (await gateway.NewApplicationAsync()).ApplicationId;

        var start = await _admin.StartStripeConnectAsync(applicationId);
        // A state that doesn't match the one from StartStripeConnectAsync is refused with an
        // exception.
        await Assert.ThrowsAsync<EldaTroException>(() => _admin.CompleteStripeConnectAsync(applicationId, new StripeConnectCompleteRequest { Code = "c", State = "wrong" }));
        var completed = await _admin.CompleteStripeConnectAsync(applicationId, new StripeConnectCompleteRequest { Code = "c", State = start.State });

        Assert.True(completed.Connected);
        Assert.True((await _admin.GetStripeConnectStatusAsync(applicationId)).Connected);
        Assert.False((await _admin.DisconnectStripeAsync(applicationId)).Connected);
        Assert.False((await _admin.GetStripeConnectStatusAsync(applicationId)).Connected);
    }
}
