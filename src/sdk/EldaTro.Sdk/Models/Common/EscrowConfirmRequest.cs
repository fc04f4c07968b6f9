/*
 * Carries only an optional comment for the release call.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Common;

public sealed class EscrowConfirmRequest
{
    [JsonPropertyName("comment")]
    public string? Comment { get; set; }
}
