/*
 * Settings object for the SDK; SectionName names its configuration section, with a 30-second
 * timeout and Enabled on by default.
 */
namespace EldaTro.Sdk.Configuration;

public sealed class EldaTroSdkOptions
{
    public const string SectionName = "EldaTro";

    public EldaTroClientMode Mode { get; set; }

    public string BaseAddress { get; set; } = "https://payments.example";

    public string? ApiKey { get; set; }

    public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

    public bool Enabled { get; set; } = true;
}
