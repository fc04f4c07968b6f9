/*
 * Names the order, amount and currency to charge. It picks the saved card by BuyerIdentifier and
 * PaymentMethodRef, as given in SavedPaymentMethodDto. Every string defaults to empty.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Card;

public sealed class ChargeSavedRequest
{
    [JsonPropertyName("externalOrderId")]
    public string ExternalOrderId { get; set; } = string.Empty;

    [JsonPropertyName("amount")]
    public decimal Amount { get; set; }

    [JsonPropertyName("currency")]
    public string Currency { get; set; } = string.Empty;

    [JsonPropertyName("buyerIdentifier")]
    public string BuyerIdentifier { get; set; } = string.Empty;

    [JsonPropertyName("paymentMethodRef")]
    public string PaymentMethodRef { get; set; } = string.Empty;
}
