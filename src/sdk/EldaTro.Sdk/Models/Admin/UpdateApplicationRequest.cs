/*
 * Sends every editable field at once. IsActive defaults to false, so a request that leaves it
 * unset sends false.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Admin;

public sealed class UpdateApplicationRequest
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("webhookUrl")]
    public string? WebhookUrl { get; set; }

    [JsonPropertyName("isActive")]
    public bool IsActive { get; set; }
}
