/*
 * One webhook delivery attempt as listed in an application's delivery log, with JSON names pinned
 * by attributes so they do not depend on the serializer's naming policy.
 */
using System.Text.Json.Serialization;

namespace EldaTro.Sdk.Models.Admin;

public sealed class WebhookDeliveryDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("applicationId")]
    public Guid ApplicationId { get; set; }

    /// <summary>
    /// Nullable, so an attempt without an order deserializes to null instead of an empty Guid.
    /// </summary>
    [JsonPropertyName("orderId")]
    public Guid? OrderId { get; set; }

    [JsonPropertyName("deliveryId")]
    public Guid DeliveryId { get; set; }

    [JsonPropertyName("attemptNumber")]
    public int AttemptNumber { get; set; }

    [JsonPropertyName("eventType")]
    public string EventType { get; set; } = string.Empty;

    [JsonPropertyName("webhookUrl")]
    public string WebhookUrl { get; set; } = string.Empty;

    /// <summary>
    /// Nullable, so a missing or null status deserializes to null rather than 0.
    /// </summary>
    [JsonPropertyName("httpStatusCode")]
    public int? HttpStatusCode { get; set; }

    [JsonPropertyName("responseBodyExcerpt")]
    public string? ResponseBodyExcerpt { get; set; }

    [JsonPropertyName("errorMessage")]
    public string? ErrorMessage { get; set; }

    [JsonPropertyName("durationMs")]
    public int DurationMs { get; set; }

    [JsonPropertyName("isSuccess")]
    public bool IsSuccess { get; set; }

    [JsonPropertyName("sentAtUtc")]
    public DateTime SentAtUtc { get; set; }
}
