/*
 * Fakes HTTP for tests: each send gets the supplied function's response at once, with no network,
 * and is counted in Requests.
 */
namespace EldaTro.Sdk.Tests;

/// <summary>Answers every request with <paramref name="answer"/>, counting them.</summary>
public sealed class StubHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) : HttpMessageHandler
{
    public int Requests { get; private set; }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        // Counted before the function runs, so a request still counts if it throws.
        Requests++;
        return Task.FromResult(answer(request));
    }
}
