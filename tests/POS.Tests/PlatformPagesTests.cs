/*
 * These tests render the SuperAdmin platform pages with bUnit against a local API process, after
 * signing in through the program's own services. SignInAsync starts the program through
 * SignInTests.StartProgramAsync and logs in with IClientAuthService. It then wraps the scope in a
 * context from ContextOf, whose services fall back to the program's, so pages use the same
 * signed-in API clients. PaidApi lazily writes a changed seed and starts a second API on it, which
 * the billing tests reach through PaidApi.Value. Button and Field find controls by their visible
 * text, and every test waits up to Wait for renders that follow HTTP calls.
 */
using System.Text;
using System.Text.Json.Nodes;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using POS.Hybrid.Components;
using POS.Shared.Components.Pages;
using POS.Shared.Dtos;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>The SuperAdmin's platform pages against the cloud API stand-in.</summary>
[Collection("Device")]
public class PlatformPagesTests
{
    /// <summary>
    /// Upper bound for each WaitForAssertion here and in SignInTests. Loads and saves go over HTTP,
    /// so the markup settles some time after the click that starts them.
    /// </summary>
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// A second stand-in on a seed written here: the shipped one with two paid checkouts of client 1 added,
    /// a test-mode Starter payment whose email receipt waits for set-up and a live Growth payment.
    /// </summary>
    private static readonly Lazy<string> PaidApi = new(() =>
    {
        // Starts from the seed copied beside the test binaries, so the rows added below sit on top
        // of the data the other tests see. The ! covers Parse returning null for a JSON null.
        var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!;
        // Builds one checkout row: client 1, status Activated, billing state KA. Only the id,
        // plan, cycle, test mode, invoice number and payment id vary between rows.
        JsonObject Paid(string id, string plan, string cycle, bool test, string invoice, string payment) => new()
        {
            ["id"] = id, ["clientTenantId"] = 1, ["planCode"] = plan, ["billingCycle"] = cycle, ["status"] = "Activated",
            ["isTestMode"] = test, ["billingStateCode"] = "KA", ["invoiceNumber"] = invoice, ["paymentId"] = payment,
        };
        // Indexing with ! makes this throw at first use if the seed has no subscriptionCheckouts
        // array. This is the test-mode Starter payment that the billing test follows through its
        // CSV, PDF and receipts.
        seed["subscriptionCheckouts"]!.AsArray().Add(Paid(TestCheckout, "STARTER", "Monthly", true, "SUB-TEST-0001", "pay_platform_test"));
        // The live Growth payment (isTestMode false), which should only be listed after the
        // payment mode is switched to live.
        seed["subscriptionCheckouts"]!.AsArray().Add(Paid("5e1d0000-0000-4000-8000-000000000002", "GROWTH", "Annual", false, "SUB-LIVE-0001", "pay_live_test"));
        // Replaces any existing notifications with one email receipt for the test checkout,
        // waiting for set-up. The billing test later reads it back as "Email ·
        // WaitingConfiguration".
        seed["paymentNotifications"] = new JsonArray(new JsonObject
        {
            ["id"] = "5e1d0000-0000-4000-8000-0000000000e1", ["checkoutId"] = TestCheckout, ["channel"] = "Email",
            ["status"] = "WaitingConfiguration", ["detail"] = "Email receipts are not set up yet.",
        });
        // A fresh temporary directory keeps the written seed apart from the shipped one. Because
        // Lazy runs this at most once per test process, both tests that use PaidApi share one API
        // and its state.
        var path = Path.Combine(Directory.CreateTempSubdirectory("pos-paid-seed-").FullName, "seed.json");
        File.WriteAllText(path, seed.ToJsonString());
        // The returned value is passed to SignInAsync as the cloudApi base address.
        return TestHost.StartApi(path);
    });

    /// <summary>
    /// Id of the test-mode checkout. The notification's checkoutId must equal it, or the receipt
    /// will not appear under that payment.
    /// </summary>
    private const string TestCheckout = "5e1d0000-0000-4000-8000-000000000001";

