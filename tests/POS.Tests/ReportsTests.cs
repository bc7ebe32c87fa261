/*
 * Drives the sales, profit-and-loss, shift-history and reports-hub pages with services from a
 * started, signed-in program. It compares what the pages render and export with the same figures
 * fetched straight from the cloud API over HTTP. SignInAsync logs a user in through the program
 * and builds an HttpClient that sends the resulting session token as a bearer header. Pages copies
 * five of that scope's services into a bUnit context as singletons and answers the print interop
 * call with true. Each test reads its expected figures from the API first, then renders a page and
 * waits for them to appear. Print and CSV output are checked through the recorded JS interop
 * calls, and amounts are compared after INR formatting.
 */
using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using POS.Shared.Components.Pages;
using POS.Shared.Components.Shared;
using POS.Shared.Dtos;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>The report pages through the program's services against the cloud API stand-in.</summary>
[Collection("Device")]
public class ReportsTests
{
    /// <summary>
    /// Ceiling for each WaitForAssertion, since page loads call the API asynchronously.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Pairs the program scope with the direct API client, so one using statement disposes both.
    /// </summary>
    private sealed record SignedIn(IServiceScope Scope, HttpClient Api) : IDisposable
    {
        public void Dispose() { Scope.Dispose(); Api.Dispose(); }
    }

    private static async Task<SignedIn> SignInAsync(string userName, string password)
    {
        var scope = (await SignInTests.StartProgramAsync()).CreateScope();
        var login = await scope.ServiceProvider.GetRequiredService<IClientAuthService>()
            .LoginAsync(new LoginRequestDto { UserName = userName, Password = password });
        // A separate client aimed at the cloud API address. It reads the expected values
        // independently of the page's own clients.
        var api = new HttpClient { BaseAddress = new Uri(TestHost.CloudApi) };
        // The program's session token lets direct API calls act as the same user. login! means a
        // failed login shows up here as a NullReferenceException.
        api.DefaultRequestHeaders.Authorization = new("Bearer", login!.SessionToken);
        return new SignedIn(scope, api);
    }

    /// <summary>A page host with the program's signed-in services; print reports an opened window.</summary>
    private static BunitContext Pages(SignedIn user)
    {
        var context = new BunitContext();
        context.Services.AddMudServices();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        // Only printHtml gets a result. Other calls such as downloadText fall to loose mode and
        // are still recorded for VerifyInvoke.
        context.JSInterop.Setup<bool>("posPrint.printHtml", _ => true).SetResult(true);
        // Each listed service is registered as the exact instance resolved from the signed-in
        // scope, so the pages share its session. Other services come from the bUnit and MudBlazor
        // registrations.
        foreach (var type in new[] { typeof(IClientAuthService), typeof(OwnerAdminApiClient), typeof(InvoicesApiClient), typeof(ShiftsApiClient), typeof(CurrencyDisplayService) })
            context.Services.AddSingleton(type, user.Scope.ServiceProvider.GetRequiredService(type));
        return context;
    }

    private static IElement Button<T>(IRenderedComponent<T> page, string text) where T : Microsoft.AspNetCore.Components.IComponent
        => page.FindAll("button").First(b => b.TextContent.Contains(text));

    /// <summary>
    /// Uses the same INR formatting as the expectations, so they match the rupee text on the page.
    /// </summary>
    private static string Money(decimal value) => CurrencyDisplayService.FormatAmount(value, "INR");

