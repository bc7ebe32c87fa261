/*
 * Builds a confirmation dialog for cancelling a running order, writing the MudBlazor render tree
 * in C# rather than Razor markup. BuildRenderTree emits a MudDialog whose DialogContent and
 * DialogActions fragments come from two builder methods, and then appends an inline style block.
 * Small static helpers wrap each icon, text, impact row and button in its own render region, so
 * they can reuse low sequence numbers. The two buttons end the surrounding dialog instance, one
 * with an Ok(true) result and one with a cancel result, for whatever code opened the dialog to
 * read.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace POS.Shared.Components.Dialogs;

public class CancelOrderConfirmDialog : ComponentBase
{
    /// <summary>
    /// Each icon constant is SVG markup passed unchanged as MudIcon's Icon parameter.
    /// DeleteForeverIcon is used twice: once in the header and once as the confirm button's
    /// StartIcon.
    /// </summary>
    private const string DeleteForeverIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zm2.46-7.12l1.41-1.41L12 12.59l2.12-2.12 1.41 1.41L13.41 14l2.12 2.12-1.41 1.41L12 15.41l-2.12 2.12-1.41-1.41L10.59 14l-2.13-2.12zM15.5 4l-1-1h-5l-1 1H5v2h14V4z\"/>";

    private const string ReceiptIcon = "<path d=\"M0,0h24v24H0V0z\" fill=\"none\"/><g><path d=\"M19.5,3.5L18,2l-1.5,1.5L15,2l-1.5,1.5L12,2l-1.5,1.5L9,2L7.5,3.5L6,2v14H3v3c0,1.66,1.34,3,3,3h12c1.66,0,3-1.34,3-3V2 L19.5,3.5z M19,19c0,0.55-0.45,1-1,1s-1-0.45-1-1v-3H8V5h11V19z\"/><rect height=\"2\" width=\"6\" x=\"9\" y=\"7\"/><rect height=\"2\" width=\"2\" x=\"16\" y=\"7\"/><rect height=\"2\" width=\"6\" x=\"9\" y=\"10\"/><rect height=\"2\" width=\"2\" x=\"16\" y=\"10\"/></g>";

    private const string TableIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M21.96,9.73l-1.43-5C20.41,4.3,20.02,4,19.57,4H4.43C3.98,4,3.59,4.3,3.47,4.73l-1.43,5C1.86,10.36,2.34,11,3,11h2.2L4,20 h2l0.67-5h10.67L18,20h2l-1.2-9H21C21.66,11,22.14,10.36,21.96,9.73z M6.93,13l0.27-2h9.6l0.27,2H6.93z\"/></g></g>";

    private const string ParkedDraftIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z\"/></g>";

    private const string WarningIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><path d=\"M12,5.99L19.53,19H4.47L12,5.99 M12,2L1,21h22L12,2L12,2z\"/><polygon points=\"13,16 11,16 11,18 13,18\"/><polygon points=\"13,10 11,10 11,15 13,15\"/></g></g></g>";

    /// <summary>
    /// These rules sit in a plain style element, so they apply to the whole page while the dialog
    /// is rendered. Every selector is prefixed with a cancel-order class to limit its reach. Below
    /// 560px the action grid drops to one column, so the two buttons stack.
    /// </summary>
    private const string DialogStyles = @"<style>
    .cancel-order-dialog .mud-dialog {
        border-radius: 24px;
        overflow: hidden;
        border: 1px solid rgba(220, 38, 38, 0.16);
        box-shadow: 0 24px 80px rgba(15, 23, 42, 0.24);
    }

    .cancel-order-dialog .mud-dialog-content {
        padding: 26px 28px 16px;
    }

    .cancel-order-dialog .mud-dialog-actions {
        padding: 0 28px 28px;
    }

    .cancel-order-shell {
        display: grid;
        gap: 18px;
    }

    .cancel-order-header {
        display: flex;
        gap: 16px;
        align-items: center;
    }

    .cancel-order-icon {
        width: 54px;
        height: 54px;
        border-radius: 18px;
        display: grid;
        place-items: center;
        color: #c2410c;
        background: linear-gradient(145deg, #fff7ed, #fee2e2);
        border: 1px solid rgba(248, 113, 113, 0.24);
        box-shadow: 0 14px 30px rgba(248, 113, 113, 0.18);
        flex: 0 0 auto;
    }

    .cancel-order-title-group {
        min-width: 0;
    }

    .cancel-order-title {
        font-weight: 800;
        letter-spacing: 0;
        color: #111827;
        line-height: 1.1;
    }

    .cancel-order-token {
        margin-top: 8px;
        display: inline-flex;
        align-items: center;
        max-width: 100%;
        border-radius: 999px;
        padding: 6px 12px;
        font-size: 0.82rem;
        font-weight: 800;
        letter-spacing: 0.02em;
        color: #0f766e;
        background: #e6fffb;
        border: 1px solid rgba(13, 148, 136, 0.22);
        white-space: nowrap;
        overflow: hidden;
        text-overflow: ellipsis;
    }

    .cancel-order-message {
        color: #475569;
        line-height: 1.55;
        font-weight: 600;
    }

    .cancel-order-impact {
        display: grid;
        gap: 10px;
        padding: 14px;
        border-radius: 18px;
        background: linear-gradient(145deg, #f8fafc, #f1f5f9);
        border: 1px solid rgba(148, 163, 184, 0.22);
    }

    .cancel-order-impact-row {
        display: flex;
        align-items: center;
        gap: 10px;
        color: #334155;
        font-size: 0.92rem;
        font-weight: 700;
    }

    .cancel-order-impact-row .mud-icon-root {
        color: #0f766e;
    }

    .cancel-order-warning {
        display: flex;
        align-items: center;
        gap: 10px;
        border-radius: 16px;
        padding: 12px 14px;
        color: #9a3412;
        background: #fff7ed;
        border: 1px solid rgba(251, 146, 60, 0.32);
        font-weight: 800;
    }

    .cancel-order-actions {
        display: grid;
        grid-template-columns: 1fr 1fr;
        gap: 12px;
        width: 100%;
    }

    .cancel-order-keep,
    .cancel-order-confirm {
        min-height: 48px;
        border-radius: 16px;
        font-weight: 800;
    }

    .cancel-order-confirm {
        box-shadow: 0 16px 30px rgba(220, 38, 38, 0.22);
    }

    @media (max-width: 560px) {
        .cancel-order-dialog .mud-dialog-content {
            padding: 22px 20px 14px;
        }

        .cancel-order-dialog .mud-dialog-actions {
            padding: 0 20px 22px;
        }

        .cancel-order-actions {
            grid-template-columns: 1fr;
        }
    }
</style>";

    /// <summary>
    /// MudBlazor cascades this dialog instance into the component; the null! only quiets the
    /// compiler. It is read only by the button handlers, which run after the cascade has been set.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// Shown in the header pill only when it holds non-whitespace text.
    /// </summary>
    [Parameter] public string OrderTitle { get; set; } = string.Empty;

    /// <summary>
    /// This default applies when the caller passes no Message. Unlike OrderTitle it is rendered
    /// without a blank check, so an empty value gives an empty paragraph.
    /// </summary>
    [Parameter] public string Message { get; set; } = "This removes the running order and releases any linked table or parked draft.";

    /// <summary>
    /// Sequence numbers are fixed literals, so Blazor's diff can match each frame to the same code
    /// location on every render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "Class", "cancel-order-dialog");
        // Method groups are cast to RenderFragment, so the dialog calls them with its own builder
        // wherever it places its content and action slots.
        builder.AddAttribute(2, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
        // The style markup is a sibling that follows the dialog component, not a child of it.
        builder.AddMarkupContent(4, DialogStyles);
    }

    /// <summary>
    /// Produces, in order: a header (icon plus title group), the message, a panel of three impact
    /// rows, and a warning strip. Every element opened here is closed before the method returns.
    /// </summary>
    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cancel-order-shell");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "cancel-order-header");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "cancel-order-icon");
        AddIcon(builder, 6, DeleteForeverIcon, Size.Medium);
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "cancel-order-title-group");
        AddText(builder, 9, Typo.h5, "cancel-order-title", "Cancel running order?");
        // Sequences 10 to 12 belong only to this branch. When the title is blank they are skipped
        // entirely, and the diff still lines up because numbers 13 onward stay the same.
        if (!string.IsNullOrWhiteSpace(OrderTitle))
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "cancel-order-token");
            builder.AddContent(12, OrderTitle);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        AddText(builder, 13, Typo.body1, "cancel-order-message", Message);

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "cancel-order-impact");
        // Each row gets its own outer sequence (16, 17, 18), because AddImpactRow restarts
        // numbering at 0 inside its region.
        AddImpactRow(builder, 16, ReceiptIcon, "Running items will be removed from the cart.");
        AddImpactRow(builder, 17, TableIcon, "Any linked table will become available again.");
        AddImpactRow(builder, 18, ParkedDraftIcon, "Any parked draft for this order will be cleared.");
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "cancel-order-warning");
        AddIcon(builder, 21, WarningIcon, Size.Small);
        builder.OpenElement(22, "span");
        builder.AddContent(23, "This action cannot be undone.");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Two buttons share one grid, two columns wide, or one column on narrow screens. Keep has no
    /// start icon; Cancel carries the delete icon and uses the error color.
    /// </summary>
    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cancel-order-actions");
        AddButton(builder, 2, Variant.Outlined, Color.Primary, "cancel-order-keep", null, KeepOrder, "Keep order");
        AddButton(builder, 3, Variant.Filled, Color.Error, "cancel-order-confirm", DeleteForeverIcon, CancelOrder, "Cancel order");
        builder.CloseElement();
    }

    /// <summary>
    /// OpenRegion gives the caller's sequence number one slot and starts a fresh numbering scope.
    /// That is why every helper can use 0, 1, 2 internally without clashing with its caller or with
    /// other helpers.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder builder, int sequence, string icon, Size size)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudIcon>(0);
        builder.AddComponentParameter(1, "Icon", icon);
        builder.AddComponentParameter(2, "Size", size);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddText(RenderTreeBuilder builder, int sequence, Typo typo, string cssClass, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", typo);
        builder.AddComponentParameter(2, "Class", cssClass);
        // The lambda captures text, so each render builds a new fragment that writes that string
        // as MudText's child content.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddImpactRow(RenderTreeBuilder builder, int sequence, string icon, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cancel-order-impact-row");
        AddIcon(builder, 2, icon, Size.Small);
        builder.OpenElement(3, "span");
        builder.AddContent(4, text);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Only the onClick Action reaches the handler; the MouseEventArgs from the click are
    /// discarded.
    /// </summary>
    private void AddButton(RenderTreeBuilder builder, int sequence, Variant variant, Color color, string cssClass, string? startIcon, Action onClick, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", variant);
        builder.AddComponentParameter(2, "Color", color);
        // Sequence 3 is emitted only when an icon is given. MudButton then keeps its own StartIcon
        // default for the Keep button.
        if (startIcon is not null)
        {
            builder.AddComponentParameter(3, "StartIcon", startIcon);
        }
        builder.AddComponentParameter(4, "Class", cssClass);
        // Passing this as the receiver ties the callback to this component, so Blazor re-renders
        // it after the handler runs.
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The dialog closes with an Ok result carrying true. A caller that awaits the dialog's result
    /// can treat that as confirmation to cancel the order.
    /// </summary>
    private void CancelOrder() => MudDialog.Close(DialogResult.Ok(true));

    /// <summary>
    /// The dialog ends as cancelled and no data is returned, which tells the caller to leave the
    /// order as it is.
    /// </summary>
    private void KeepOrder() => MudDialog.Cancel();
}
