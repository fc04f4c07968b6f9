/*
 * Returns a session id and the setup URL. Both default to empty strings.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Card;

public sealed class PaymentMethodSetupResponse
{
    [JsonPropertyName("sessionId")]
    public string SessionId { get; set; } = string.Empty;

    [JsonPropertyName("setupUrl")]
    public string SetupUrl { get; set; } = string.Empty;
}