    /// <summary>A scope of the program signed in as the user, and a bUnit context that falls back to it.</summary>
    public static async Task<(IServiceScope Scope, BunitContext Context)> SignInAsync(string userName, string password, string? cloudApi = null)
    {
        // Each call builds a new program container and scope. The caller owns the scope and
        // disposes it.
        var scope = (await SignInTests.StartProgramAsync(cloudApi)).CreateScope();
        var login = await scope.ServiceProvider.GetRequiredService<IClientAuthService>().LoginAsync(new LoginRequestDto { UserName = userName, Password = password });
        // The ! turns a null login result into an exception here, before any page renders.
        Assert.True(login!.IsSuccess);
        return (scope, ContextOf(scope.ServiceProvider));
    }

    /// <summary>A bUnit context whose services, authorization included, fall back to the program's.</summary>
    public static BunitContext ContextOf(IServiceProvider program)
    {
        // Loose mode makes JS calls that were not set up return defaults instead of failing the
        // render. Services missing from this container are resolved from the program's.
        var context = new BunitContext();
        context.Services.AddMudServices();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddFallbackServiceProvider(program);
        // Registering the program's own instances makes route and view authorization judge the
        // user signed in through the program.
        context.Services.AddSingleton(program.GetRequiredService<AuthenticationStateProvider>());
        context.Services.AddSingleton(program.GetRequiredService<IAuthorizationService>());
        return context;
    }

    /// <summary>
    /// Without a row, the search covers the whole .platform-billing section. With a row, it covers
    /// the one table row containing that text, and Single throws if none or several match. Either
    /// way it returns the first button whose text contains the label.
    /// </summary>
    private static IElement Button(IRenderedComponent<PlatformBillingPage> page, string label, string? row = null)
        => (row is null ? page.Find(".platform-billing") : page.FindAll("tr").Single(r => r.TextContent.Contains(row)))
            .QuerySelectorAll("button").First(b => b.TextContent.Contains(label));

    /// <summary>
    /// Returns the input or select inside the first label whose text starts with the caption. The !
    /// assumes each label wraps its control.
    /// </summary>
    private static IElement Field(IRenderedComponent<PlatformBillingPage> page, string label)
        => page.FindAll("label").First(l => l.TextContent.StartsWith(label)).QuerySelector("input, select")!;

    [Fact]
    public async Task The_sms_provider_is_loaded_and_saved_once_the_key_the_api_asks_for_is_given()
    {
        var (scope, context) = await SignInAsync("superadmin", "Admin@123");
        using var _ = scope;
        await using var __ = context;
        var page = context.Render<SmsProviderSettingsPage>();
        page.WaitForAssertion(() => Assert.Contains("Enter the authkey", page.Markup), Wait);
        Assert.Contains("DEMOPS", page.Markup);

        // Enabling delivery while the key field is still empty, so the first save must be refused
        // with the API's message.
        await page.Find("input[type=checkbox]").ChangeAsync(new() { Value = true });
        await page.FindAll("button").First(b => b.TextContent.Contains("Save provider connection")).ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("Enter the authentication key before enabling delivery.", page.Markup), Wait);

