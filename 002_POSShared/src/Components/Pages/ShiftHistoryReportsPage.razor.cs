/*
 * Loads the outlet list, picks a default outlet, then fetches its shift history and keeps it
 * newest first in `_shifts`. The page and both exports all read that one list. PDF export hands
 * report HTML to the `posPrint.printHtml` JavaScript function. Excel export downloads the same
 * HTML through `posPrint.downloadText` as an `.xls` file. Outlets must load before shifts, because
 * `LoadAsync` fetches only for the outlet id that `LoadOutletsAsync` chooses.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using POS.Shared.Dtos;
using POS.Shared.Services;
using System.Net;
using System.Text;
using POS.Shared.Components;
using POS.Shared.Components.Layout;


namespace POS.Shared.Components.Pages;

[Authorize]
[Layout(typeof(PosMainLayout))]
public partial class ShiftHistoryReportsPage
{
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private CurrencyDisplayService CurrencyDisplay { get; set; } = default!;
    [Inject] private OwnerAdminApiClient OwnerAdminApiClient { get; set; } = default!;
    [Inject] private ShiftsApiClient ShiftsApiClient { get; set; } = default!;

    private List<OutletDto> _outlets = new();
    private List<ShiftSummaryDto> _shifts = new();
    /// <summary>
    /// Zero means no outlet is chosen; `LoadAsync` then empties the list instead of calling the
    /// API.
    /// </summary>
    private int _selectedOutletId;
    private string? _errorMessage;
    private bool _isLoading;

    /// <summary>
    /// Falls back to the placeholder text whenever the id matches no outlet, including the 0 set
    /// when the list is empty.
    /// </summary>
    private string SelectedOutletLabel => _outlets.FirstOrDefault(outlet => outlet.Id == _selectedOutletId)?.Name ?? "Select outlet";

    protected override async Task OnInitializedAsync()
    {
        // These run strictly in sequence, because `LoadAsync` reads the `_selectedOutletId` that
        // `LoadOutletsAsync` sets.
        await CurrencyDisplay.LoadAsync();
        await LoadOutletsAsync();
        await LoadAsync();
    }

    private async Task LoadOutletsAsync()
    {
        var result = await OwnerAdminApiClient.GetOutletsAsync();
        // A null `Data` becomes an empty list, and each load replaces any earlier error message,
        // clearing it when the new result has none.
        _outlets = result.Data ?? new List<OutletDto>();
        _errorMessage = result.ErrorMessage;
        // The first active outlet wins, then the first outlet of any status, then 0. For example,
        // with outlets [id 3 inactive, id 5 active], 5 is chosen.
        _selectedOutletId = _outlets.FirstOrDefault(outlet => outlet.IsActive)?.Id ?? _outlets.FirstOrDefault()?.Id ?? 0;
    }

    private async Task SelectOutletAsync(int outletId)
    {
        _selectedOutletId = outletId;
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        if (_selectedOutletId <= 0)
        {
            _shifts = new List<ShiftSummaryDto>();
            return;
        }

        _isLoading = true;
        // Renders the loading state before the API call is awaited; `InvokeAsync` runs
        // `StateHasChanged` on the renderer's dispatcher.
        await InvokeAsync(StateHasChanged);

        try
        {
            var result = await ShiftsApiClient.GetHistoryAsync(_selectedOutletId, 200);
            _errorMessage = result.ErrorMessage;
            // A null `OpenedAt` is ranked as `DateTime.MinValue`, so shifts without an open time
            // sort to the end.
            _shifts = (result.Data ?? new List<ShiftSummaryDto>())
                .OrderByDescending(shift => shift.OpenedAt ?? DateTime.MinValue)
                .ToList();
        }
        finally
        {
            // The `finally` block clears the flag even if the call throws, so the loading state
            // cannot stay on.
            _isLoading = false;
        }
    }

    private async Task ExportPdfAsync()
    {
        // The returned bool chooses between the success message and the popup warning.
        var opened = await JSRuntime.InvokeAsync<bool>("posPrint.printHtml", "Shift History Report", BuildReportHtml(), "report");
        Snackbar.Add(
            opened ? "Shift history opened for PDF export." : "Browser blocked the export window. Allow popups and try again.",
            opened ? Severity.Success : Severity.Warning);
    }

    private async Task ExportExcelAsync()
    {
        // The file name carries the local time to the minute, in the form
        // `shift-history-yyyyMMdd-HHmm.xls`. The body is the report HTML, labelled with the Excel
        // MIME type.
        await JSRuntime.InvokeVoidAsync("posPrint.downloadText",
            $"shift-history-{DateTime.Now:yyyyMMdd-HHmm}.xls",
            BuildReportHtml(),
            "application/vnd.ms-excel;charset=utf-8");
        Snackbar.Add("Shift history Excel downloaded.", Severity.Success);
    }

    private Task GoBackAsync()
    {
        NavigationManager.NavigateTo("/reports");
        return Task.CompletedTask;
    }

    private string BuildReportHtml()
    {
        var html = new StringBuilder();
        // Every dynamic value goes through `Html` before it is appended, so outlet names, cashier
        // names and statuses cannot inject markup.
        html.Append("<main class=\"shift-report-print\"><header><div><h1>Shift History Report</h1><p>")
            .Append(Html(SelectedOutletLabel))
            .Append("</p></div><div class=\"print-badge\">")
            .Append(Html(CurrencyDisplay.Format(_shifts.Sum(shift => shift.TotalSales))))
            .Append("</div></header>");

        // The summary totals are summed over every loaded shift, so they match the rows of the
        // register table below.
        html.Append("<section class=\"section\"><h2>Summary</h2><div class=\"grid\">")
            .Append(Box("Shifts", _shifts.Count.ToString()))
            .Append(Box("Invoices", _shifts.Sum(shift => shift.InvoiceCount).ToString()))
            .Append(Box("Total Sales", CurrencyDisplay.Format(_shifts.Sum(shift => shift.TotalSales))))
            .Append(Box("Cash", CurrencyDisplay.Format(_shifts.Sum(shift => shift.CashSales))))
            .Append(Box("Card", CurrencyDisplay.Format(_shifts.Sum(shift => shift.CardSales))))
            .Append(Box("UPI", CurrencyDisplay.Format(_shifts.Sum(shift => shift.UpiSales))))
            .Append(Box("Variance", CurrencyDisplay.Format(_shifts.Sum(shift => shift.CashVariance))))
            .Append("</div></section>");

        html.Append("<section class=\"section\"><h2>Shift Register</h2><table><thead><tr><th>Shift</th><th>Status</th><th>Opened</th><th>Closed</th><th>Cashier</th><th>Invoices</th><th>Sales</th><th>Cash</th><th>Card</th><th>UPI</th><th>Credit</th><th>Variance</th></tr></thead><tbody>");
        foreach (var shift in _shifts)
        {
            // The invoice count is an int and is appended without encoding. Every string cell is
            // encoded, and dates are shown in local time.
            html.Append("<tr><td>").Append(Html(DisplayOrDash(shift.ShiftNumber))).Append("</td><td>").Append(Html(shift.Status)).Append("</td><td>").Append(Html(FormatDate(shift.OpenedAt))).Append("</td><td>").Append(Html(FormatDate(shift.ClosedAt))).Append("</td><td>").Append(Html(DisplayOrDash(shift.OpenedByName))).Append("</td><td>").Append(shift.InvoiceCount).Append("</td><td>").Append(Html(CurrencyDisplay.Format(shift.TotalSales))).Append("</td><td>").Append(Html(CurrencyDisplay.Format(shift.CashSales))).Append("</td><td>").Append(Html(CurrencyDisplay.Format(shift.CardSales))).Append("</td><td>").Append(Html(CurrencyDisplay.Format(shift.UpiSales))).Append("</td><td>").Append(Html(CurrencyDisplay.Format(shift.CreditSales))).Append("</td><td>").Append(Html(CurrencyDisplay.Format(shift.CashVariance))).Append("</td></tr>");
        }
        // The footer stamp uses the local time at export, not the time the data was loaded.
        html.Append("</tbody></table></section><footer>Exported ")
            .Append(Html(DateTime.Now.ToString("dd MMM yyyy HH:mm")))
            .Append("</footer></main>");
        return html.ToString();
    }

    private static string Box(string label, string value) => "<div class=\"box\"><span>" + Html(label) + "</span><strong>" + Html(value) + "</strong></div>";

    private static string FormatDate(DateTime? value)
    {
        // A null value yields "-". `ToLocalTime` treats a value of `Unspecified` kind as UTC.
        return value?.ToLocalTime().ToString("dd MMM yyyy HH:mm") ?? "-";
    }

    private static string DisplayOrDash(string? value)
    {
        // Null, empty or whitespace-only values all show as "-"; any other value is trimmed.
        return string.IsNullOrWhiteSpace(value) ? "-" : value.Trim();
    }

    private static string VarianceClass(decimal value)
    {
        // Variance within one cent either way counts as balanced. For example, 0.01 gives
        // "variance-ok" and -0.02 gives "variance-alert".
        return Math.Abs(value) <= 0.01m ? "variance-ok" : "variance-alert";
    }

    /// <summary>
    /// Null becomes an empty string before encoding, so callers can pass nullable fields directly.
    /// </summary>
    private static string Html(string? value) => WebUtility.HtmlEncode(value ?? string.Empty);
}
