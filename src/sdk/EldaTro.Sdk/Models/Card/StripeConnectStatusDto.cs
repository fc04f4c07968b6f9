/*
 * Reports whether an account is connected. AccountId is nullable.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Card;

public sealed class StripeConnectStatusDto
{
    [JsonPropertyName("connected")]
    public bool Connected { get; set; }

    [JsonPropertyName("accountId")]
    public string? AccountId { get; set; }
}
