/*
 * Tests the merchant client, which acts only for its own key's application. The tests cover order
 * lookup and paged listing, balances and withdrawal limits, escrow, the merchant's own API keys,
 * and Stripe Connect. Each test except the escrow one uses a fresh application, so counts and
 * balances start empty.
 */
#pragma warning disable CS0618 // the custodial surfaces are parked, not gone
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Admin;
using EldaTro.Sdk.Models.Card;
using EldaTro.Sdk.Models.Common;
using EldaTro.Sdk.Models.Merchant;

namespace EldaTro.Sdk.Tests;

public sealed class EldaTroMerchantClientTests(GatewayFixture gateway) : IClassFixture<GatewayFixture>
{
    [Fact]
    public async Task CreatesGetsAndListsOrders()
    {
        var merchant = gateway.Resolve<IEldaTroMerchantClient>((await gateway.NewApplicationAsync()).ApiKey);
        var first = await merchant.CreateOrderAsync(new CreateOrderRequest { ExternalOrderId = "m-1", Amount = 5m, Currency = "USD" });
        var second = await merchant.CreateOrderAsync(new CreateOrderRequest { ExternalOrderId = "m-2", Amount = 7m, Currency = "USD" });

        Assert.Equal(5m, (await merchant.GetOrderAsync(first.Id))!.Amount);
        Assert.Equal(second.Id, (await merchant.GetOrderByExternalIdAsync("m-2"))!.Id);
        // An unknown id or external id reads back as null, not as an exception.
        Assert.Null(await merchant.GetOrderAsync(Guid.NewGuid()));
        Assert.Null(await merchant.GetOrderByExternalIdAsync("unknown"));

        // Both Pending orders match. TotalCount counts all matches, not just this page, and page 2
        // of size 1 holds the first order, so the newest are listed first.
        var page = await merchant.ListOrdersAsync(new ListOrdersQuery { Page = 2, PageSize = 1, Status = OrderStatus.Pending });
        Assert.Equal((2, first.Id), (page.TotalCount, Assert.Single(page.Items).Id));
        Assert.Equal(second.Id, Assert.Single((await merchant.ListOrdersAsync(new ListOrdersQuery { ExternalOrderId = "m-2" })).Items).Id);
        // Neither order has been paid, so filtering on Paid gives nothing.
        Assert.Empty((await merchant.ListOrdersAsync(new ListOrdersQuery { Status = OrderStatus.Paid })).Items);
    }

    [Fact]
    public async Task BalancesFollowOrdersAndBoundWithdrawals()
    {
        var apiKey = (await gateway.NewApplicationAsync()).ApiKey;
        var merchant = gateway.Resolve<IEldaTroMerchantClient>(apiKey);
        var released = await gateway.PaidOrderAsync(apiKey, 30m);
        await gateway.PaidOrderAsync(apiKey, 70m);
        // The released 30 becomes available while the other 70 stays pending.
        await merchant.ReleaseEscrowAsync(released, new EscrowConfirmRequest());

        var balance = Assert.Single(await merchant.GetMyBalancesAsync());
        Assert.Equal(("USD", 30m, 70m), (balance.Currency, balance.Available, balance.Pending));

        // Asking for 31 against 30 available is refused with status 400.
        var refused = await Assert.ThrowsAsync<EldaTroException>(() => merchant.RequestWithdrawalAsync(
            new CreateWithdrawalRequest { Currency = "USD", Amount = 31m, Destination = "bank" }));
        var withdrawal = await merchant.RequestWithdrawalAsync(new CreateWithdrawalRequest { Currency = "USD", Amount = 20m, Destination = "bank" });
        Assert.Equal(400, refused.StatusCode);
        Assert.Equal(withdrawal.Id, Assert.Single(await merchant.ListWithdrawalsAsync()).Id);
        // After the 20 withdrawal, 30 − 20 = 10 remains available.
        Assert.Equal(10m, (await merchant.GetMyBalancesAsync())[0].Available);
    }

    [Fact]
    public async Task ReleasesAndRefundsEscrow()
    {
        // Uses the default key, so these orders belong to the shared default application.
        var merchant = gateway.Resolve<IEldaTroMerchantClient>();
        var released = await gateway.PaidOrderAsync(GatewayFixture.DefaultKey, 10m);
        var refunded = await gateway.PaidOrderAsync(GatewayFixture.DefaultKey, 10m);

        Assert.True((await merchant.ReleaseEscrowAsync(released, new EscrowConfirmRequest())).Success);
        Assert.True((await merchant.RefundEscrowAsync(refunded, new EscrowRefundRequest())).Success);
        Assert.Equal(OrderStatus.Released, (await merchant.GetOrderAsync(released))!.Status);
        Assert.Equal(OrderStatus.Refunded, (await merchant.GetOrderAsync(refunded))!.Status);
        // A refunded order can no longer be released; the call reports failure instead of
        // throwing.
        Assert.False((await merchant.ReleaseEscrowAsync(refunded, new EscrowConfirmRequest())).Success);
    }

    [Fact]
    public async Task CreatesListsAndRevokesItsKeys()
    {
        var merchant = gateway.Resolve<IEldaTroMerchantClient>((await gateway.NewApplicationAsync()).ApiKey);

        var created = await merchant.CreateMyKeyAsync(new CreateApiKeyRequest { Name = "ci" });
        // The full key is only returned at creation.
        var withNewKey = gateway.Resolve<IEldaTroMerchantClient>(created.Key!);
        // Two keys: the one NewApplicationAsync made and "ci"; the new key already works.
        Assert.Equal(2, (await withNewKey.ListMyKeysAsync()).Count);
        // Listed keys never include the secret itself.
        Assert.All(await merchant.ListMyKeysAsync(), k => Assert.Null(k.Key));

        await merchant.RevokeMyKeyAsync(created.Id);
        // Once revoked, the key is refused with 401.
        var refused = await Assert.ThrowsAsync<EldaTroException>(() => withNewKey.ListMyKeysAsync());
        Assert.Equal(401, refused.StatusCode);
        Assert.NotNull((await merchant.ListMyKeysAsync()).Single(k => k.Id == created.Id).RevokedAtUtc);
    }

    [Fact]
    public async Task ConnectsAndDisconnectsStripe()
    {
        var merchant = gateway.Resolve<IEldaTroMerchantClient>((await gateway.NewApplicationAsync()).ApiKey);

        var start = await merchant.StartStripeConnectAsync();
        await Assert.ThrowsAsync<EldaTroException>(() => merchant.CompleteStripeConnectAsync(new StripeConnectCompleteRequest { Code = "c", State = "wrong" }));
        var completed = await merchant.CompleteStripeConnectAsync(new StripeConnectCompleteRequest { Code = "c", State = start.State });

        // The onboarding URL carries the state that the completion call must echo back.
        Assert.Contains(start.State, start.OnboardingUrl);
        Assert.True(completed.Connected);
        Assert.Equal(completed.AccountId, (await merchant.GetStripeConnectStatusAsync()).AccountId);
        Assert.False((await merchant.DisconnectStripeAsync()).Connected);
        Assert.False((await merchant.GetStripeConnectStatusAsync()).Connected);
    }
}
