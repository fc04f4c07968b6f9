/*
 * Reports an escrow call's outcome as Success, with ErrorMessage and ProcessedAt both nullable.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Common;

public sealed class EscrowOperationResult
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonPropertyName("errorMessage")]
    public string? ErrorMessage { get; set; }

    [JsonPropertyName("processedAt")]
    public DateTime? ProcessedAt { get; set; }
}