    [Fact]
    public async Task The_sales_report_shows_totals_payments_and_top_items_from_the_cloud_api_and_prints_and_exports_them()
    {
        using var owner = await SignInAsync("owner", "Owner@123");
        // Month-period sales from the API. The page rendered with the route "monthly" must show
        // this range label and grand total.
        var expected = (await owner.Api.GetFromJsonAsync<SalesReportDto>("api/invoices/reports/sales?period=Month"))!;
        await using var context = Pages(owner);

        var page = context.Render<SalesReportsPage>(p => p.Add(x => x.PeriodRoute, "monthly"));
        page.WaitForAssertion(() => Assert.Contains(expected.RangeLabel, page.Find(".sales-report-hero-total").TextContent), Timeout);
        Assert.Contains(Money(expected.Summary.GrandTotal), page.Find(".sales-report-hero-total").TextContent);
        Assert.Contains(expected.TopItems[0].ProductName, page.Markup);
        // The payment amounts are checked after the Settlement view is opened.
        await Button(page, "Settlement").ClickAsync(new());
        Assert.All(expected.Payments, payment => Assert.Contains(Money(payment.Amount), page.Markup));
        await Button(page, "Download PDF").ClickAsync(new());
        await Button(page, "Download Excel").ClickAsync(new());

        // Printing passes the report HTML as the second argument. The Excel export calls
        // downloadText with a .csv file name first and the content second.
        var print = context.JSInterop.VerifyInvoke("posPrint.printHtml");
        Assert.Contains(expected.TopItems[0].ProductName, (string)print.Arguments[1]!);
        var csv = context.JSInterop.VerifyInvoke("posPrint.downloadText").Arguments;
        Assert.EndsWith(".csv", (string)csv[0]!);
        Assert.Contains(expected.RangeLabel, (string)csv[1]!);
        // More than one invoice and more than one payment keep the checks above from passing on
        // trivial data.
        Assert.True(expected.Summary.InvoiceCount > 1 && expected.Payments.Count > 1);
    }

    [Fact]
    public async Task The_profit_and_loss_statement_shows_what_the_cloud_api_computes_from_invoices_and_expenses()
    {
        using var owner = await SignInAsync("owner", "Owner@123");
        // The API's Year period corresponds to the page route "year".
        var expected = (await owner.Api.GetFromJsonAsync<ProfitLossReportDto>("api/invoices/reports/profit-loss?period=Year"))!;
        await using var context = Pages(owner);

        var page = context.Render<ProfitLossReportsPage>(p => p.Add(x => x.PeriodRoute, "year"));
        page.WaitForAssertion(() => Assert.Contains(expected.RangeLabel, page.Markup), Timeout);
        Assert.Contains(Money(expected.Summary.NetProfit), page.Markup);
        Assert.Contains(Money(expected.Summary.CostOfGoodsSold), page.Markup);
        // The EXCEL export must include the first expense category and the first product line.
        await Button(page, "EXCEL").ClickAsync(new());

        var export = (string)context.JSInterop.VerifyInvoke("posPrint.downloadText").Arguments[1]!;
        Assert.Contains(expected.OperatingExpenses[0].Category, export);
        Assert.Contains(expected.Lines[0].ProductName, export);
        // Both totals must be non-zero, so the page checks compare real figures.
        Assert.True(expected.Summary.OperatingExpenses > 0 && expected.Summary.CostOfGoodsSold > 0);
    }

    [Fact]
    public async Task Shift_history_lists_the_chosen_outlets_shifts_from_the_cloud_api_and_prints_them()
    {
        using var owner = await SignInAsync("owner", "Owner@123");
        // Shift history for outlets 1 and 2 with take=200. The page opens on outlet 1, and its
        // table row count must match that list.
        var first = (await owner.Api.GetFromJsonAsync<List<ShiftSummaryDto>>("api/shifts/history?outletId=1&take=200"))!;
        var second = (await owner.Api.GetFromJsonAsync<List<ShiftSummaryDto>>("api/shifts/history?outletId=2&take=200"))!;
        await using var context = Pages(owner);

        var page = context.Render<ShiftHistoryReportsPage>();
        page.WaitForAssertion(() => Assert.Equal(first.Count, page.FindAll(".shift-history-table tbody tr").Count), Timeout);
        Assert.All(first, shift => Assert.Contains(shift.ShiftNumber, page.Markup));
        var outlet = page.FindComponent<MudSelect<int>>();
        // Raises the select's ValueChanged inside the renderer's dispatcher, as a user choosing
        // outlet 2 would.
        await page.InvokeAsync(() => outlet.Instance.ValueChanged.InvokeAsync(2));
        page.WaitForAssertion(() => Assert.All(second, shift => Assert.Contains(shift.ShiftNumber, page.Markup)), Timeout);
        // The total shown must be the sum of outlet 2's shift sales.
        Assert.Contains(Money(second.Sum(shift => shift.TotalSales)), page.Find(".shift-report-total").TextContent);
        await Button(page, "PDF").ClickAsync(new());

        Assert.Contains(second[0].ShiftNumber, (string)context.JSInterop.VerifyInvoke("posPrint.printHtml").Arguments[1]!);
        // Outlet 1's first shift is no longer shown, so the list was replaced rather than added
        // to.
        Assert.DoesNotContain(first[0].ShiftNumber, page.Markup);
    }

