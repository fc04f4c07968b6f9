/*
 * Walks the card rail for one new application. Cards stay disabled until Stripe Connect is
 * completed through the merchant client. After that, a setup session saves a method for a buyer,
 * the method is charged and reconciled, and it is then removed.
 */
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Card;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Tests;

public sealed class EldaTroCardClientTests(GatewayFixture gateway) : IClassFixture<GatewayFixture>
{
    [Fact]
    public async Task SavesChargesReconcilesAndRemovesCards()
    {
        var apiKey = (await gateway.NewApplicationAsync()).ApiKey;
        var card = gateway.Resolve<IEldaTroCardClient>(apiKey);
        var merchant = gateway.Resolve<IEldaTroMerchantClient>(apiKey);
        Assert.False((await card.GetCardRailStatusAsync()).Enabled);
        var state = (await merchant.StartStripeConnectAsync()).State;
        await merchant.CompleteStripeConnectAsync(new StripeConnectCompleteRequest { Code = "c", State = state });
        Assert.True((await card.GetCardRailStatusAsync()).Enabled);

        var setup = await card.CreateSetupSessionAsync(new PaymentMethodSetupRequest { BuyerIdentifier = "alice" });
        // The setup session for "alice" leaves exactly one saved method, visible only under that
        // buyer.
        var method = Assert.Single(await card.ListPaymentMethodsAsync("alice"));
        Assert.Empty(await card.ListPaymentMethodsAsync("bob"));
        Assert.False(string.IsNullOrEmpty(setup.SetupUrl));

        var charged = await card.ChargeSavedAsync(new ChargeSavedRequest
        {
            ExternalOrderId = "card-1", Amount = 9m, Currency = "USD", BuyerIdentifier = "alice", PaymentMethodRef = method.PaymentMethodRef,
        });
        // Reconciling the charged order reads back the same Paid order.
        var reconciled = await card.ReconcileOrderAsync(charged.OrderId);
        Assert.Equal(OrderStatus.Paid, charged.Status);
        Assert.Equal(("card-1", OrderStatus.Paid), (reconciled.ExternalOrderId, reconciled.Status));

        Assert.True(await card.RemovePaymentMethodAsync(method.PaymentMethodRef));
        // Removing an already removed method returns false instead of throwing.
        Assert.False(await card.RemovePaymentMethodAsync(method.PaymentMethodRef));
    }
}
