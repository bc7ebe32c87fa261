/*
 * Shows a read-only summary of a shift so the user can confirm or abandon closing it. Every figure
 * comes from the Shift DTO and the four amount parameters; the only value computed here is
 * Variance, the gap between counted and expected cash. Confirm closes the dialog with Ok(true),
 * and Cancel ("Review Again") closes it as cancelled, leaving the closing itself to the caller.
 * Markup is built by hand in BuildRenderTree, with a style block added next to the dialog and
 * AddTile producing the labelled tiles inside their own render regions.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using POS.Shared.Dtos;

namespace POS.Shared.Components.Dialogs;

public class ShiftCloseConfirmDialog : ComponentBase
{
    /// <summary>
    /// SVG path markup passed as the Icon parameter of MudIcon and as the StartIcon of the confirm
    /// button.
    /// </summary>
    private const string ClockIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.5 14.2l2.9 1.7-.8 1.3L13 15v-5h1.5v4.2zM22 14c0 4.41-3.59 8-8 8-2.02 0-3.86-.76-5.27-2H4c-1.15 0-2-.85-2-2V9c0-1.12.89-1.96 2-2v-.5C4 4.01 6.01 2 8.5 2c2.34 0 4.24 1.79 4.46 4.08.34-.05.69-.08 1.04-.08 4.41 0 8 3.59 8 8zM6 7h5v-.74C10.88 4.99 9.8 4 8.5 4 7.12 4 6 5.12 6 6.5V7zm14 7c0-3.31-2.69-6-6-6s-6 2.69-6 6 2.69 6 6 6 6-2.69 6-6z\"/>";
    private const string ShieldIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 1L3 5v6c0 5.55 3.84 10.74 9 12 5.16-1.26 9-6.45 9-12V5l-9-4zm-2 16l-4-4 1.41-1.41L10 14.17l6.59-6.59L18 9l-8 8z\"/>";
    private const string LockIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M18 8h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2zm-6 9c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2zm3.1-9H8.9V6c0-1.71 1.39-3.1 3.1-3.1 1.71 0 3.1 1.39 3.1 3.1v2z\"/>";

    /// <summary>
    /// The class selectors are not scoped to this component, so they style any matching element in
    /// the document while the dialog is open. Below 700px wide, both grids fall back to two
    /// columns, and the third identity tile spans the full row.
    /// </summary>
    private const string Styles =
        "<style>\r\n" +
        "    .shift-close-confirm { display:flex; flex-direction:column; gap:16px; color:#0f172a; }\r\n" +
        "    .shift-close-confirm header { display:flex; gap:14px; align-items:center; padding:18px; border:1px solid #99f6e4; border-radius:18px; background:linear-gradient(135deg,#ecfdf5,#f8fafc); }\r\n" +
        "    .shift-close-confirm header small { color:#0f766e; font-weight:800; letter-spacing:.08em; }\r\n" +
        "    .shift-close-confirm h2 { margin:3px 0; font-size:1.45rem; }\r\n" +
        "    .shift-close-confirm p { margin:0; color:#64748b; }\r\n" +
        "    .shift-close-icon { display:grid; place-items:center; width:50px; height:50px; border-radius:15px; color:white; background:#0f766e; flex:0 0 auto; }\r\n" +
        "    .shift-close-identity,.shift-close-grid { display:grid; grid-template-columns:repeat(3,minmax(0,1fr)); gap:10px; }\r\n" +
        "    .shift-close-grid { grid-template-columns:repeat(4,minmax(0,1fr)); }\r\n" +
        "    .shift-close-identity div,.shift-close-grid div { padding:12px; border:1px solid #e2e8f0; border-radius:14px; background:#f8fafc; min-width:0; }\r\n" +
        "    .shift-close-identity span,.shift-close-grid span,.shift-close-total span { display:block; color:#64748b; font-size:.72rem; font-weight:800; text-transform:uppercase; }\r\n" +
        "    .shift-close-identity strong { display:block; overflow:hidden; text-overflow:ellipsis; white-space:nowrap; }\r\n" +
        "    .shift-close-total { padding:18px; border-radius:18px; color:white; background:linear-gradient(135deg,#065f46,#0f766e); }\r\n" +
        "    .shift-close-total strong { display:block; margin:4px 0; font-size:2rem; }\r\n" +
        "    .shift-close-total span,.shift-close-total small { color:#ccfbf1; }\r\n" +
        "    .shift-close-warning { display:flex; gap:10px; align-items:center; padding:13px; border:1px solid #fecaca; border-radius:14px; color:#991b1b; background:#fef2f2; }\r\n" +
        "    .shift-close-actions { display:flex; justify-content:flex-end; gap:10px; width:100%; }\r\n" +
        "    @media (max-width:700px) { .shift-close-identity,.shift-close-grid { grid-template-columns:1fr 1fr; } .shift-close-identity div:last-child { grid-column:1/-1; } }\r\n" +
        "</style>";

    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;
    /// <summary>
    /// Defaults to an empty DTO, so the markup still renders if the caller omits the parameter.
    /// </summary>
    [Parameter, EditorRequired] public ShiftSummaryDto Shift { get; set; } = new();
    /// <summary>
    /// The counted cash entered by the caller; it is compared with Shift.ExpectedCash.
    /// </summary>
    [Parameter] public decimal ClosingCash { get; set; }
    [Parameter] public decimal CardAmount { get; set; }
    [Parameter] public decimal UpiAmount { get; set; }
    [Parameter] public decimal CreditAmount { get; set; }
    /// <summary>
    /// Positive when the drawer holds more than expected. Example: ClosingCash 5000 with
    /// ExpectedCash 5200 gives -200.
    /// </summary>
    private decimal Variance => ClosingCash - Shift.ExpectedCash;
    /// <summary>
    /// N2 uses the current culture's grouping and two decimals. Under an en-US-style culture,
    /// 1234.5 shows as ₹1,234.50, and -200 shows as ₹-200.00, with the sign after the rupee sign.
    /// </summary>
    private static string Money(decimal amount) => $"₹{amount:N2}";
    private void Cancel() => MudDialog.Cancel();
    /// <summary>
    /// The only path that returns a non-cancelled result; the true value is all the caller
    /// receives.
    /// </summary>
    private void Confirm() => MudDialog.Close(DialogResult.Ok(true));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "DialogContent", (RenderFragment)BuildContent);
        builder.AddComponentParameter(2, "DialogActions", (RenderFragment)BuildActions);
        builder.CloseComponent();
        // The style block is a sibling of the MudDialog component rather than part of its content,
        // so it is emitted at sequence 3 of this builder.
        builder.AddMarkupContent(3, Styles);
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "shift-close-confirm");

        builder.OpenElement(2, "header");
        builder.OpenElement(3, "span");
        builder.AddAttribute(4, "class", "shift-close-icon");
        builder.OpenComponent<MudIcon>(5);
        builder.AddComponentParameter(6, "Icon", ClockIcon);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(7, "<div><small>ZIPPYBILL · SECURE DAY CLOSE</small>\r\n                    <h2>Confirm shift closing</h2>\r\n                    <p>Review the final system settlement before permanently closing this shift.</p></div>");
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "shift-close-identity");
        // AddTile takes an object, so string names and the ShiftNumber value render through the
        // same helper.
        AddTile(builder, 10, "Outlet", Shift.OutletName);
        AddTile(builder, 11, "Employee", Shift.OpenedByName);
        AddTile(builder, 12, "Shift", Shift.ShiftNumber);
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "shift-close-total");
        builder.AddMarkupContent(15, "<span>Final closing cash</span>");
        builder.OpenElement(16, "strong");
        builder.AddContent(17, Money(ClosingCash));
        builder.CloseElement();
        // Prints the opening cash and the cash sales as labels; no sum is computed here.
        builder.OpenElement(18, "small");
        builder.AddContent(19, "Opening ");
        builder.AddContent(20, Money(Shift.OpeningCash));
        builder.AddContent(21, " + cash earnings ");
        builder.AddContent(22, Money(Shift.CashSales));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "shift-close-grid");
        // The payment tiles show the amounts passed to the dialog, not values read from the Shift
        // DTO, apart from the total sales.
        AddTile(builder, 25, "Total sales", Money(Shift.TotalSales));
        AddTile(builder, 26, "Card", Money(CardAmount));
        AddTile(builder, 27, "UPI", Money(UpiAmount));
        AddTile(builder, 28, "Credit / Due", Money(CreditAmount));
        builder.CloseElement();

        // Any gap of at least one paisa in either direction shows the alert. Example: a Variance
        // of -0.004 stays hidden, while -0.01 or +0.01 shows it.
        if (Math.Abs(Variance) >= 0.01m)
        {
            builder.OpenComponent<MudAlert>(29);
            builder.AddComponentParameter(30, "Severity", Severity.Warning);
            builder.AddComponentParameter(31, "Variant", Variant.Outlined);
            // The fragment reads Variance when it renders, so a re-render with new parameters
            // shows the updated difference.
            builder.AddComponentParameter(32, "ChildContent", (RenderFragment)(b =>
            {
                b.AddContent(0, "Cash difference: ");
                b.OpenElement(1, "strong");
                b.AddContent(2, Money(Variance));
                b.CloseElement();
                b.AddContent(3, ". Confirm only after checking the drawer.");
            }));
            builder.CloseComponent();
        }

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "shift-close-warning");
        builder.OpenComponent<MudIcon>(35);
        builder.AddComponentParameter(36, "Icon", ShieldIcon);
        builder.CloseComponent();
        builder.AddMarkupContent(37, "<span><strong>This action is final.</strong> Billing under this shift will stop and the settlement will be saved in shift history.</span>");
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Wrapped in a div so the shift-close-actions flex rule can push both buttons to the right
    /// edge.
    /// </summary>
    private void BuildActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "shift-close-actions");
        builder.OpenComponent<MudButton>(2);
        builder.AddComponentParameter(3, "Variant", Variant.Text);
        builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Review Again")));
        builder.CloseComponent();
        builder.OpenComponent<MudButton>(6);
        builder.AddComponentParameter(7, "Variant", Variant.Filled);
        builder.AddComponentParameter(8, "Color", Color.Error);
        builder.AddComponentParameter(9, "StartIcon", LockIcon);
        builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Confirm & Close Shift")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// OpenRegion gives each call a fresh sequence space, so every tile can reuse the inner numbers
    /// 0 to 4 while callers pass one distinct outer number per tile (10–12, 25–28). A null value
    /// adds no text to the strong element, leaving only the label.
    /// </summary>
    private static void AddTile(RenderTreeBuilder builder, int sequence, string label, object? value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "span");
        builder.AddContent(2, label);
        builder.CloseElement();
        builder.OpenElement(3, "strong");
        builder.AddContent(4, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
