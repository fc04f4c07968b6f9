/*
 * Describes a saved card only by brand and last four digits. PaymentMethodRef is the value that
 * ChargeSavedRequest and RemovePaymentMethodAsync take.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Card;

public sealed class SavedPaymentMethodDto
{
    [JsonPropertyName("paymentMethodRef")]
    public string PaymentMethodRef { get; set; } = string.Empty;

    [JsonPropertyName("buyerIdentifier")]
    public string BuyerIdentifier { get; set; } = string.Empty;

    [JsonPropertyName("brand")]
    public string Brand { get; set; } = string.Empty;

    [JsonPropertyName("last4")]
    public string Last4 { get; set; } = string.Empty;
}
