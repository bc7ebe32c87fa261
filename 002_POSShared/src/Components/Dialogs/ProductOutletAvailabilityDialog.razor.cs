/*
 * Shows a product's stock and selling price at each outlet in a full-page MudBlazor dialog, built
 * by hand on a RenderTreeBuilder instead of Razor markup. The parent supplies a Product and its
 * list of per-outlet availability entries. BuildRenderTree places RenderContent inside the dialog,
 * and RenderContent builds the header, summary tiles, outlet cards and footer. It calls small
 * helpers that each wrap their output in a region so their sequence numbers start again at zero.
 * Every button ends in Close, which completes the cascaded dialog instance with an Ok(true)
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components.Dialogs;

/// <summary>
/// Derives from ComponentBase with no Razor template, so the whole UI comes from BuildRenderTree
/// and the render helpers below.
/// </summary>
public class ProductOutletAvailabilityDialog : Microsoft.AspNetCore.Components.ComponentBase
{
    /// <summary>
    /// The icon constants are raw SVG element markup. MudIcon and MudIconButton take them through
    /// their Icon parameter and draw them inside their own svg element.
    /// </summary>
    private const string BackIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.41-1.41L7.83 13H20v-2z\"/>";

    private const string CloseIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>";

    private const string InventoryIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z\"/></g>";

    private const string StorefrontIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g/><g><path d=\"M21.9,8.89l-1.05-4.37c-0.22-0.9-1-1.52-1.91-1.52H5.05C4.15,3,3.36,3.63,3.15,4.52L2.1,8.89 c-0.24,1.02-0.02,2.06,0.62,2.88C2.8,11.88,2.91,11.96,3,12.06V19c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2v-6.94 c0.09-0.09,0.2-0.18,0.28-0.28C21.92,10.96,22.15,9.91,21.9,8.89z M18.91,4.99l1.05,4.37c0.1,0.42,0.01,0.84-0.25,1.17 C19.57,10.71,19.27,11,18.77,11c-0.61,0-1.14-0.49-1.21-1.14L16.98,5L18.91,4.99z M13,5h1.96l0.54,4.52 c0.05,0.39-0.07,0.78-0.33,1.07C14.95,10.85,14.63,11,14.22,11C13.55,11,13,10.41,13,9.69V5z M8.49,9.52L9.04,5H11v4.69 C11,10.41,10.45,11,9.71,11c-0.34,0-0.65-0.15-0.89-0.41C8.57,10.3,8.45,9.91,8.49,9.52z M4.04,9.36L5.05,5h1.97L6.44,9.86 C6.36,10.51,5.84,11,5.23,11c-0.49,0-0.8-0.29-0.93-0.47C4.03,10.21,3.94,9.78,4.04,9.36z M5,19v-6.03C5.08,12.98,5.15,13,5.23,13 c0.87,0,1.66-0.36,2.24-0.95c0.6,0.6,1.4,0.95,2.31,0.95c0.87,0,1.65-0.36,2.23-0.93c0.59,0.57,1.39,0.93,2.29,0.93 c0.84,0,1.64-0.35,2.24-0.95c0.58,0.59,1.37,0.95,2.24,0.95c0.08,0,0.15-0.02,0.23-0.03V19H5z\"/></g></g>";

    private const string QrCodeIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><path d=\"M15,21h-2v-2h2V21z M13,14h-2v5h2V14z M21,12h-2v4h2V12z M19,10h-2v2h2V10z M7,12H5v2h2V12z M5,10H3v2h2V10z M12,5h2V3h-2V5 z M4.5,4.5v3h3v-3H4.5z M9,9H3V3h6V9z M4.5,16.5v3h3v-3H4.5z M9,21H3v-6h6V21z M16.5,4.5v3h3v-3H16.5z M21,9h-6V3h6V9z M19,19v-3 l-4,0v2h2v3h4v-2H19z M17,12l-4,0v2h4V12z M13,10H7v2h2v2h2v-2h2V10z M14,9V7h-2V5h-2v4L14,9z M6.75,5.25h-1.5v1.5h1.5V5.25z M6.75,17.25h-1.5v1.5h1.5V17.25z M18.75,5.25h-1.5v1.5h1.5V5.25z\"/>";

    private const string ScannerIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M7,3H4v3H2V1h5V3z M22,6V1h-5v2h3v3H22z M7,21H4v-3H2v5h5V21z M20,18v3h-3v2h5v-5H20z M19,18c0,1.1-0.9,2-2,2H7 c-1.1,0-2-0.9-2-2V6c0-1.1,0.9-2,2-2h10c1.1,0,2,0.9,2,2V18z M15,8H9v2h6V8z M15,11H9v2h6V11z M15,14H9v2h6V14z\"/>";

    private const string VerifiedIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 1L3 5v6c0 5.55 3.84 10.74 9 12 5.16-1.26 9-6.45 9-12V5l-9-4zm-2 16l-4-4 1.41-1.41L10 14.17l6.59-6.59L18 9l-8 8z\"/>";

    private const string CheckIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>";

    /// <summary>
    /// The class names in this stylesheet match the class attributes set in the render methods. The
    /// media queries cut the summary tiles from four columns to two at 880px and to one at 560px.
    /// The outlet grid drops from two columns to one at 880px.
    /// </summary>
    private const string Styles =
        "<style>\r\n" +
        "    .availability-shell{min-height:100vh;background:linear-gradient(145deg,#f3f8f5 0%,#f8fbfa 55%,#edf7f3 100%);color:#143d30;display:flex;flex-direction:column}\r\n" +
        "    .availability-header{position:sticky;top:0;z-index:3;display:grid;grid-template-columns:auto 1fr auto;gap:16px;align-items:center;padding:20px 28px;color:#fff;background:linear-gradient(118deg,#073d2a 0%,#075d3c 55%,#07866f 100%);box-shadow:0 10px 30px rgba(7,61,42,.18)}\r\n" +
        "    .availability-heading span,.availability-title-row span{font-size:.7rem;font-weight:900;letter-spacing:.16em;color:#83e0c7}.availability-heading h2{margin:2px 0;font-size:1.65rem}.availability-heading p{margin:0;color:#d7eee6}\r\n" +
        "    .availability-content{width:min(1120px,calc(100% - 32px));margin:26px auto;display:grid;gap:20px;flex:1}\r\n" +
        "    .availability-summary{display:grid;grid-template-columns:repeat(4,1fr);gap:12px}.availability-summary article{display:flex;gap:13px;align-items:center;padding:18px;background:#fff;border:1px solid #d4e3dc;border-radius:17px;box-shadow:0 10px 30px rgba(13,66,50,.055)}.availability-summary article>svg{padding:10px;box-sizing:content-box;border-radius:12px;background:#e8f6f0;color:#05755e}.availability-summary div{display:grid;gap:2px;min-width:0}.availability-summary small{color:#6a7b74}.availability-summary strong{font-size:1.25rem;overflow:hidden;text-overflow:ellipsis}.availability-barcode strong{font-family:Consolas,monospace;font-size:.95rem}\r\n" +
        "    .availability-title-row{display:flex;justify-content:space-between;align-items:end;padding:4px 2px}.availability-title-row span{color:#07866f}.availability-title-row h3{margin:3px 0 0;font-size:1.35rem}.availability-legend{font-size:.82rem;color:#63766f;display:flex;align-items:center;gap:7px}.availability-legend i{width:9px;height:9px;border-radius:50%;background:#13a079;box-shadow:0 0 0 4px #dff4ec}\r\n" +
        "    .availability-grid{display:grid;grid-template-columns:repeat(2,minmax(0,1fr));gap:14px}.availability-card{padding:20px;background:#fff;border:1px solid #cfe0d8;border-radius:18px;box-shadow:0 12px 32px rgba(10,68,50,.06)}.availability-card.is-inactive{opacity:.65}.availability-card-top{display:grid;grid-template-columns:auto 1fr auto;gap:12px;align-items:center}.availability-outlet-icon{width:45px;height:45px;border-radius:14px;display:grid;place-items:center;background:linear-gradient(145deg,#e5f6ef,#d3efe4);color:#056b50}.availability-card h4{margin:2px 0 0;font-size:1.05rem}.availability-card small{color:#6a7a74;font-size:.72rem}.availability-status{padding:6px 10px;border-radius:999px;background:#e7f7f0;color:#06664d;font-size:.72rem;font-weight:800}.availability-card-values{display:grid;grid-template-columns:1fr 1fr;margin-top:18px;padding-top:16px;border-top:1px solid #e2ebe7}.availability-card-values>div{display:grid;gap:4px}.availability-card-values strong{font-size:1.25rem}.availability-card-values>div+div{padding-left:20px;border-left:1px solid #e2ebe7}\r\n" +
        "    .availability-empty{text-align:center;padding:56px 20px;background:#fff;border:1px dashed #b9d1c6;border-radius:18px}.availability-empty>svg{font-size:3rem;color:#42a68a}.availability-empty h3{margin:10px 0 4px}.availability-empty p{margin:0;color:#6a7a74}\r\n" +
        "    .availability-guidance{display:flex;gap:14px;align-items:flex-start;padding:18px 20px;background:#e8f7f1;border:1px solid #b6dece;border-radius:15px}.availability-guidance>svg{color:#08735a}.availability-guidance div{display:grid;gap:3px}.availability-guidance span{color:#526a61;line-height:1.45}\r\n" +
        "    .availability-footer{position:sticky;bottom:0;display:flex;justify-content:flex-end;padding:15px 28px;background:#fff;border-top:1px solid #d8e5df}\r\n" +
        "    @media(max-width:880px){.availability-summary{grid-template-columns:1fr 1fr}.availability-grid{grid-template-columns:1fr}}\r\n" +
        "    @media(max-width:560px){.availability-header{padding:14px}.availability-content{width:calc(100% - 20px);margin:16px auto}.availability-summary{grid-template-columns:1fr}.availability-title-row{align-items:start;gap:8px;flex-direction:column}.availability-card-values{grid-template-columns:1fr}.availability-card-values>div+div{margin-top:12px;padding:12px 0 0;border-left:0;border-top:1px solid #e2ebe7}.availability-footer{padding:12px 16px}}\r\n" +
        "</style>";

    /// <summary>
    /// Supplied when this component is shown as a MudBlazor dialog. Close depends on it, so
    /// rendering the component on its own would leave Close with nothing to complete.
    /// </summary>
    [CascadingParameter] private MudBlazor.IMudDialogInstance DialogInstance { get; set; } = default!;
    /// <summary>
    /// Used only to format each outlet's selling price. The formatting rules belong to that
    /// service.
    /// </summary>
    [Inject] private POS.Shared.Services.CurrencyDisplayService CurrencyDisplay { get; set; } = default!;

    /// <summary>
    /// EditorRequired makes the tooling warn when a caller omits it. The new() default keeps
    /// Product.Name and the barcodes readable before any value arrives.
    /// </summary>
    [Parameter, EditorRequired] public POS.Shared.Dtos.ProductDto Product { get; set; } = new();
    /// <summary>
    /// Defaults to an empty list, so the Count checks and LINQ calls never see null. An empty list
    /// selects the "No outlet assignments found" section.
    /// </summary>
    [Parameter] public System.Collections.Generic.List<POS.Shared.Dtos.ProductOutletAvailabilityDto> Availability { get; set; } = new();

    /// <summary>
    /// Sums only the active entries, so inactive outlets still appear as cards but add nothing to
    /// the headline total. Example: active 5 and 2.5 plus inactive 10 gives 7.5. An empty list
    /// gives 0.
    /// </summary>
    private decimal TotalAvailable => Availability.Where(item => item.IsActive).Sum(item => item.AvailableQuantity);

    /// <summary>
    /// Sequence numbers here are fixed constants for each call site, as Blazor's diffing requires.
    /// They must not be computed or reused when the tree is edited.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n\r\n");
        // The style block is emitted as raw markup next to the MudDialog component, not inside
        // DialogContent.
        builder.AddMarkupContent(3, Styles);
    }

    /// <summary>
    /// Renders one fixed layout: a sticky header, a main area (summary, title row, either the empty
    /// state or the outlet grid, guidance) and a sticky footer. The nesting relies on every
    /// OpenElement having a matching CloseElement in this exact order.
    /// </summary>
    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "availability-shell");

        // The back and close buttons both call the same Close handler. Pressing either one
        // finishes the dialog with the same result as Done.
        builder.OpenElement(2, "header");
        builder.AddAttribute(3, "class", "availability-header");
        RenderIconButton(builder, 4, BackIcon, "back");
        builder.AddMarkupContent(5, "\r\n                ");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "availability-heading");
        builder.AddMarkupContent(8, "<span>OUTLET STOCK</span>\r\n                    ");
        builder.OpenElement(9, "h2");
        builder.AddContent(10, Product.Name);
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n                    ");
        builder.AddMarkupContent(12, "<p>One catalogue item, with stock and availability controlled by each outlet.</p>");
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n                ");
        RenderIconButton(builder, 14, CloseIcon, "close");
        builder.CloseElement();
        builder.AddMarkupContent(15, "\r\n\r\n            ");

        builder.OpenElement(16, "main");
        builder.AddAttribute(17, "class", "availability-content");
        builder.OpenElement(18, "section");
        builder.AddAttribute(19, "class", "availability-summary");
        // The summary tiles get even sequence numbers 20 to 26, with whitespace markup on the odd
        // numbers between them. Each tile opens its own region, so the helper's inner numbers
        // cannot collide.
        RenderSummaryItem(builder, 20, null, InventoryIcon, "Available across outlets", FormatQuantity(TotalAvailable));
        builder.AddMarkupContent(21, "\r\n                    ");
        // Counts every assigned outlet, inactive ones included. This differs from the total above,
        // which skips inactive entries.
        RenderSummaryItem(builder, 22, null, StorefrontIcon, "Assigned outlets", Availability.Count.ToString());
        builder.AddMarkupContent(23, "\r\n                    ");
        // The barcode tiles pass an extra class so the CSS switches them to a monospace font.
        // Blank barcodes show "Not assigned" through DisplayBarcode.
        RenderSummaryItem(builder, 24, "availability-barcode", QrCodeIcon, "GaldaNo barcode", DisplayBarcode(Product.Barcode));
        builder.AddMarkupContent(25, "\r\n                    ");
        RenderSummaryItem(builder, 26, "availability-barcode", ScannerIcon, "Universal barcode", DisplayBarcode(Product.UniversalBarcode));
        builder.CloseElement();
        builder.AddMarkupContent(27, "\r\n\r\n                ");
        // Static markup that never changes between renders, so it is added as one markup block.
        builder.AddMarkupContent(28, "<section class=\"availability-title-row\"><div><span>LIVE AVAILABILITY</span>\r\n                        <h3>Stock by outlet</h3></div>\r\n                    <div class=\"availability-legend\"><i></i> Independent outlet balance</div></section>");

        // Only one branch renders on each pass, and the two branches use disjoint sequence ranges
        // (29–35 and 36–38). Switching between them lets the diff treat the branches as different
        // content.
        if (Availability.Count == 0)
        {
            builder.OpenElement(29, "section");
            builder.AddAttribute(30, "class", "availability-empty");
            builder.OpenComponent<MudIcon>(31);
            builder.AddComponentParameter(32, "Icon", InventoryIcon);
            builder.CloseComponent();
            builder.AddMarkupContent(33, "\r\n                        ");
            builder.AddMarkupContent(34, "<h3>No outlet assignments found</h3>\r\n                        ");
            builder.AddMarkupContent(35, "<p>Share this product with another outlet to see its independent price and stock here.</p>");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(36, "section");
            builder.AddAttribute(37, "class", "availability-grid");
            // Sorts by outlet name with the default comparer, so the order is alphabetical and
            // stays stable no matter what order the list arrives in.
            foreach (var outlet in Availability.OrderBy(item => item.OutletName))
            {
                // Every card shares sequence 38. The region that RenderOutletCard opens scopes
                // each card's inner sequence numbers, so they restart at zero for every card.
                RenderOutletCard(builder, 38, outlet);
            }
            builder.CloseElement();
        }

        // This section renders whether or not any outlets exist. It closes before the main element
        // closes.
        builder.OpenElement(39, "section");
        builder.AddAttribute(40, "class", "availability-guidance");
        builder.OpenComponent<MudIcon>(41);
        builder.AddComponentParameter(42, "Icon", VerifiedIcon);
        builder.CloseComponent();
        builder.AddMarkupContent(43, "\r\n                    ");
        builder.AddMarkupContent(44, "<div><strong>Stock remains outlet-safe</strong>\r\n                        <span>Sharing a product never duplicates quantity. Receive stock at the destination or use Stock Transfer for a recorded movement between outlets.</span></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(45, "\r\n\r\n            ");

        // The footer is sticky at the bottom through its CSS class, so Done stays visible when the
        // outlet list scrolls.
        builder.OpenElement(46, "footer");
        builder.AddAttribute(47, "class", "availability-footer");
        builder.OpenComponent<MudButton>(48);
        builder.AddComponentParameter(49, "Variant", Variant.Filled);
        builder.AddComponentParameter(50, "Color", Color.Primary);
        builder.AddComponentParameter(51, "StartIcon", CheckIcon);
        builder.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        // ChildContent is given as a render fragment that writes the text "Done". It starts its
        // own sequence numbering at 0 because it is a separate fragment.
        builder.AddAttribute(53, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Done")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Wraps one MudIconButton in a region at the caller's sequence number. This lets both header
    /// buttons reuse the same inner sequence numbers 0–4.
    /// </summary>
    private void RenderIconButton(RenderTreeBuilder builder, int sequence, string icon, string label)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudIconButton>(0);
        builder.AddComponentParameter(1, "Icon", icon);
        builder.AddComponentParameter(2, "Color", Color.Inherit);
        // Every icon button built here closes the dialog. The label only changes the aria-label,
        // not the behaviour.
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddComponentParameter(4, "aria-label", label);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Static, because it reads no component state. The icon, label and value all come from the
    /// caller.
    /// </summary>
    private static void RenderSummaryItem(RenderTreeBuilder builder, int sequence, string? cssClass, string icon, string label, string value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "article");
        // With a null cssClass no class attribute is written at all. Skipping sequence 1 is
        // allowed because sequence numbers only need to increase.
        if (cssClass is not null)
        {
            builder.AddAttribute(1, "class", cssClass);
        }
        builder.OpenComponent<MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", icon);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n                        ");
        builder.OpenElement(5, "div");
        // The label is joined into raw markup and is not encoded, so it needs markup-safe text.
        // Every caller here passes a literal. The value, by contrast, goes through AddContent and
        // is encoded as text.
        builder.AddMarkupContent(6, "<small>" + label + "</small>");
        builder.OpenElement(7, "strong");
        builder.AddContent(8, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds one outlet card from the outlet's name, its active flag, its available quantity and
    /// its selling price. It uses no other component state apart from the injected currency
    /// service.
    /// </summary>
    private void RenderOutletCard(RenderTreeBuilder builder, int sequence, ProductOutletAvailabilityDto outlet)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "article");
        // An active outlet gives "availability-card " with a trailing space. An inactive one adds
        // "is-inactive", which the CSS fades to 65% opacity.
        builder.AddAttribute(1, "class", "availability-card " + (outlet.IsActive ? string.Empty : "is-inactive"));

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "availability-card-top");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "availability-outlet-icon");
        builder.OpenComponent<MudIcon>(6);
        builder.AddComponentParameter(7, "Icon", StorefrontIcon);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(8, "\r\n                                    ");
        builder.OpenElement(9, "div");
        builder.AddMarkupContent(10, "<small>OUTLET</small>");
        builder.OpenElement(11, "h4");
        builder.AddContent(12, outlet.OutletName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n                                    ");
        builder.OpenElement(14, "span");
        builder.AddAttribute(15, "class", "availability-status");
        // The badge text comes from IsActive. An inactive outlet still shows its quantity and
        // price below the badge.
        builder.AddContent(16, outlet.IsActive ? "Available" : "Inactive");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\r\n                                ");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "availability-card-values");
        builder.OpenElement(20, "div");
        builder.AddMarkupContent(21, "<small>Available stock</small>");
        builder.OpenElement(22, "strong");
        builder.AddContent(23, FormatQuantity(outlet.AvailableQuantity));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(24, "\r\n                                    ");
        builder.OpenElement(25, "div");
        builder.AddMarkupContent(26, "<small>Selling price</small>");
        builder.OpenElement(27, "strong");
        // Shows the price for this outlet only. Each outlet keeps its own price and stock.
        builder.AddContent(28, CurrencyDisplay.Format(outlet.SellingPrice));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Null, empty or whitespace-only barcodes all become "Not assigned". Any other value is shown
    /// exactly as stored, untrimmed.
    /// </summary>
    private static string DisplayBarcode(string? barcode)
        => string.IsNullOrWhiteSpace(barcode) ? "Not assigned" : barcode;

    /// <summary>
    /// Whole values print with no decimals. Other values print with at most two decimals, using the
    /// current culture's separator. Examples: 12.000 gives "12", 2.50 gives "2.5", 3.456 gives
    /// "3.46", -4 gives "-4".
    /// </summary>
    private static string FormatQuantity(decimal value)
        => value == decimal.Truncate(value) ? value.ToString("0") : value.ToString("0.##");

    /// <summary>
    /// Completes the dialog with DialogResult.Ok(true) whichever button was pressed, so the caller
    /// cannot tell back, close and Done apart.
    /// </summary>
    private void Close() => DialogInstance.Close(DialogResult.Ok(true));
}
