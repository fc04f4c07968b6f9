/*
 * Tests the basic client on orders and escrow. Created orders read back as Pending. Release and
 * refund act on Paid orders and change their status. Escrow failures come back as unsuccessful
 * results that carry the gateway's status code. When the gateway can't be reached, creating an
 * order throws, while escrow calls return a failure result.
 */
using EldaTro.Sdk.Abstractions;
using EldaTro.Sdk.Models.Common;

namespace EldaTro.Sdk.Tests;

public sealed class EldaTroClientTests(GatewayFixture gateway) : IClassFixture<GatewayFixture>
{
    /// <summary>
    /// A fresh external id on each call keeps orders apart, since all tests share one server.
    /// </summary>
    private static CreateOrderRequest NewOrder() => new() { ExternalOrderId = Guid.NewGuid().ToString("N"), Amount = 12.5m, Currency = "EUR" };

    [Fact]
    public async Task CreatesAnOrderAndReadsItsStatusBack()
    {
        var client = gateway.Resolve<IEldaTroClient>();
        var request = NewOrder();

        var created = await client.CreateOrderAsync(request);
        var read = await client.GetOrderAsync(created.Id);

        Assert.Equal(OrderStatus.Pending, created.Status);
        // The payment URL is built on the configured base address.
        Assert.StartsWith("http://localhost/", created.PaymentUrl);
        Assert.Equal((request.ExternalOrderId, 12.5m, "EUR", OrderStatus.Pending), (read.ExternalOrderId, read.Amount, read.Currency, read.Status));
    }

    [Fact]
    public async Task ReleasesAndRefundsPaidOrdersAndReportsAFailedEscrow()
    {
        var client = gateway.Resolve<IEldaTroClient>();
        var released = await gateway.PaidOrderAsync(GatewayFixture.DefaultKey, 10m);
        var refunded = await gateway.PaidOrderAsync(GatewayFixture.DefaultKey, 10m);

        Assert.True((await client.ReleaseEscrowAsync(released, new EscrowConfirmRequest())).Success);
        Assert.True((await client.RefundEscrowAsync(refunded, new EscrowRefundRequest { Reason = "returned" })).Success);
        Assert.Equal(OrderStatus.Released, (await client.GetOrderAsync(released)).Status);
        Assert.Equal(OrderStatus.Refunded, (await client.GetOrderAsync(refunded)).Status);

        // Refunding an already released order fails without throwing, and the message carries the
        // 409 status and the order's current state.
        var failed = await client.RefundEscrowAsync(released, new EscrowRefundRequest());
        Assert.False(failed.Success);
        Assert.Contains("409", failed.ErrorMessage);
        Assert.Contains("is Released", failed.ErrorMessage);
    }

    [Fact]
    public async Task AnUnreachableGatewayThrowsOnCreateAndFailsEscrow()
    {
        // No handler is passed, so the client really tries this address and the connection fails.
        var client = GatewayFixture.Resolve<IEldaTroClient>(new() { ["EldaTro:BaseAddress"] = "http://127.0.0.1:9/", ["EldaTro:ApiKey"] = "k" }, null);

        var thrown = await Assert.ThrowsAsync<EldaTroException>(() => client.CreateOrderAsync(NewOrder()));
        var escrow = await client.ReleaseEscrowAsync(Guid.NewGuid(), new EscrowConfirmRequest());

        // Create wraps the transport error in EldaTroException, while the escrow call above only
        // returns Success false.
        Assert.IsType<HttpRequestException>(thrown.InnerException);
        Assert.False(escrow.Success);
    }
}
