/*
 * A Blazor dialog for counting drawer cash: the user picks a note or coin value, enters how many
 * pieces there are, and adds that as a row. Rows are kept in `_lines`, one per distinct value, so
 * adding the same value again increases that row's count instead of adding a second row. Every
 * render reads `_lines`, `_selectedValue` and `_count` directly through the computed `Total`,
 * `LineTotal` and `Summary` properties, so nothing is cached between renders. "Use Total" closes
 * the dialog with a `DenominationResult` holding the summed total and a text summary, and "Cancel"
 * closes it without a result. The markup is built by hand in `BuildRenderTree` and its helper
 * fragments, with an inline style block.
 */
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using POS.Shared.Models;
using POS.Shared.Services;

namespace POS.Shared.Components.Dialogs;

/// <summary>
/// Dialog for counting drawer cash by denomination.
/// </summary>
public class DenominationCounterDialog : ComponentBase
{
    #region Parameters

    /// <summary>
    /// Supplied by the surrounding MudBlazor dialog. `Apply` and `Cancel` call it, so the component
    /// has to be shown inside a dialog that cascades this instance.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// When positive, `OnInitialized` turns this into one row with a count of 1. Zero or a negative
    /// value starts the dialog with no rows.
    /// </summary>
    [Parameter]
    public decimal StartingAmount { get; set; }

    #endregion

    #region Fields & Injected Services

    /// <summary>
    /// One entry per distinct value, in the order the rows were first added. `AddLine` merges by
    /// value, and `RemoveLine` and `SetLineCount` change it through the row objects handed to the
    /// table rows.
    /// </summary>
    private readonly List<DenominationLine> _lines = [];
    /// <summary>
    /// The value currently picked. It starts at 500, which is one of the `Denominations` entries,
    /// so one picker button starts highlighted.
    /// </summary>
    private decimal _selectedValue = 500m;
    /// <summary>
    /// The piece count that `AddLine` will use. It goes back to 1 after each successful add.
    /// </summary>
    private int _count = 1;

    /// <summary>
    /// Every amount shown in the dialog is formatted through this service, except the line totals
    /// inside `Summary`, which use a fixed `0.00` format.
    /// </summary>
    [Inject]
    private CurrencyDisplayService CurrencyDisplay { get; set; } = null!;

    #endregion

    #region Parameter Defaults

    /// <summary>
    /// Shown as the heading inside the dialog content.
    /// </summary>
    [Parameter]
    public string Title { get; set; } = "Add Denominations";

    #endregion

    #region Computed Properties

    /// <summary>
    /// Kept in descending order. The same array feeds both the picker buttons and the dropdown
    /// options, so the two always offer the same values. With ten entries, the five-column picker
    /// grid shows two rows of buttons.
    /// </summary>
    private static readonly decimal[] Denominations = [2000m, 500m, 200m, 100m, 50m, 20m, 10m, 5m, 2m, 1m];
    /// <summary>
    /// A preview only. It treats a count below 1 as 1, so a count of 0 still previews the value of
    /// one piece (500 for the 500 note), even though `AddLine` refuses to add that row.
    /// </summary>
    private decimal LineTotal => _selectedValue * Math.Max(1, _count);
    /// <summary>
    /// The sum of `Value * Count` over all rows. It is 0 when there are no rows.
    /// </summary>
    private decimal Total => _lines.Sum(line => line.Total);
    /// <summary>
    /// Joins rows in insertion order, not in the table's descending order. For example, rows 500 x
    /// 3 then 100 x 2 give the formatted 500, then " x 3 = 1500.00, ", then the formatted 100, then
    /// " x 2 = 200.00". It is empty when there are no rows.
    /// </summary>
    private string Summary => string.Join(", ", _lines.Select(line => $"{FormatValue(line.Value)} x {line.Count} = {line.Total:0.00}"));

    #endregion

    #region Lifecycle Methods

    /// <summary>
    /// Runs once, before the first render, so the starting amount shows up in the table and the
    /// total on first display.
    /// </summary>
    protected override void OnInitialized()
    {
        if (StartingAmount > 0)
        {
            // The starting amount becomes a row whose value may not be in `Denominations`, for
            // example 1234.50 x 1. A later `AddLine` only merges into it if the picked value
            // equals that exact amount.
            _lines.Add(new DenominationLine(StartingAmount, 1));
        }
    }

