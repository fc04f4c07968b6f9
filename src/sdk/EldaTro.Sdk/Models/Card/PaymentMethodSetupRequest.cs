/*
 * Names the buyer whose card is to be saved. ReturnUrl may be null.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Card;

public sealed class PaymentMethodSetupRequest
{
    [JsonPropertyName("buyerIdentifier")]
    public string BuyerIdentifier { get; set; } = string.Empty;

    [JsonPropertyName("returnUrl")]
    public string? ReturnUrl { get; set; }
}
