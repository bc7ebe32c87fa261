/*
 * Backs a bill preview dialog and copies the bill as plain text to the browser clipboard.
 * CopySummaryAsync gets the text from BuildPlainText, which fills blank Bill fields with fallbacks
 * and formats amounts through the currency service, then reports the outcome in a snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using POS.Shared.Models;
using POS.Shared.Services;

namespace POS.Shared.Components.Dialogs;

public partial class CurrentBillPreviewDialog : Microsoft.AspNetCore.Components.ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    [Parameter] public CurrentBillPreviewModel Bill { get; set; } = new();
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] private CurrencyDisplayService CurrencyDisplay { get; set; } = null!;

    /// <summary>
    /// Null, empty or whitespace-only values are replaced by the fallback label.
    /// </summary>
    private static string Display(string value, string fallback)
        => string.IsNullOrWhiteSpace(value) ? fallback : value;

    private async Task CopySummaryAsync()
    {
        try
        {
            // Awaiting the call lets a browser refusal of the clipboard write arrive as an
            // exception, which the catch shows as a warning.
            await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", BuildPlainText());
            Snackbar.Add("Bill preview copied.", Severity.Success);
        }
        catch
        {
            Snackbar.Add("Copy was blocked by the browser.", Severity.Warning);
        }
    }

    private string BuildPlainText()
    {
        var lines = new List<string>
        {
            $"{Bill.BrandName} - bill preview",
            $"Outlet: {Display(Bill.OutletName, "Outlet")}",
            $"Service: {Display(Bill.ServiceMode, "Counter")}",
            string.IsNullOrWhiteSpace(Bill.TableCode) ? string.Empty : $"Table: {Bill.TableCode}",
            $"Customer: {Display(Bill.CustomerName, "Walk-in Customer")}",
            string.Empty, "Items"
        };

        // Each item gives one line, e.g. Quantity 2 and Name Tea give "2 x Tea - " and then the
        // formatted line total.
        lines.AddRange(Bill.Items.Select(item => $"{item.Quantity} x {item.Name} - {CurrencyDisplay.Format(item.LineTotal)}"));
        lines.Add(string.Empty);
        lines.Add($"Grand total: {CurrencyDisplay.Format(Bill.GrandTotal)}");
        return string.Join(Environment.NewLine, lines.Where(line => line is not null));
    }
}
