/*
 * Carries a single flag, which stays false when the field is absent.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Card;

public sealed class CardRailStatus
{
    [JsonPropertyName("enabled")]
    public bool Enabled { get; set; }
}