    #endregion

    #region Event Handlers & Methods

    /// <summary>
    /// AddLine method
    /// </summary>
    private void AddLine()
    {
        // Ignores a count of zero or below, so no zero-count or negative row ever enters `_lines`
        // from here. In that case `_count` is also left unchanged.
        if (_count <= 0)
        {
            return;
        }

        // Matches rows by exact decimal value, which is what keeps at most one row per value.
        var existing = _lines.FirstOrDefault(line => line.Value == _selectedValue);
        if (existing is null)
        {
            _lines.Add(new DenominationLine(_selectedValue, _count));
        }
        else
        {
            // Merges into the existing row: adding 500 x 3 and then 500 x 2 leaves one row of 500
            // x 5, worth 2500.
            existing.Count += _count;
        }

        // Resets the count after a successful add, so the next value picked starts at one piece.
        _count = 1;
    }

    /// <summary>
    /// SelectDenomination method
    /// </summary>
    private void SelectDenomination(decimal value)
    {
        // Triggered by a picker button click. The callback is bound to this component, so the
        // component re-renders afterwards, which moves the highlight and updates the line preview.
        _selectedValue = value;
    }

    /// <summary>
    /// DenominationButtonClass method
    /// </summary>
    private string DenominationButtonClass(decimal value)
    {
        // "active" matches the `.denom-picker-v2 button.active` style rule. Exactly one button is
        // highlighted whenever the selected value is one of `Denominations`.
        return _selectedValue == value ? "active" : string.Empty;
    }

    /// <summary>
    /// SetLineCount method
    /// </summary>
    private void SetLineCount(DenominationLine line, int value)
    {
        // Clamps edits from the row's count field to at least 1. Typing 0 or a negative number
        // leaves the row at 1, so the only way to remove a row is the delete button. The row
        // object is shared with `_lines`, so `Total` reflects the change on the next render.
        line.Count = Math.Max(1, value);
    }

    /// <summary>
    /// RemoveLine method
    /// </summary>
    private void RemoveLine(DenominationLine line)
    {
        // Removes by reference, using the same object the row template captured. Removing the last
        // row shows the empty state and disables "Use Total".
        _lines.Remove(line);
    }

    /// <summary>
    /// Apply method
    /// </summary>
    private void Apply()
    {
        // The button that calls this is disabled when there are no rows. Through the UI, the
        // result therefore always carries at least one row's worth of total and a non-empty
        // summary.
        MudDialog.Close(DialogResult.Ok(new DenominationResult(Total, Summary)));
    }

    /// <summary>
    /// Cancel method
    /// </summary>
    private void Cancel()
    {
        // Closes the dialog as cancelled, so the caller gets no `DenominationResult`.
        MudDialog.Cancel();
    }

    /// <summary>
    /// All currency display goes through this helper. Changing how the service formats amounts
    /// changes the picker, the table, the preview and the totals together.
    /// </summary>
    private string FormatValue(decimal value)
    {
        return CurrencyDisplay.Format(value);
    }

    #endregion

    #region Rendering

