/*
 * AddEldaTroSdk sends X-Api-Key only in ApiKey mode with a non-blank key.
 */
namespace EldaTro.Sdk.Configuration;

public enum EldaTroClientMode
{
    ApiKey,
    PassportBearer,
}
