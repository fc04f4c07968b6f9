/*
 * Both fields are optional. The admin refund instead takes refundAddress and percentage as plain
 * arguments.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Common;

public sealed class EscrowRefundRequest
{
    [JsonPropertyName("refundAddress")]
    public string? RefundAddress { get; set; }

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }
}
