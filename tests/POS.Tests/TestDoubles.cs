/*
 * Test doubles let services run without a network or real session. FakeHttpClientFactory hands
 * every client the same handler, so a test can read FakeHandler.LastRequest after a call.
 * SignedInAuth supplies a fixed token and user, while UnreadableSessionAuth fails when the user is
 * read.
 */
using System.Net;
using System.Text;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Tests;

/// <summary>Answers every request with the given status and JSON body, and keeps the last request.</summary>
public sealed class FakeHandler(HttpStatusCode status, string json) : HttpMessageHandler
{
    /// <summary>
    /// Overwritten on each send, so only the latest request is kept; null until the first send.
    /// </summary>
    public HttpRequestMessage? LastRequest { get; private set; }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        LastRequest = request;
        // A new response is built per call, always with the status and body fixed at construction.
        return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
    }
}

public sealed class FakeHttpClientFactory(HttpMessageHandler handler, string baseAddress = "http://pos.test/") : IHttpClientFactory
{
    /// <summary>
    /// Passing false for disposeHandler means disposing a client leaves the shared handler usable
    /// for later clients and for inspection.
    /// </summary>
    public HttpClient CreateClient(string name) => new(handler, false) { BaseAddress = new Uri(baseAddress) };
}

public sealed class SignedInAuth(string token = "session-token", AuthUserDto? user = null) : IClientAuthService
{
    /// <summary>
    /// Empty accessors drop subscribers, so the event never fires.
    /// </summary>
    public event Action? SessionChanged { add { } remove { } }
    public ClientSessionStatusDto SessionStatus { get; } = new();
    /// <summary>
    /// User defaults to null, so unless one is given the current user is absent even though a token
    /// is returned.
    /// </summary>
    public Task<AuthUserDto?> GetCurrentUserAsync() => Task.FromResult(user);
    public Task<string?> GetSessionTokenAsync() => Task.FromResult<string?>(token);
    public Task<LoginResultDto?> LoginAsync(LoginRequestDto request) => throw new NotSupportedException();
    public Task RevalidateAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
    public Task LogoutAsync() => Task.CompletedTask;
}

/// <summary>Keeps the addresses the panel asks to open instead of opening a browser.</summary>
public sealed class RecordingPortalLauncher : ISubscriptionPortalLauncher
{
    public List<string> Opened { get; } = [];
    public Task OpenAsync(string portalUrl) { Opened.Add(portalUrl); return Task.CompletedTask; }
}

/// <summary>A session store that cannot be read: every call for the current user throws.</summary>
public sealed class UnreadableSessionAuth : IClientAuthService
{
    public event Action? SessionChanged { add { } remove { } }
    public ClientSessionStatusDto SessionStatus { get; } = new();
    public Task<AuthUserDto?> GetCurrentUserAsync() => throw new IOException("The session store cannot be read.");
    /// <summary>
    /// No token is returned, and reading the user throws.
    /// </summary>
    public Task<string?> GetSessionTokenAsync() => Task.FromResult<string?>(null);
    public Task<LoginResultDto?> LoginAsync(LoginRequestDto request) => throw new NotSupportedException();
    public Task RevalidateAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
    public Task LogoutAsync() => Task.CompletedTask;
}