        await page.Find("input[type=password]").ChangeAsync(new() { Value = "test-key-1" });
        await page.FindAll("button").First(b => b.TextContent.Contains("Save provider connection")).ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("MSG91 settings saved.", page.Markup), Wait);
        Assert.Contains("A key is saved securely", page.Markup);
        // Reads back through the program's client rather than the page. The API must report
        // delivery enabled and a stored key, while sending the key itself back empty.
        var saved = (await scope.ServiceProvider.GetRequiredService<SmsApiClient>().GetProviderAsync()).Data!;
        Assert.True(saved.Enabled && saved.HasApiKey && saved.ApiKey == "");
    }

    [Fact]
    public async Task A_signed_in_user_without_the_SuperAdmin_role_is_refused_the_sms_page()
    {
        // The owner has a live session but is not SuperAdmin, so the SMS route must show the
        // not-authorised content instead of the settings.
        var (scope, context) = await SignInAsync("owner", "Owner@123");
        using var _ = scope;
        await using var __ = context;
        // Navigating before Routes renders means the router resolves this path on its first
        // render.
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/integrations/sms");
        var routes = context.Render<Routes>();
        routes.WaitForAssertion(() => Assert.Contains("not authorised", routes.Markup), Wait);
        Assert.DoesNotContain("provider-settings", routes.Markup);
    }

    [Fact]
    public async Task Platform_billing_shows_a_recorded_payment_exports_it_as_csv_and_pdf_and_queues_its_receipts()
    {
        var (scope, context) = await SignInAsync("superadmin", "Admin@123", PaidApi.Value);
        using var _ = scope;
        await using var __ = context;
        var billing = scope.ServiceProvider.GetRequiredService<SubscriptionBillingApiClient>();
        // Queries the API directly from the first of the current month to today, dated in India
        // Standard Time. The page's featured total and rows are then checked against this result.
        var india = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "India Standard Time");
        var expected = (await billing.PlatformOverviewAsync(new PlatformBillingFilter { From = new DateOnly(india.Year, india.Month, 1), To = DateOnly.FromDateTime(india) })).Data!;
        var paid = expected.Payments.Single(p => p.InvoiceNumber == "SUB-TEST-0001");
        // Fakes the module's two download functions so clicks only record their arguments. Each
        // first argument is base64 content that the test decodes.
        var module = context.JSInterop.SetupModule("./_content/POS.Shared/subscription-checkout.js");
        module.SetupVoid("downloadCsv").SetVoidResult();
        module.SetupVoid("downloadPdf").SetVoidResult();

        var page = context.Render<PlatformBillingPage>();
        page.WaitForAssertion(() => Assert.Contains(paid.InvoiceNumber, page.Markup), Wait);
        Assert.Contains(CurrencyDisplayService.FormatAmount(expected.NetCollected, "INR"), page.Find(".metric-featured").TextContent);
        Assert.True(expected.NetCollected >= paid.Total && expected.Payments.Any(p => p.Status == "Ready"));

        // The export follows the applied filter, not an edit that was not applied.
        await Field(page, "Find a payment").ChangeAsync(new() { Value = "no such client" });
        // The search text was changed but not applied, yet the CSV must still hold the test
        // payment row, with the amount at two decimals.
        await Button(page, "Download CSV").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Single(module.Invocations["downloadCsv"]), Wait);
        var csv = Encoding.UTF8.GetString(Convert.FromBase64String((string)module.Invocations["downloadCsv"][0].Arguments[0]!));
        Assert.Contains($"Activated,{paid.InvoiceNumber},pay_platform_test,INR,{paid.Total:0.00}", csv);

        await Button(page, "Invoice PDF", paid.InvoiceNumber).ClickAsync(new());
        page.WaitForAssertion(() => Assert.Single(module.Invocations["downloadPdf"]), Wait);
        // Decoding as ASCII is enough to check the PDF header and the total line written in plain
        // text.
        var pdf = Encoding.ASCII.GetString(Convert.FromBase64String((string)module.Invocations["downloadPdf"][0].Arguments[0]!));
        Assert.StartsWith("%PDF-", pdf);
        Assert.Contains($"Total: INR {paid.Total:N2}", pdf);

        // Opens the test payment's delivery history. The seeded email receipt should show as
        // waiting, and the set-up panel as needing set-up.
        await Button(page, "Delivery history", paid.InvoiceNumber).ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("Email · WaitingConfiguration", page.Find(".account-delivery").TextContent), Wait);
        Assert.Contains("Email · Setup required", page.Find(".account-setup").TextContent);
        // After a retry, the delivery entry should count one attempt.
        await Button(page, "Retry after review").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("1 attempts", page.Find(".account-delivery").TextContent), Wait);
    }

    [Fact]
    public async Task Live_payments_applies_the_live_mode_and_shows_the_live_rows()
    {
        var (scope, context) = await SignInAsync("superadmin", "Admin@123", PaidApi.Value);
        using var _ = scope;
        await using var __ = context;
        var page = context.Render<PlatformBillingPage>();
        page.WaitForAssertion(() => Assert.Contains("SUB-TEST-0001", page.Markup), Wait);
        // The page opens in test mode ("True"), so only the test payment is listed at first.
        Assert.Equal("True", Field(page, "Payment mode").GetAttribute("value"));

        // Switches the mode to live and applies it. The badge, the live row and the absence of the
        // test row all depend on the applied filter.
        await Field(page, "Payment mode").ChangeAsync(new() { Value = "False" });
        await Button(page, "Apply filters").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Equal("LIVE PAYMENTS", page.Find(".mode-badge").TextContent), Wait);
        Assert.Contains("SUB-LIVE-0001", page.Find("tbody").TextContent);
        Assert.DoesNotContain("SUB-TEST-0001", page.Markup);
    }

    [Fact]
    public async Task Platform_billing_filters_by_status_and_shows_the_api_message_for_a_from_date_after_through()
    {
        var (scope, context) = await SignInAsync("superadmin", "Admin@123");
        using var _ = scope;
        await using var __ = context;
        var page = context.Render<PlatformBillingPage>();
        page.WaitForAssertion(() => Assert.Contains("Branded email", page.Markup), Wait);

        // From 60 days ago with status Cancelled, the shipped seed yields exactly one matching
        // row.
        await Field(page, "Recorded from").ChangeAsync(new() { Value = DateTime.Today.AddDays(-60).ToString("yyyy-MM-dd") });
        await Field(page, "Status").ChangeAsync(new() { Value = "Cancelled" });
        await Button(page, "Apply filters").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("1 matching checkout records", page.Markup), Wait);
        Assert.Single(page.FindAll("tbody tr"));
        Assert.Contains("Cancelled", page.Find("tbody tr").TextContent);

        // One day after today, dated in India Standard Time, lies after the Through date whatever
        // the machine's own date is. The API refuses it, and the page shows that message with no
        // ledger.
        var indiaToday = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "India Standard Time");
        await Field(page, "Recorded from").ChangeAsync(new() { Value = indiaToday.AddDays(1).ToString("yyyy-MM-dd") });
        await Button(page, "Apply filters").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Equal("Choose a 'Recorded from' date on or before the 'Through' date.", page.Find("[role=alert]").TextContent), Wait);
        Assert.Empty(page.FindAll(".account-ledger"));
    }

    [Fact]
    public async Task Mobile_announcements_are_edited_and_saved_once_the_new_one_has_the_title_the_api_asks_for()
    {
        var (scope, context) = await SignInAsync("superadmin", "Admin@123");
        using var _ = scope;
        await using var __ = context;
        var page = context.Render<MobileAnnouncementsPage>();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("fieldset")), Wait);
        var count = page.FindAll("fieldset").Count;

        // Adds an empty message and saves, which the API refuses until the new entry has a title.
        await page.FindAll("button").First(b => b.TextContent == "Add message").ClickAsync(new());
        await page.FindAll("button").First(b => b.TextContent == "Save schedule").ClickAsync(new());
        page.WaitForAssertion(() => Assert.StartsWith("Enter a title (80 characters)", page.Find("[role=status]").TextContent), Wait);

        // The new message is the last fieldset, and its first input is the title.
        await page.FindAll("fieldset").Last().QuerySelector("input")!.ChangeAsync(new() { Value = "Weekend hours" });
        await page.FindAll("fieldset").Last().QuerySelector("textarea")!.ChangeAsync(new() { Value = "Open until 11 pm on Saturdays and Sundays." });
        await page.FindAll("button").First(b => b.TextContent == "Save schedule").ClickAsync(new());
        page.WaitForAssertion(() => Assert.StartsWith("Schedule saved.", page.Find("[role=status]").TextContent), Wait);

        // Reads back through the API client. The count must grow by one, and the new entry must
        // default to kind News and be enabled.
        var saved = (await scope.ServiceProvider.GetRequiredService<MobileAnnouncementsApiClient>().ConfigurationAsync()).Data!;
        Assert.Equal(count + 1, saved.Items.Count);
        Assert.Contains(saved.Items, a => a.Title == "Weekend hours" && a.Kind == "News" && a.Enabled);
    }
}
