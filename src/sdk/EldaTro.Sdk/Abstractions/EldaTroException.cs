namespace EldaTro.Sdk.Abstractions;

/// <summary>Raised when the eldatro gateway cannot be reached, refuses a call or is not configured.</summary>
public sealed class EldaTroException : Exception
{
    public EldaTroException(string message) : base(message) { }

    public EldaTroException(string message, Exception innerException) : base(message, innerException) { }

    /// <summary>
    /// For a gateway that answered with an error. The other two constructors leave StatusCode null.
    /// </summary>
    public EldaTroException(string message, int statusCode) : base(message) => StatusCode = statusCode;

    /// <summary>The gateway's HTTP status code, when it answered.</summary>
    public int? StatusCode { get; }
}
