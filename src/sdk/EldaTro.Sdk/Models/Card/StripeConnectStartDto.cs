/*
 * Returns the onboarding URL and a State, the same field that StripeConnectCompleteRequest sends.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Card;

public sealed class StripeConnectStartDto
{
    [JsonPropertyName("onboardingUrl")]
    public string OnboardingUrl { get; set; } = string.Empty;

    [JsonPropertyName("state")]
    public string State { get; set; } = string.Empty;
}