    [Fact]
    public async Task Period_routes_read_their_aliases_and_fall_back_to_each_pages_default()
    {
        using var owner = await SignInAsync("owner", "Owner@123");
        var month = (await owner.Api.GetFromJsonAsync<ProfitLossReportDto>("api/invoices/reports/profit-loss?period=Month"))!;
        var year = (await owner.Api.GetFromJsonAsync<ProfitLossReportDto>("api/invoices/reports/profit-loss?period=Year"))!;
        await using var context = Pages(owner);

        // Sales aliases: "quarterly" gives Quarter, "ANNUAL" in any case gives Year, and the
        // unknown "weekly" falls back to Today.
        foreach (var (route, period) in new[] { ("quarterly", "Quarter"), ("ANNUAL", "Year"), ("weekly", "Today") })
        {
            var sales = context.Render<SalesReportsPage>(p => p.Add(x => x.PeriodRoute, route));
            sales.WaitForAssertion(() => Assert.Contains($"{period} report", sales.Markup), Timeout);
        }
        // Profit-and-loss aliases: "annually" gives the Year range, and the unknown "weekly" falls
        // back to the Month range.
        foreach (var (route, label) in new[] { ("annually", year.RangeLabel), ("weekly", month.RangeLabel) })
        {
            var profitLoss = context.Render<ProfitLossReportsPage>(p => p.Add(x => x.PeriodRoute, route));
            profitLoss.WaitForAssertion(() => Assert.Contains(label, profitLoss.Markup), Timeout);
        }
    }

    [Fact]
    public async Task A_period_reached_through_the_route_while_the_page_is_open_reloads_its_figures()
    {
        using var owner = await SignInAsync("owner", "Owner@123");
        var month = (await owner.Api.GetFromJsonAsync<SalesReportDto>("api/invoices/reports/sales?period=Month"))!;
        var year = (await owner.Api.GetFromJsonAsync<SalesReportDto>("api/invoices/reports/sales?period=Year"))!;
        var profitLossMonth = (await owner.Api.GetFromJsonAsync<ProfitLossReportDto>("api/invoices/reports/profit-loss?period=Month"))!;
        var profitLossYear = (await owner.Api.GetFromJsonAsync<ProfitLossReportDto>("api/invoices/reports/profit-loss?period=Year"))!;
        await using var context = Pages(owner);

        var sales = context.Render<SalesReportsPage>(p => p.Add(x => x.PeriodRoute, "monthly"));
        sales.WaitForAssertion(() => Assert.Contains(month.RangeLabel, sales.Find(".sales-report-hero-total").TextContent), Timeout);
        // Re-rendering the same instance with a new PeriodRoute parameter must reload the year
        // figures.
        sales.Render(p => p.Add(x => x.PeriodRoute, "annual"));
        sales.WaitForAssertion(() => Assert.Contains(year.RangeLabel, sales.Find(".sales-report-hero-total").TextContent), Timeout);
        var profitLoss = context.Render<ProfitLossReportsPage>(p => p.Add(x => x.PeriodRoute, "year"));
        profitLoss.WaitForAssertion(() => Assert.Contains(profitLossYear.RangeLabel, profitLoss.Markup), Timeout);
        profitLoss.Render(p => p.Add(x => x.PeriodRoute, "monthly"));
        profitLoss.WaitForAssertion(() => Assert.Contains(profitLossMonth.RangeLabel, profitLoss.Markup), Timeout);
        // The two labels differ; if they matched, the reload checks would pass without any reload
        // happening.
        Assert.NotEqual(month.RangeLabel, year.RangeLabel);
    }

