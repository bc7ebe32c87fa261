// Stands in for the cloud POS API: the report endpoints of the sales, profit and loss and shift
// history pages (InvoicesApiClient.GetSalesReportAsync / GetProfitLossReportAsync, ShiftsApiClient).
using static PosApi.Api;

namespace PosApi;

public static class ReportEndpoints
{
    public static void MapReports(this RouteGroupBuilder secured, Store store)
    {
        // The dates come in the round-trip format with the client's offset; the day written is the day meant.
        secured.MapGet("/invoices/reports/sales", (HttpContext http, string? period, DateTimeOffset? fromDate, DateTimeOffset? toDate, int? outletId) =>
            Report(http, store, outletId, user => store.SalesReport(user, period, fromDate?.DateTime, toDate?.DateTime, outletId)));

        secured.MapGet("/invoices/reports/profit-loss", (HttpContext http, string? period, DateTimeOffset? fromDate, DateTimeOffset? toDate, int? outletId) =>
            Report(http, store, outletId, user => store.ProfitLossReport(user, period, fromDate?.DateTime, toDate?.DateTime, outletId)));

        secured.MapGet("/shifts/history", (HttpContext http, int? outletId, int? take) =>
            Report(http, store, outletId, user => store.ShiftHistory(user, outletId, take ?? 50)));
    }

    /// <summary>A report of the user's outlets; another's outlet is refused, an unknown period gives null.</summary>
    private static IResult Report(HttpContext http, Store store, int? outletId, Func<UserRecord, object?> build)
    {
        var user = CurrentUser(http);
        if (outletId is > 0 && !store.CanSeeOutlet(user, outletId.Value))
            return Error(StatusCodes.Status403Forbidden, "You cannot view another outlet's reports.");
        return build(user) is { } report
            ? Results.Ok(report)
            : Error(StatusCodes.Status400BadRequest, "Choose a report period: Today, Month, Quarter, Year or Custom.");
    }
}
