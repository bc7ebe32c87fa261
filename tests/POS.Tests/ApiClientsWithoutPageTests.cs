/*
 * Drives API clients through one ScriptedHandler that answers every request with the status and
 * JSON last set by Answer. It records each request line, body and headers, so Sent and Body check
 * the latest call. Each test sets an answer, calls a client, then asserts the route, body, headers
 * and how the client reads the answer. Because the answer is read when a request is handled,
 * Answer must come before the call it scripts. The last class starts the program and checks that
 * these clients and services resolve from its container.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using POS.Shared.Dtos;
using POS.Shared.Exceptions;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>The API clients no page of this code base opens: their routes, bodies and how they read answers.</summary>
public class ApiClientsWithoutPageTests
{
    /// <summary>
    /// Starts as OK with an empty object, so a call made before any Answer still succeeds.
    /// </summary>
    private (HttpStatusCode Status, string Json) _answer = (HttpStatusCode.OK, "{}");
    private readonly ScriptedHandler _api;
    private readonly FakeHttpClientFactory _factory;
    /// <summary>
    /// Token "abc" is the value expected in "Bearer abc" wherever a client sends the staff session.
    /// </summary>
    private readonly SignedInAuth _auth = new("abc", new AuthUserDto { UserId = 2, ClientTenantId = 1, UserType = "ClientUser" });

    public ApiClientsWithoutPageTests()
    {
        // The lambda reads _answer on each request, so a later Answer changes only the calls after
        // it.
        _api = new ScriptedHandler(_ => _answer);
        _factory = new FakeHttpClientFactory(_api);
    }

    /// <summary>
    /// Last() throws on an empty sequence, so Sent and Body must follow at least one call.
    /// </summary>
    private string Sent => _api.Requests.Last().Request;
    private string Body => _api.Requests.Last().Body;
    private void Answer(HttpStatusCode status, string json) => _answer = (status, json);

    [Fact]
    public async Task Table_orders_address_tables_by_code_and_send_the_outlet_only_when_it_is_set()
    {
        var client = new TableOrdersApiClient(_factory, _auth);
        Answer(HttpStatusCode.OK, """{"token":"K-12"}""");
        Assert.Equal("K-12", (await client.GetNextKotTokenAsync(3)).Data);
        Assert.Equal("POST /api/table-orders/kot-token/3", Sent);

        // The status is trimmed and placed after take in the query.
        await client.GetExternalOrdersAsync(" ready ", 50);
        Assert.Equal("GET /api/table-orders/external?take=50&status=ready", Sent);
        // The table code is escaped into the path ("T 1" becomes "T%201"), and an outlet of 0 adds
        // no query.
        await client.OpenAsync("T 1", 0);
        Assert.Equal("POST /api/table-orders/T%201/open", Sent);
        await client.SaveAsync("T1", new UpsertTableOrderDto { ServiceMode = "Dine In" }, outletId: 2);
        Assert.Equal("PUT /api/table-orders/T1?outletId=2", Sent);
        Assert.Contains("\"serviceMode\":\"Dine In\"", Body);

        // A 409 with a message gives that message together with the client's own title, "Table
        // close".
        Answer(HttpStatusCode.Conflict, """{"message":"Table T1 has unpaid items."}""");
        var closed = await client.CloseAsync("T1");
        Assert.Equal(("Table T1 has unpaid items.", "Table close"), (closed.ErrorMessage, closed.ErrorTitle));
    }

    [Fact]
    public async Task Goods_receipts_send_their_filter_in_the_query_and_the_expected_version_on_approval()
    {
        var client = new GrnApiClient(_factory, _auth);
        Answer(HttpStatusCode.OK, "[]");
        // Spaces, the ampersand and the date's colons are percent-encoded, and the filter keys
        // appear in the order status, search, take, outletId, fromDate.
        await client.GetGrnsAsync(new GrnFilterDto { Status = "Pending", Search = "milk & eggs", Take = 20, OutletId = 1, FromDate = new DateTime(2026, 1, 2, 0, 0, 0, DateTimeKind.Utc) });
        Assert.Equal("GET /api/grn?status=Pending&search=milk%20%26%20eggs&take=20&outletId=1&fromDate=2026-01-02T00%3A00%3A00.0000000Z", Sent);

        Answer(HttpStatusCode.OK, """{"id":5}""");
        // The version check travels in the body as expectedUpdatedAt, not in the route.
        await client.ApproveAsync(5, expectedUpdatedAt: new DateTime(2026, 1, 3, 4, 5, 6, DateTimeKind.Utc));
        Assert.Equal("POST /api/grn/5/approve", Sent);
        Assert.Equal("""{"expectedUpdatedAt":"2026-01-03T04:05:06Z"}""", Body);

        Answer(HttpStatusCode.UnprocessableEntity, """{"message":"Close the period first."}""");
        var refused = await new GstComplianceApiClient(_factory, _auth).TransitionAsync(new GstPeriodTransitionDto());
        Assert.Equal("POST /api/gst-compliance/periods/transition", Sent);
        Assert.Equal(("Close the period first.", "GST period transition"), (refused.ErrorMessage, refused.ErrorTitle));
    }

    [Fact]
    public async Task Demo_requests_and_device_sessions_report_refusals_as_written()
    {
        Answer(HttpStatusCode.OK, """{"items":[],"totalCount":0}""");
        var demo = new DemoRequestsApiClient(_factory, _auth);
        // Filters left unset go as "All", and the page size defaults to 20.
        await demo.ListAsync("a&b", pageNumber: 2);
        Assert.Equal("GET /api/demo-requests?search=a%26b&status=All&emailDelivery=All&pageNumber=2&pageSize=20", Sent);
        // A 400 on this update is not a failed result: it comes back as success with Data false.
        Answer(HttpStatusCode.BadRequest, """{"message":"Unknown status."}""");
        var saved = await demo.UpdateAsync(3, new DemoRequestUpdateDto { Status = "Odd" });
        Assert.True(saved.IsSuccess);
        Assert.False(saved.Data);

        var sessions = new DeviceSessionsApiClient(_factory, _auth);
        Answer(HttpStatusCode.Forbidden, """{"message":"Only the owner can sign devices out."}""");
        var revoked = await sessions.RevokeAsync(8, "Lost tablet");
        Assert.Equal("POST /api/device-sessions/8/revoke", Sent);
        Assert.Equal("""{"reason":"Lost tablet"}""", Body);
        Assert.Equal("Only the owner can sign devices out.", revoked.ErrorMessage);
        // This read does not wrap the 403; it throws instead.
        await Assert.ThrowsAsync<HttpRequestException>(() => sessions.GetAsync());
    }

    [Fact]
    public async Task Outlet_hub_writes_carry_the_expected_epoch_and_fail_with_their_own_titles()
    {
        var client = new OutletHubManagementApiClient(_factory, _auth);
        // The same 409 is read two ways. The takeover call reports a generic status text, while
        // PromoteAsync passes on the body's message.
        Answer(HttpStatusCode.Conflict, """{"message":"Authority moved."}""");

        var takeover = await client.ActivateEmergencyCloudAsync(2, 7, "Hub offline");
        Assert.Equal("POST /api/outlet-hubs/authority/2/emergency-cloud", Sent);
        // confirmOriginalWriterIsolated is true in the body although the caller passes only the
        // id, the epoch and the reason.
        Assert.Equal("""{"expectedAuthorityEpoch":7,"confirmOriginalWriterIsolated":true,"reason":"Hub offline"}""", Body);
        Assert.Equal(("Request failed with API status 409 (Conflict).", "Emergency Cloud takeover blocked"), (takeover.ErrorMessage, takeover.ErrorTitle));
        var promoted = await client.PromoteAsync(4);
        Assert.Equal(("Authority moved.", "Promotion blocked"), (promoted.ErrorMessage, promoted.ErrorTitle));

        Answer(HttpStatusCode.OK, "[]");
        Assert.Empty(await client.GetAuthorityAsync());
        Assert.Equal("GET /api/outlet-hubs/authority", Sent);
    }

    [Fact]
    public async Task Captain_sync_and_customer_links_call_without_the_staff_session()
    {
        // Built without an auth service, this client sends no Authorization header, and it maps a
        // 404 to its own fixed message.
        Answer(HttpStatusCode.NotFound, "");
        var sync = await new CaptainSyncApiClient(_factory).ValidateAsync(new CaptainSyncRequestDto { SyncCode = "1234" });
        Assert.Equal("Invalid outlet sync code.", sync.ErrorMessage);
        Assert.Null(_api.Requests.Last().Headers.Authorization);

        var links = new CustomerLinksApiClient(_factory, _auth, new JobsheetsApiClient(_factory, _auth));
        Answer(HttpStatusCode.OK, "{}");
        // The link token is escaped as one path segment ("ab/c" becomes "ab%2Fc"). The grant goes
        // in X-Customer-Access instead of a bearer token.
        await links.DecideAsync("ab/c", "grant-1", new CustomerEstimateDecisionDto { Decision = "Approved" });
        Assert.Equal("POST /api/customer-links/public/ab%2Fc/estimate-decision", Sent);
        Assert.Null(_api.Requests.Last().Headers.Authorization);
        Assert.Equal("grant-1", _api.Requests.Last().Headers.GetValues("X-Customer-Access").Single());
        // A 401 gets fixed guidance text; the body's "expired" is not shown.
        Answer(HttpStatusCode.Unauthorized, """{"message":"expired"}""");
        Assert.Equal("The code is invalid or expired. Check the SMS or request a new code after five minutes.", (await links.VerifyAsync("abc", new CustomerLinkVerifyDto { Code = "0000" })).ErrorMessage);
    }

    [Fact]
    public async Task Customer_document_links_resolve_the_document_token_before_sharing_it()
    {
        var client = new CustomerDocumentsApiClient(_factory, _auth);
        var token = Guid.NewGuid();
        // One scripted answer serves both calls. The token from the first reply decides the second
        // route.
        Answer(HttpStatusCode.OK, $$"""{"token":"{{token}}","url":"https://docs.example/i/abc"}""");

        Assert.Equal("https://docs.example/i/abc", (await client.InvoiceLinkAsync(9)).Data);
        // InvoiceLinkAsync makes two requests: first the identity lookup, then the share call with
        // the token in D format.
        Assert.Equal(["GET /api/customer-documents/identity/invoice/9", $"GET /api/customer-documents/share/invoice/{token:D}"], _api.Requests.Select(r => r.Request));
        Assert.Equal("Bearer abc", _api.Requests.Last().Headers.Authorization!.ToString());

        // A 404 on this public read counts as success with null data, sent without the staff
        // bearer.
        Answer(HttpStatusCode.NotFound, "");
        var missing = await client.GetAsync("repair", token);
        Assert.True(missing.IsSuccess);
        Assert.Null(missing.Data);
        Assert.Null(_api.Requests.Last().Headers.Authorization);
    }

    [Fact]
    public async Task Workspace_reads_the_experience_and_the_invoice_series_readiness()
    {
        var client = new WorkspaceApiClient(_factory, _auth);
        Answer(HttpStatusCode.OK, "true");
        Assert.True((await client.HasActiveInvoiceSeriesAsync(4)).Data);
        Assert.Equal("GET /api/workspace/outlets/4/invoice-series-ready", Sent);

        // A 403 message comes back with the title "POS experience".
        Answer(HttpStatusCode.Forbidden, """{"message":"Choose an outlet first."}""");
        var experience = await client.GetExperienceAsync();
        Assert.Equal("GET /api/workspace/experience", Sent);
        Assert.Equal(("Choose an outlet first.", "POS experience"), (experience.ErrorMessage, experience.ErrorTitle));
    }

    [Fact]
    public async Task A_jobsheet_change_is_saved_before_it_is_sent_and_blocks_another_until_it_is_resolved()
    {
        // A fresh temp directory keeps pending commands from other runs out of this test.
        var store = new FileJobsheetCommandStore(Directory.CreateTempSubdirectory("pos-jobsheets-").FullName);
        var client = new JobsheetsApiClient(_factory, _auth, commandStore: store);
        var update = new JobsheetStatusUpdateDto { JobsheetId = 5, Status = "In Repair" };
        // The id is captured before sending because a successful send gives the update a new
        // OperationId.
        var sentId = update.OperationId;
        Answer(HttpStatusCode.OK, """{"jobsheet":{"id":5}}""");

        Assert.Equal(5, (await client.UpdateStatusAsync(update)).Data!.Jobsheet.Id);
        Assert.Equal("POST /api/jobsheets/status", Sent);
        Assert.Contains($"\"OperationId\":\"{sentId}\"", Body);
        // The request also carries a header naming the client's base address as the expected
        // authority.
        Assert.Equal("http://pos.test", _api.Requests.Last().Headers.GetValues("X-GaldaNo-Expected-Authority").Single());
        Assert.NotEqual(sentId, update.OperationId);
        Assert.Null(await client.GetPendingAsync());

        // On a 502 the command stays saved under the update's current OperationId, so
        // GetPendingAsync returns it.
        Answer(HttpStatusCode.BadGateway, """{"message":"The outlet hub did not answer."}""");
        Assert.Equal("The outlet hub did not answer.", (await client.UpdateStatusAsync(update)).ErrorMessage);
        Assert.Equal(update.OperationId, (await client.GetPendingAsync())!.Id);
        // While that command is pending, a different change is refused before sending. Only the
        // two earlier requests reached the handler.
        var other = await client.UpdateStatusAsync(new JobsheetStatusUpdateDto { JobsheetId = 6, Status = "Ready for Delivery" });
        Assert.Equal("A jobsheet request is awaiting confirmation. Use Retry saved request before making another change.", other.ErrorMessage);
        Assert.Equal(2, _api.Requests.Count);

        // A null payment status goes as "All", and the outlet is sent after search.
        await client.GetPageAsync("IMEI 3", 1, null!, "Received", 2, 25);
        Assert.Equal("GET /api/jobsheets/page?search=IMEI%203&outletId=1&paymentStatus=All&jobsheetStatus=Received&pageNumber=2&pageSize=25", Sent);
    }
}

/// <summary>The services of the library that no page here opens, as the program registers them.</summary>
[Collection("Device")]
public class LibraryServiceRegistrationTests
{
    /// <summary>
    /// The "Device" collection keeps this test from running in parallel with other tests in that
    /// collection.
    /// </summary>
    [Fact]
    public async Task The_program_provides_the_services()
    {
        // A scope is created so that scoped registrations resolve as well as singletons.
        using var scope = (await SignInTests.StartProgramAsync()).CreateScope();

        // GetService returns null for a type that is not registered, so each listed type must be
        // registered by the program.
        Assert.All(new[]
        {
            typeof(TableOrdersApiClient), typeof(GrnApiClient), typeof(GstComplianceApiClient), typeof(DemoRequestsApiClient),
            typeof(DeviceSessionsApiClient), typeof(OutletHubManagementApiClient), typeof(CaptainSyncApiClient),
            typeof(CustomerLinksApiClient), typeof(CustomerDocumentsApiClient), typeof(WorkspaceApiClient),
            typeof(FinancialAccountsApiClient), typeof(ProductCatalogPageCache), typeof(WorkspaceIdentityService),
            typeof(CurrencyDisplayService),
        }, service => Assert.NotNull(scope.ServiceProvider.GetService(service)));
    }
}
