using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Admin;

public sealed class WebhookSecretDto
{
    /// <summary>
    /// Tells whether a secret exists in answers where Secret is null.
    /// </summary>
    [JsonPropertyName("configured")]
    public bool Configured { get; set; }

    /// <summary>The secret itself: sent only in the answer that rotates it.</summary>
    [JsonPropertyName("secret")]
    public string? Secret { get; set; }

    [JsonPropertyName("rotatedAtUtc")]
    public DateTime? RotatedAtUtc { get; set; }
}
