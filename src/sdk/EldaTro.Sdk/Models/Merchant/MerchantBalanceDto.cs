/*
 * Has the same three fields as the admin BalanceDto but is a separate type, used by the merchant
 * client.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Merchant;

public sealed class MerchantBalanceDto
{
    [JsonPropertyName("currency")]
    public string Currency { get; set; } = string.Empty;

    [JsonPropertyName("available")]
    public decimal Available { get; set; }

    [JsonPropertyName("pending")]
    public decimal Pending { get; set; }
}
