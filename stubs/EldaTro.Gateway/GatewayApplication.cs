// Stand-in for the eldatro gateway: one merchant application and its secrets, in memory.
using EldaTro.Sdk.Models.Admin;

namespace EldaTro.Gateway;

public sealed class GatewayApplication(string name, string? webhookUrl)
{
    public ApplicationDto Dto { get; } = new()
    {
        Id = Guid.NewGuid(),
        Name = name,
        WebhookUrl = webhookUrl,
        IsActive = true,
        CreatedAtUtc = DateTime.UtcNow,
    };

    public string? WebhookSecret { get; set; }

    public DateTime? WebhookSecretRotatedAtUtc { get; set; }

    public string? ConnectState { get; set; }

    public string? ConnectedAccountId { get; set; }
}
