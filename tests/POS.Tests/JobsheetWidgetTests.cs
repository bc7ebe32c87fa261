/*
 * Renders the repair estimate panel, the status badge and the jobsheet recovery notice in bUnit.
 * Their JobsheetsApiClient sends requests through ScriptedHandler and keeps pending commands in a
 * per-test temporary folder. Every request is answered from the mutable _answer field, so a test
 * reassigns it mid-run to switch the API between success and failure. The recovery test builds a
 * second client over the same folder to show that a failed publish is still there to retry.
 */
using System.Net;
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using POS.Shared.Components.Common;
using POS.Shared.Components.Shared;
using POS.Shared.Dtos;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>The repair estimate panel, the status badge and the jobsheet recovery banner.</summary>
public class JobsheetWidgetTests : IAsyncLifetime
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
    private readonly BunitContext _context = new();
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own command folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("pos-jobsheet-").FullName;
    /// <summary>
    /// The default answer for any request: a pending estimate of 1500.
    /// </summary>
    private (HttpStatusCode, string) _answer = (HttpStatusCode.OK, """{"amount":1500,"scope":"Screen replacement","decision":"Pending"}""");
    private readonly ScriptedHandler _api;

    public JobsheetWidgetTests()
    {
        // Reads _answer when each request arrives, so later assignments change the next response.
        _api = new ScriptedHandler(_ => _answer);
        // Both API clients share one factory, so every request lands in _api.Requests.
        var factory = new FakeHttpClientFactory(_api);
        var auth = new SignedInAuth(user: new AuthUserDto { UserId = 2, ClientTenantId = 1, UserType = "ClientUser" });
        var jobsheets = new JobsheetsApiClient(factory, auth, commandStore: new FileJobsheetCommandStore(_folder));
        _context.Services.AddMudServices();
        _context.JSInterop.Mode = JSRuntimeMode.Loose;
        _context.Services.AddSingleton<IClientAuthService>(auth);
        _context.Services.AddSingleton(jobsheets);
        _context.Services.AddSingleton(new CustomerLinksApiClient(factory, auth, jobsheets));
    }

    public Task InitializeAsync() => Task.CompletedTask;
    public async Task DisposeAsync() => await _context.DisposeAsync();

    [Fact]
    public void The_estimate_panel_shows_the_customer_response_and_publishes_a_new_estimate()
    {
        var panel = _context.Render<CustomerRepairEstimatePanel>(p => p.Add(x => x.JobsheetId, 12).Add(x => x.Status, "Awaiting Approval"));
        // The initial load turns the amount 1500 and the decision Pending into "Pending · Rs.
        // 1,500.00".
        panel.WaitForAssertion(() => Assert.Contains("Pending · Rs. 1,500.00", panel.Find("details").TextContent), Wait);

        panel.Find("input[type=number]").Change("1750.50");
        panel.Find("textarea").Change("Screen and battery");
        panel.FindAll("button").First(b => b.TextContent.StartsWith("Publish")).Click();

        panel.WaitForAssertion(() => Assert.StartsWith("Published.", panel.Find("p[role=status]").TextContent), Wait);
        var (request, body, _) = _api.Requests.Single(r => r.Request.StartsWith("PUT"));
        Assert.Equal("PUT /api/customer-links/estimate/12", request);
        // The amount keeps the two decimals typed into the field.
        Assert.Contains("\"Amount\":1750.50", body);
        Assert.Contains("\"Scope\":\"Screen and battery\"", body);
        // A GET after the PUT shows that the panel reloads the estimate once it is published.
        Assert.Equal("GET /api/customer-links/estimate/12", _api.Requests.Last().Request);
    }

    [Fact]
    public void An_estimate_is_offered_only_while_the_repair_awaits_approval()
    {
        var panel = _context.Render<CustomerRepairEstimatePanel>(p => p.Add(x => x.JobsheetId, 12).Add(x => x.Status, "Received"));

        // With the status Received, this hint replaces the form.
        Assert.Contains("Set the repair status to Awaiting Approval to publish an estimate.", panel.Markup);
        Assert.Empty(panel.FindAll("textarea"));
    }

    [Fact]
    public void The_status_badge_takes_the_tone_of_its_status()
    {
        var badge = _context.Render<JobsheetStatusBadge>(p => p.Add(x => x.Status, "Ready for Delivery").Add(x => x.Large, true));

        // Ready for Delivery maps to tone-ready, and Large adds the large class.
        Assert.Equal("jobsheet-status-badge tone-ready large", badge.Find("span").ClassName);
        Assert.Equal("Ready for Delivery", badge.Find("span span").TextContent);
    }

    [Fact]
    public async Task A_publish_the_api_did_not_take_stays_saved_and_the_recovery_notice_retries_it()
    {
        var panel = _context.Render<CustomerRepairEstimatePanel>(p => p.Add(x => x.JobsheetId, 12).Add(x => x.Status, "Awaiting Approval"));
        panel.WaitForAssertion(() => Assert.Contains("Pending", panel.Find("details").TextContent), Wait);
        // Switched after the initial load so that only the publish meets the 503; its message is
        // shown as the status.
        _answer = (HttpStatusCode.ServiceUnavailable, """{"message":"The outlet hub is busy."}""");
        panel.Find("input[type=number]").Change("900");
        panel.FindAll("button").First(b => b.TextContent.StartsWith("Publish")).Click();
        panel.WaitForAssertion(() => Assert.Equal("The outlet hub is busy.", panel.Find("p[role=status]").TextContent), Wait);

        // A new store on the same folder stands for the app started again.
        var restarted = new JobsheetsApiClient(new FakeHttpClientFactory(_api), _context.Services.GetRequiredService<IClientAuthService>(), commandStore: new FileJobsheetCommandStore(_folder));
        // A separate render context holds only the restarted client, as a newly started app would.
        await using var app = new BunitContext();
        app.Services.AddMudServices();
        app.JSInterop.Mode = JSRuntimeMode.Loose;
        app.Services.AddSingleton(_context.Services.GetRequiredService<IClientAuthService>());
        app.Services.AddSingleton(restarted);
        var notice = app.Render<JobsheetRecoveryNotice>();
        notice.WaitForAssertion(() => Assert.Contains("A jobsheet request saved on this device needs confirmation.", notice.Markup), Wait);
        // The retry gets 204 No Content, which counts as success.
        _answer = (HttpStatusCode.NoContent, "");
        notice.Find("button").Click();

        // After a successful retry, the notice navigates to the jobsheets list.
        notice.WaitForAssertion(() => Assert.EndsWith("/jobsheets", app.Services.GetRequiredService<NavigationManager>().Uri), Wait);
        var retried = _api.Requests.Last();
        Assert.Equal("PUT /api/customer-links/estimate/12", retried.Request);
        // The retried PUT carries the amount 900 saved from the failed publish.
        Assert.Contains("\"Amount\":900", retried.Body);
        // Nothing remains pending once the retry succeeds.
        Assert.Null(await restarted.GetPendingAsync());
    }
}

/// <summary>Answers each request through the given function and records "METHOD path?query", body and headers of every request.</summary>
public sealed class ScriptedHandler(Func<string, (HttpStatusCode Status, string Json)> answer) : HttpMessageHandler
{
    /// <summary>
    /// Requests are kept in arrival order, so Last is the most recent.
    /// </summary>
    public List<(string Request, string Body, System.Net.Http.Headers.HttpRequestHeaders Headers)> Requests { get; } = [];

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The same line is recorded and passed to the answer function.
        var line = $"{request.Method} {request.RequestUri!.PathAndQuery}";
        Requests.Add((line, request.Content is null ? "" : await request.Content.ReadAsStringAsync(cancellationToken), request.Headers));
        var (status, json) = answer(line);
        // Even an empty body is sent as JSON content.
        return new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
    }
}
