/*
 * Sends the new application's name and an optional webhook URL, which may be null.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Admin;

public sealed class CreateApplicationRequest
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("webhookUrl")]
    public string? WebhookUrl { get; set; }
}