    [Fact]
    public async Task A_custom_range_whose_from_is_after_to_gets_the_pages_warning()
    {
        const string Warning = "From date cannot be after to date.";
        using var owner = await SignInAsync("owner", "Owner@123");
        await using var context = Pages(owner);

        var sales = context.Render<SalesReportsPage>(p => p.Add(x => x.PeriodRoute, "custom"));
        sales.WaitForAssertion(() => Assert.Contains("Custom report", sales.Markup), Timeout);
        // The second picker is To. Setting it to yesterday puts the end of the range before its
        // start.
        var to = sales.FindComponents<MudDatePicker>()[1];
        await sales.InvokeAsync(() => to.Instance.DateChanged.InvokeAsync(DateTime.Today.AddDays(-1)));
        await Button(sales, "Run Report").ClickAsync(new());
        var snackbar = context.Services.GetRequiredService<ISnackbar>();
        // Exactly one warning snackbar, carrying the shared message.
        Assert.Equal(Warning, Assert.Single(snackbar.ShownSnackbars, s => s.Severity == Severity.Warning).Message);
        // Cleared so the check below counts only the profit-and-loss page's own warning.
        snackbar.Clear();
        var profitLoss = context.Render<ProfitLossReportsPage>(p => p.Add(x => x.PeriodRoute, "custom"));
        // Waits for the loader to disappear, so the initial load finishes before any date is
        // edited.
        profitLoss.WaitForAssertion(() => Assert.Empty(profitLoss.FindComponents<ReportLoader>()), Timeout);
        var from = profitLoss.FindComponents<MudDatePicker>()[0];
        // The first picker is From. Tomorrow falls after To.
        await profitLoss.InvokeAsync(() => from.Instance.DateChanged.InvokeAsync(DateTime.Today.AddDays(1)));
        await Button(profitLoss, "Run P&L").ClickAsync(new());

        Assert.Equal(Warning, Assert.Single(snackbar.ShownSnackbars, s => s.Severity == Severity.Warning).Message);
        // The refused sales run left no loader on the sales page.
        Assert.Empty(sales.FindComponents<ReportLoader>());
    }

    [Fact]
    public async Task A_user_without_a_report_permission_is_told_so_and_gets_no_figures()
    {
        using var owner = await SignInAsync("owner", "Owner@123");
        await using var context = Pages(owner);
        // Registered after Pages added the program's auth service, so this later registration is
        // the one resolved. The pages see a staff user whose only permission is pos.billing.
        context.Services.AddSingleton<IClientAuthService>(new SignedInAuth(user: new AuthUserDto
        {
            UserType = "ClientUser", RoleCode = "STAFF", RoleName = "Counter staff", PermissionCodes = ["pos.billing"]
        }));

        var sales = context.Render<SalesReportsPage>();
        var profitLoss = context.Render<ProfitLossReportsPage>();

        sales.WaitForAssertion(() => Assert.Contains("Sales report access is restricted for the Counter staff role.", sales.Markup), Timeout);
        // The restricted sales page still renders its hero total, showing zero bills.
        Assert.Contains("0 bills", sales.Find(".sales-report-hero-total").TextContent);
        profitLoss.WaitForAssertion(() => Assert.Contains("Profit and loss reporting is not enabled for your role.", profitLoss.Markup), Timeout);
    }

    [Fact]
    public async Task The_reports_hub_shows_the_cards_the_user_may_open_and_searches_and_pages_them()
    {
        using var cashier = await SignInAsync("cashier", "Cashier@123");
        // The cashier's context is disposed before the owner's is built, so each user gets a
        // separate page host.
        await using (var context = Pages(cashier))
        {
            var hub = context.Render<ReportsPage>();
            // The cashier sees 6 cards in total, without the shift history or operating expenses
            // cards.
            hub.WaitForAssertion(() => Assert.Contains("1 - 6 of 6", hub.Find(".reports-pager-center").TextContent), Timeout);
            Assert.Empty(hub.FindAll(".report-card[href='/reports/shift-history'], .report-card[href='/owner-admin/operating-expenses']"));
        }

        using var owner = await SignInAsync("owner", "Owner@123");
        await using var ownerContext = Pages(owner);
        var page = ownerContext.Render<ReportsPage>();
        // The owner sees 13 cards, 6 per page. The last pager button moves to cards 7–12.
        page.WaitForAssertion(() => Assert.Contains("1 - 6 of 13", page.Find(".reports-pager-center").TextContent), Timeout);
        await page.FindAll(".reports-pager button").Last().ClickAsync(new());
        Assert.Contains("7 - 12 of 13", page.Find(".reports-pager-center").TextContent);
        // Entering "shift" in the filter leaves only the shift history card.
        await page.Find(".reports-filters input").TriggerEventAsync("onchange", new Microsoft.AspNetCore.Components.ChangeEventArgs { Value = "shift" });
        Assert.Equal("/reports/shift-history", Assert.Single(page.FindAll(".report-card")).GetAttribute("href"));
    }
}
