/*
 * Maps an application's JSON. WebhookUrl is the only nullable member, and IsActive stays false
 * when the field is absent.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Admin;

public sealed class ApplicationDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("webhookUrl")]
    public string? WebhookUrl { get; set; }

    [JsonPropertyName("isActive")]
    public bool IsActive { get; set; }

    [JsonPropertyName("createdAtUtc")]
    public DateTime CreatedAtUtc { get; set; }
}