    /// <summary>
    /// Wraps the content and action fragments in a MudBlazor dialog, then emits the style block as
    /// raw markup after it. That style block is re-emitted on every render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers here are fixed literals, as Blazor's diffing expects. Each fragment
        // method starts its own numbering from 0 inside its own builder scope.
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderDialogContent);
        builder.AddAttribute(2, "DialogActions", (RenderFragment)RenderDialogActions);
        builder.CloseComponent();
        builder.AddMarkupContent(3, DialogStyles);
    }

    /// <summary>
    /// Lays out four parts in order: a header with the title and the running total, a two-column
    /// workspace with the input card and the summary card, and then the table of rows.
    /// </summary>
    private void RenderDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "denom-dialog-v2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "denom-head-v2");
        builder.OpenElement(4, "div");
        builder.AddMarkupContent(5, "<span>Cash Counter</span>");
        builder.OpenElement(6, "h2");
        builder.AddContent(7, Title);
        builder.CloseElement();
        builder.AddMarkupContent(8, "<p>Select a note/coin value, enter count, and use the calculated drawer total.</p>");
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "denom-total-v2");
        builder.AddMarkupContent(11, "<small>Total cash</small>");
        builder.OpenElement(12, "strong");
        builder.AddContent(13, FormatValue(Total));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "denom-workspace-v2");
        // Each region gives the helper method its own sequence-number space. Their internal
        // numbers starting at 0 therefore do not clash with this method's numbers.
        builder.OpenRegion(16);
        RenderInputCard(builder);
        builder.CloseRegion();
        builder.OpenRegion(17);
        RenderSummaryCard(builder);
        builder.CloseRegion();
        builder.CloseElement();

        builder.OpenComponent<MudTable<DenominationLine>>(18);
        // The table gets a freshly sorted sequence on each render, highest value first. `_lines`
        // itself keeps its insertion order, which is what `Summary` uses.
        builder.AddComponentParameter(19, "Items", _lines.OrderByDescending(line => line.Value));
        builder.AddComponentParameter(20, "Hover", true);
        builder.AddComponentParameter(21, "Dense", true);
        builder.AddComponentParameter(22, "Breakpoint", Breakpoint.Sm);
        builder.AddComponentParameter(23, "Class", "denom-table-v2");
        builder.AddAttribute(24, "HeaderContent", (RenderFragment)RenderTableHeader);
        builder.AddAttribute(25, "RowTemplate", (RenderFragment<DenominationLine>)RenderTableRow);
        // Shown by the table when `_lines` is empty.
        builder.AddAttribute(26, "NoRecordsContent", (RenderFragment)RenderEmptyState);
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Builds the input card: the picked-value badge, the picker buttons, the dropdown, the count
    /// field, the line-total preview, and the add button.
    /// </summary>
    private void RenderInputCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "denom-input-card-v2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "denom-input-head-v2");
        builder.AddMarkupContent(4, "<div><strong>Step 1: Pick a note or coin</strong>\r\n<small>Tap the value first, then enter how many pieces are in the drawer.</small></div>");
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "denom-picked-v2");
        builder.AddContent(7, FormatValue(_selectedValue));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "denom-picker-v2");
        // Each loop pass reuses sequence numbers 10 to 14, so buttons are matched by position.
        // This works because `Denominations` never changes.
        foreach (var value in Denominations)
        {
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "class", DenominationButtonClass(value));
            // `foreach` gives each iteration its own `value`, so each button's lambda selects its
            // own value rather than the last one in the list.
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDenomination(value)));
            builder.AddContent(14, FormatValue(value));
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "denom-entry-v2");

        builder.OpenComponent<MudSelect<decimal>>(17);
        builder.AddComponentParameter(18, "Label", "Cash value");
        builder.AddComponentParameter(19, "Variant", Variant.Outlined);
        builder.AddComponentParameter(20, "Margin", Margin.Dense);
        builder.AddComponentParameter(21, "Value", _selectedValue);
        // Keeps the dropdown and the picker buttons in sync, since both write `_selectedValue` and
        // both read it on the next render.
        builder.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { _selectedValue = value; }));
        builder.AddAttribute(23, "ChildContent", (RenderFragment)RenderDenominationOptions);
        builder.CloseComponent();

        builder.OpenComponent<MudNumericField<int>>(24);
        builder.AddComponentParameter(25, "Label", "Count");
        // `Min` constrains the field. `AddLine` still checks the count itself and ignores values
        // of 0 or below.
        builder.AddComponentParameter(26, "Min", 1);
        builder.AddComponentParameter(27, "Variant", Variant.Outlined);
        builder.AddComponentParameter(28, "Margin", Margin.Dense);
        builder.AddComponentParameter(29, "Value", _count);
        // Updates only `_count`. No row changes until "Add Row" runs `AddLine`.
        builder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { _count = value; }));
        builder.CloseComponent();

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "denom-line-preview-v2");
        builder.AddMarkupContent(33, "<span>Line total</span>");
        builder.OpenElement(34, "strong");
        builder.AddContent(35, FormatValue(LineTotal));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<MudButton>(36);
        builder.AddComponentParameter(37, "Variant", Variant.Filled);
        builder.AddComponentParameter(38, "Color", Color.Primary);
        builder.AddComponentParameter(39, "StartIcon", Icons.Material.Filled.Add);
        // Adds or merges the current value and count into `_lines`, then resets the count to 1.
        builder.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddLine));
        builder.AddAttribute(41, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Add Row")));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// One dropdown option per entry in `Denominations`, using the same formatting as the picker
    /// buttons.
    /// </summary>
    private void RenderDenominationOptions(RenderTreeBuilder builder)
    {
        foreach (var value in Denominations)
        {
            builder.OpenComponent<MudSelectItem<decimal>>(0);
            builder.AddComponentParameter(1, "Value", value);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, FormatValue(value))));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Shows the selected value, the pending piece count, the number of rows and the drawer total.
    /// The quick summary appears only when there is at least one row.
    /// </summary>
    private void RenderSummaryCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "denom-summary-card-v2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "denom-summary-grid-v2");

        builder.OpenElement(4, "div");
        builder.AddMarkupContent(5, "<span>Selected value</span>");
        builder.OpenElement(6, "strong");
        builder.AddContent(7, FormatValue(_selectedValue));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddMarkupContent(9, "<span>Pieces</span>");
        builder.OpenElement(10, "strong");
        // Shows the raw `_count`, so it can show 0 or a negative number while the line preview
        // treats that count as 1.
        builder.AddContent(11, _count);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddMarkupContent(13, "<span>Rows</span>");
        builder.OpenElement(14, "strong");
        // Counts distinct values, not pieces, because `AddLine` merges rows that have the same
        // value.
        builder.AddContent(15, _lines.Count);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddMarkupContent(17, "<span>Drawer total</span>");
        builder.OpenElement(18, "strong");
        builder.AddContent(19, FormatValue(Total));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        if (_lines.Count > 0)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "denom-toplines-v2");
            builder.AddMarkupContent(22, "<span>Quick summary</span>");
            builder.OpenElement(23, "small");
            builder.AddContent(24, Summary);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The fourth header cell is left empty; it sits above the delete buttons.
    /// </summary>
    private void RenderTableHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cash Value")));
        builder.CloseComponent();
        builder.OpenComponent<MudTh>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Count")));
        builder.CloseComponent();
        builder.OpenComponent<MudTh>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Total")));
        builder.CloseComponent();
        builder.OpenComponent<MudTh>(6);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds a fragment per row. Each closure captures that row's `DenominationLine` object, so
    /// edits and deletes act on the exact instance in `_lines`.
    /// </summary>
    private RenderFragment RenderTableRow(DenominationLine line) => builder =>
    {
        builder.OpenComponent<MudTd>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenElement(0, "strong");
            cell.AddContent(1, FormatValue(line.Value));
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudNumericField<int>>(0);
            cell.AddComponentParameter(1, "Value", line.Count);
            // The new count goes through `SetLineCount`, which clamps it to at least 1.
            cell.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<int>(this, value => SetLineCount(line, value)));
            cell.AddComponentParameter(3, "Min", 1);
            cell.AddComponentParameter(4, "Variant", Variant.Outlined);
            cell.AddComponentParameter(5, "Margin", Margin.Dense);
            cell.AddComponentParameter(6, "HideSpinButtons", true);
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenElement(0, "strong");
            cell.AddContent(1, FormatValue(line.Total));
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudIconButton>(0);
            cell.AddComponentParameter(1, "Icon", Icons.Material.Filled.Delete);
            cell.AddComponentParameter(2, "Color", Color.Error);
            cell.AddComponentParameter(3, "Size", Size.Small);
            // Deletes this row by reference. The component re-renders afterwards because the
            // callback is bound to it.
            cell.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveLine(line)));
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Static markup. It only appears when there are no rows, which is also when "Use Total" is
    /// disabled.
    /// </summary>
    private void RenderEmptyState(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"denom-empty-v2\"><span class=\"material-icons\">point_of_sale</span>\r\n<strong>No denominations added</strong>\r\n<small>Add the counted cash to calculate the shift drawer total.</small></div>");
    }

    /// <summary>
    /// Builds the dialog's action buttons: "Cancel" always works, and "Use Total" returns the
    /// result.
    /// </summary>
    private void RenderDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Text);
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(4);
        builder.AddComponentParameter(5, "Variant", Variant.Filled);
        builder.AddComponentParameter(6, "Color", Color.Primary);
        builder.AddComponentParameter(7, "StartIcon", Icons.Material.Filled.Check);
        // Disabled when `_lines` is empty, so the dialog cannot return an empty count. Note that
        // `Total` could still be 0 only if rows of value 0 existed, and neither the picker nor
        // `StartingAmount` can produce one.
        builder.AddComponentParameter(8, "Disabled", _lines.Count == 0);
        builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Apply));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Use Total")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Class names share a `denom-` prefix and `-v2` suffix, scoping these rules to this dialog's
    /// markup. The media query at 680px collapses the header, workspace, entry row and picker grids
    /// to a single column.
    /// </summary>
    private const string DialogStyles = @"<style>
    .denom-dialog-v2 {
        width: 100%;
        max-width: none;
        min-width: 0;
        display: flex;
        flex-direction: column;
        gap: 14px;
    }

    .denom-head-v2 {
        display: grid;
        grid-template-columns: minmax(0, 1fr) auto;
        justify-content: space-between;
        align-items: flex-start;
        gap: 12px;
        padding: 16px;
        border: 1px solid #c7ece2;
        border-radius: 18px;
        background: linear-gradient(135deg, #ecfdf5, #f8fafc);
    }

    .denom-head-v2 span {
        color: #0f766e;
        font-size: 12px;
        font-weight: 950;
        text-transform: uppercase;
    }

    .denom-head-v2 h2 {
        margin: 4px 0;
        color: #071426;
        font-size: 24px;
        font-weight: 950;
    }

    .denom-head-v2 p {
        margin: 0;
        color: #64748b;
        font-weight: 750;
    }

    .denom-total-v2 {
        min-width: 160px;
        padding: 12px;
        border-radius: 14px;
        background: #0f5d38;
        color: #fff;
        text-align: right;
    }

    .denom-total-v2 small,
    .denom-total-v2 strong {
        display: block;
    }

    .denom-total-v2 small {
        opacity: .82;
        font-weight: 900;
        text-transform: uppercase;
    }

    .denom-total-v2 strong {
        margin-top: 4px;
        font-size: 24px;
        font-weight: 950;
    }

    .denom-picker-v2 {
        display: grid;
        grid-template-columns: repeat(5, minmax(0, 1fr));
        gap: 8px;
    }

    .denom-picker-v2 button {
        min-height: 42px;
        border: 1px solid #d8e3dc;
        border-radius: 12px;
        background: #fff;
        color: #0f172a;
        font-weight: 900;
        cursor: pointer;
    }

    .denom-picker-v2 button.active {
        border-color: #0f766e;
        background: #ecfdf5;
        color: #0f5d38;
        box-shadow: inset 0 -3px 0 #0f766e;
    }

    .denom-workspace-v2 {
        display: grid;
        grid-template-columns: minmax(0, 1.5fr) minmax(280px, .9fr);
        gap: 14px;
        align-items: start;
    }

    .denom-input-card-v2,
    .denom-summary-card-v2 {
        padding: 14px;
        border: 1px solid #dbe7e1;
        border-radius: 16px;
        background: #ffffff;
    }

    .denom-input-head-v2 {
        display: flex;
        align-items: flex-start;
        justify-content: space-between;
        gap: 12px;
        margin-bottom: 10px;
    }

    .denom-input-head-v2 strong,
    .denom-input-head-v2 small,
    .denom-line-preview-v2 span,
    .denom-line-preview-v2 strong,
    .denom-summary-grid-v2 span,
    .denom-summary-grid-v2 strong,
    .denom-toplines-v2 span,
    .denom-toplines-v2 small {
        display: block;
    }

    .denom-input-head-v2 strong {
        color: #071426;
        font-size: 16px;
    }

    .denom-input-head-v2 small {
        margin-top: 4px;
        color: #64748b;
        font-size: 12px;
        font-weight: 800;
    }

    .denom-picked-v2 {
        padding: 6px 12px;
        border-radius: 999px;
        background: #ecfdf5;
        color: #0f766e;
        font-size: 14px;
        font-weight: 950;
        white-space: nowrap;
    }

    .denom-entry-v2 {
        display: grid;
        grid-template-columns: minmax(0, 1fr) minmax(120px, 160px) minmax(140px, 180px) auto;
        gap: 10px;
        align-items: end;
    }

    .denom-line-preview-v2 {
        padding: 10px 12px;
        border: 1px solid #dbe7e1;
        border-radius: 14px;
        background: #f8fafc;
    }

    .denom-line-preview-v2 span {
        color: #64748b;
        font-size: 11px;
        font-weight: 900;
        text-transform: uppercase;
    }

    .denom-line-preview-v2 strong {
        margin-top: 4px;
        color: #071426;
        font-size: 18px;
        font-weight: 950;
    }

    .denom-summary-grid-v2 {
        display: grid;
        grid-template-columns: repeat(2, minmax(0, 1fr));
        gap: 10px;
    }

    .denom-summary-grid-v2 div {
        padding: 12px;
        border-radius: 14px;
        background: #f8fafc;
        border: 1px solid #e2e8f0;
    }

    .denom-summary-grid-v2 span {
        color: #64748b;
        font-size: 11px;
        font-weight: 900;
        text-transform: uppercase;
    }

    .denom-summary-grid-v2 strong {
        margin-top: 4px;
        color: #071426;
        font-size: 18px;
        font-weight: 950;
    }

    .denom-toplines-v2 {
        margin-top: 12px;
        padding: 12px;
        border-radius: 14px;
        background: #f0fdfa;
        border: 1px solid #bde6d6;
    }

    .denom-toplines-v2 span {
        color: #0f766e;
        font-size: 11px;
        font-weight: 900;
        text-transform: uppercase;
    }

    .denom-toplines-v2 small {
        margin-top: 6px;
        color: #0f172a;
        font-size: 12px;
        line-height: 18px;
        font-weight: 800;
    }

    .denom-table-v2 {
        border: 1px solid #e2e8f0;
        border-radius: 16px;
        overflow: hidden;
    }

    .denom-table-v2 .mud-table-container {
        overflow-x: auto;
    }

    .denom-empty-v2 {
        display: grid;
        place-items: center;
        gap: 6px;
        min-height: 120px;
        color: #64748b;
        text-align: center;
        font-weight: 800;
    }

    .denom-empty-v2 .material-icons {
        width: 42px;
        height: 42px;
        display: inline-flex;
        align-items: center;
        justify-content: center;
        border-radius: 14px;
        background: #ecfdf5;
        color: #0f766e;
    }

    @media (max-width: 680px) {
        .denom-head-v2,
        .denom-workspace-v2,
        .denom-entry-v2,
        .denom-picker-v2 {
            grid-template-columns: 1fr;
        }
    }
</style>";

    #endregion

    #region Nested Types

    /// <summary>
    /// DenominationLine class
    /// </summary>
    private sealed class DenominationLine
    {
        /// <summary>
        /// Used both for rows added by `AddLine` and for the starting-amount row. Neither path
        /// creates a count below 1.
        /// </summary>
        public DenominationLine(decimal value, int count)
        {
            Value = value;
            Count = count;
        }

        /// <summary>
        /// Fixed after construction; `AddLine` compares against it to merge rows.
        /// </summary>
        public decimal Value { get; }
        /// <summary>
        /// Mutable so that merges and table edits can update a row in place without replacing the
        /// object the row template captured.
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Recomputed on each read. For example, a 200 row with a count of 4 gives 800.
        /// </summary>
        public decimal Total => Value * Count;
    }

    /// <summary>
    /// The payload passed back through `DialogResult.Ok`. `Total` is the sum of all rows, and
    /// `Summary` is the comma-joined text described on the `Summary` property.
    /// </summary>
    public sealed record DenominationResult(decimal Total, string Summary);

    #endregion
}
