/*
 * Renders a MudBlazor dialog that shows a QR code for MenuUrl, a size picker, a read-only copy of
 * the link, and Copy and Close actions. BuildRenderTree wraps BuildDialogContent in a MudDialog
 * and appends a style block. On each render the content reads MenuUrl three times:
 * ExtractTableCode supplies the title, BuildQrDataUrl supplies the image, and the text field shows
 * the raw value. The only mutable state is _qrSize, which the size buttons set and which reaches
 * the image through a CSS variable. CopyAsync uses the injected JS runtime and snackbar, and Close
 * uses the cascaded dialog instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using QRCoder;

namespace POS.Shared.Components.Dialogs;

/// <summary>
/// Hand-written render tree with no markup file, so every element, attribute and event handler is
/// emitted explicitly below.
/// </summary>
public class OutletQrCodeDialog : ComponentBase
{
    /// <summary>
    /// Cascaded by MudBlazor to content hosted as a dialog; Close depends on it being set.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = default!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    /// <summary>
    /// Everything shown is derived from this value, and nothing here modifies it.
    /// </summary>
    [Parameter]
    public string MenuUrl { get; set; } = string.Empty;

    /// <summary>
    /// Expression-bodied, so every read calls BuildQrDataUrl again and rebuilds the QR image from
    /// the current MenuUrl on each render.
    /// </summary>
    private string QrImageUrl => BuildQrDataUrl(MenuUrl);
    /// <summary>
    /// Starts at 240, which is one of the QrSizes entries, so exactly one size button is marked
    /// active on first render.
    /// </summary>
    private int _qrSize = 240;
    /// <summary>
    /// Each entry becomes one size button, and its label and the CSS width bound both come from the
    /// same number.
    /// </summary>
    private static readonly int[] QrSizes = [220, 240, 260];
    /// <summary>
    /// Feeds the --qr-size CSS variable. The stylesheet treats it as an upper bound: width is
    /// min(--qr-size, 66vw, 34dvh), or min(--qr-size, 70vw, 32dvh) up to 760px tall. On a 600px-tall
    /// viewport 32dvh is 192px, so 260 px also renders at 192px.
    /// </summary>
    private string QrPreviewStyle => $"--qr-size:{_qrSize}px";
    /// <summary>
    /// Example: a MenuUrl whose query has table=A%2012 gives "Table A 12 QR", while a URL with no
    /// table parameter gives "Outlet QR".
    /// </summary>
    private string QrTitle
    {
        get
        {
            var table = ExtractTableCode();
            return string.IsNullOrEmpty(table) ? "Outlet QR" : $"Table {table} QR";
        }
    }

    /// <summary>
    /// Sequence numbers must stay fixed for each call site so Blazor can diff renders. The fragment
    /// built by BuildDialogContent is rendered by MudDialog in its own frame sequence, so its
    /// numbers run separately from 0 to 2 and 59 here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "Class", "outlet-qr-modal");
        builder.AddAttribute(2, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.CloseComponent();
        // The style block is emitted again on every render beside the dialog, and its rules apply
        // only through the outlet-qr class names used in the content.
        builder.AddMarkupContent(59, DialogStyles);
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "outlet-qr-dialog");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "outlet-qr-head");
        builder.AddMarkupContent(7, "<div class=\"outlet-qr-brand\"><span class=\"material-icons\">qr_code_2</span></div>");
        builder.OpenElement(8, "div");
        builder.AddMarkupContent(9, "<span>Digital Menu</span>");
        builder.OpenElement(10, "strong");
        builder.AddContent(11, QrTitle);
        builder.CloseElement();
        builder.AddMarkupContent(13, "<small>Scan from a phone connected to the same network, or copy the link.</small>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "outlet-qr-preview");
        builder.AddAttribute(17, "style", QrPreviewStyle);
        builder.AddMarkupContent(18, "<div class=\"outlet-qr-ribbon\"><span class=\"material-icons\">restaurant_menu</span> <strong>Scan & Order</strong></div>");
        builder.OpenElement(19, "img");
        builder.AddAttribute(20, "src", QrImageUrl);
        builder.AddAttribute(21, "alt", "Digital menu QR code");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "outlet-qr-size-tools");
        // The foreach loop variable is fresh on each iteration, so each lambda captures its own
        // size. Because the callback's receiver is this component, a click re-renders it, which
        // moves the active class and updates the --qr-size style.
        foreach (var size in QrSizes)
        {
            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "type", "button");
            builder.AddAttribute(27, "class", size == _qrSize ? "active" : string.Empty);
            // The handler only assigns the new size. The re-render that follows the event applies
            // it, and the QR data itself stays the same.
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _qrSize = size; }));
            builder.AddContent(29, size);
            builder.AddMarkupContent(30, " px");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenComponent<MudTextField<string>>(32);
        // Value is passed with no ValueChanged binding, and ReadOnly is set, so the field only
        // displays the link.
        builder.AddComponentParameter(33, "Value", MenuUrl);
        builder.AddComponentParameter(34, "Label", "Digital menu link");
        builder.AddComponentParameter(35, "Variant", Variant.Outlined);
        builder.AddComponentParameter(36, "Margin", Margin.Dense);
        builder.AddComponentParameter(37, "ReadOnly", true);
        builder.AddComponentParameter(38, "Adornment", Adornment.End);
        builder.AddComponentParameter(39, "AdornmentIcon", Icons.Material.Filled.ContentCopy);
        // The adornment icon and the Copy Link button below run the same CopyAsync handler.
        builder.AddComponentParameter(40, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyAsync));
        builder.CloseComponent();

        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "outlet-qr-actions");

        builder.OpenComponent<MudButton>(44);
        builder.AddComponentParameter(45, "Variant", Variant.Filled);
        builder.AddComponentParameter(46, "Color", Color.Primary);
        builder.AddComponentParameter(47, "StartIcon", Icons.Material.Filled.ContentCopy);
        builder.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyAsync));
        builder.AddAttribute(49, "ChildContent", (RenderFragment)(content => content.AddContent(50, "Copy Link")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(52);
        builder.AddComponentParameter(53, "Variant", Variant.Outlined);
        builder.AddComponentParameter(54, "Color", Color.Default);
        builder.AddComponentParameter(55, "StartIcon", Icons.Material.Filled.Close);
        builder.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(57, "ChildContent", (RenderFragment)(content => content.AddContent(58, "Close")));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Returns the unescaped value of the first query item that starts with "table=", matched
    /// without regard to case, and an empty string otherwise. A relative or unparsable URL fails
    /// TryCreate and gives an empty string, as does a present but empty "table=".
    /// </summary>
    private string ExtractTableCode()
    {
        if (!Uri.TryCreate(MenuUrl, UriKind.Absolute, out var uri))
            return string.Empty;
        // The '=' is part of the prefix, so items such as "tables=5" do not match, while "TABLE=5"
        // matches.
        var prefix = "table=";
        // For an absolute URI, Query is either empty or begins with '?', which must be removed so
        // the first item can match the prefix.
        var query = uri.Query.TrimStart('?');
        var tableParam = query
            .Split('&', StringSplitOptions.RemoveEmptyEntries)
            .FirstOrDefault(item => item.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        // Example: query "outlet=3&table=A%2012" splits into two items; the second is cut after
        // six characters to "A%2012" and unescaped to "A 12".
        return tableParam == null
            ? string.Empty
            : Uri.UnescapeDataString(tableParam[prefix.Length..]);
    }

    /// <summary>
    /// Builds an SVG QR code and inlines it as a base64 data URL, so the img needs no separate
    /// request.
    /// </summary>
    private static string BuildQrDataUrl(string value)
    {
        using var generator = new QRCodeGenerator();
        // ECC level Q lets a scanner recover roughly a quarter of the symbol if it is damaged or
        // obscured, at the cost of a denser code than levels L or M.
        using var data = generator.CreateQrCode(value, QRCodeGenerator.ECCLevel.Q);
        // The argument sets the pixels drawn per module. The CSS still scales the image to its own
        // width, and object-fit keeps it square.
        var svg = new SvgQRCode(data).GetGraphic(6);
        var bytes = System.Text.Encoding.UTF8.GetBytes(svg);
        return $"data:image/svg+xml;base64,{Convert.ToBase64String(bytes)}";
    }

    /// <summary>
    /// The snackbar runs only after the awaited JS call finishes; if that call throws, the
    /// exception propagates and no success message appears.
    /// </summary>
    private async Task CopyAsync()
    {
        // Calls a page-level JavaScript function by name, so the script that defines
        // posPrint.copyText has to be loaded on the page.
        await JSRuntime.InvokeVoidAsync("posPrint.copyText", MenuUrl);
        Snackbar.Add("Digital menu link copied.", Severity.Success);
    }

    /// <summary>
    /// Closes through the cascaded instance, which is only set when this component is shown as a
    /// MudBlazor dialog.
    /// </summary>
    private void Close() => MudDialog.Close();

    /// <summary>
    /// The dialog's colour variables live on .outlet-qr-dialog and are overridden when html or body
    /// has the pos-dark-theme class. The compact rules apply when either the width is 640px or less
    /// or the height is 760px or less. In the img rules min-width wins over width: on a 400px-tall
    /// viewport 32dvh is 128px, but min(170px, 66vw) keeps the code at 170px when the viewport is
    /// wide enough. The universal box-sizing rule keeps the img padding inside that width.
    /// </summary>
    private const string DialogStyles = """
        <style>
            .outlet-qr-dialog {
                --qr-bg: #ffffff;
                --qr-panel: #f8fafc;
                --qr-frame: #111827;
                --qr-border: #e2e8f0;
                --qr-text: #0f172a;
                --qr-muted: #64748b;
                --qr-brand: #0f766e;
                box-sizing: border-box;
                width: min(430px, calc(100vw - 28px));
                max-height: calc(100dvh - 56px);
                display: grid;
                gap: 10px;
                color: var(--qr-text);
                overflow-x: hidden;
                overflow-y: auto;
            }

            .outlet-qr-dialog * {
                box-sizing: border-box;
                min-width: 0;
            }

            html.pos-dark-theme .outlet-qr-dialog,
            body.pos-dark-theme .outlet-qr-dialog {
                --qr-bg: #111827;
                --qr-panel: #0f172a;
                --qr-frame: #020617;
                --qr-border: rgba(148, 163, 184, .22);
                --qr-text: #f8fafc;
                --qr-muted: #cbd5e1;
                --qr-brand: #14b8a6;
            }

            .outlet-qr-head {
                display: grid;
                grid-template-columns: 44px minmax(0, 1fr);
                gap: 10px;
                align-items: center;
                padding: 10px;
                border: 1px solid var(--qr-border);
                border-radius: 8px;
                background:
                    radial-gradient(circle at 5% 20%, rgba(20, 184, 166, .16), transparent 34%),
                    linear-gradient(135deg, var(--qr-panel), var(--qr-bg));
            }

            .outlet-qr-head span,
            .outlet-qr-head strong,
            .outlet-qr-head small {
                display: block;
            }

            .outlet-qr-head span {
                color: var(--qr-brand);
                font-size: 11px;
                font-weight: 950;
                text-transform: uppercase;
            }

            .outlet-qr-head small {
                color: var(--qr-muted);
                font-size: 12px;
                line-height: 1.2;
            }

            .outlet-qr-brand {
                display: grid;
                place-items: center;
                width: 42px;
                height: 42px;
                border-radius: 999px;
                background: linear-gradient(135deg, #0f766e, #14b8a6);
                color: #ffffff;
                box-shadow: 0 14px 30px rgba(15, 118, 110, .2);
            }

            .outlet-qr-preview {
                position: relative;
                display: grid;
                place-items: center;
                min-height: 0;
                padding: 36px 14px 14px;
                border-radius: 8px;
                background:
                    radial-gradient(circle at 20% 16%, rgba(20, 184, 166, .24), transparent 30%),
                    radial-gradient(circle at 86% 84%, rgba(249, 115, 22, .16), transparent 30%),
                    var(--qr-frame);
                overflow: hidden;
            }

            .outlet-qr-ribbon {
                position: absolute;
                top: 12px;
                left: 12px;
                display: inline-flex;
                align-items: center;
                gap: 7px;
                min-height: 26px;
                padding: 0 9px;
                border-radius: 999px;
                background: rgba(255, 255, 255, .12);
                color: #ffffff;
                font-size: 11px;
                backdrop-filter: blur(8px);
            }

            .outlet-qr-preview img {
                width: min(var(--qr-size, 240px), 66vw, 34dvh);
                min-width: min(180px, 64vw);
                aspect-ratio: 1;
                padding: 10px;
                border-radius: 8px;
                background: #ffffff;
                object-fit: contain;
                box-shadow: 0 18px 40px rgba(0, 0, 0, .28);
            }

            .outlet-qr-size-tools {
                display: flex;
                justify-content: center;
                gap: 8px;
                flex-wrap: wrap;
            }

            .outlet-qr-size-tools button {
                min-height: 28px;
                padding: 0 10px;
                border: 1px solid var(--qr-border);
                border-radius: 999px;
                background: var(--qr-bg);
                color: var(--qr-text);
                font-weight: 800;
                cursor: pointer;
            }

            .outlet-qr-size-tools button.active {
                border-color: var(--qr-brand);
                background: rgba(15, 118, 110, .1);
                color: var(--qr-brand);
            }

            .outlet-qr-actions {
                display: flex;
                justify-content: flex-end;
                gap: 8px;
                flex-wrap: wrap;
            }

            .outlet-qr-actions .mud-button-root {
                min-height: 34px;
                border-radius: 999px;
            }

            @media (max-width: 640px), (max-height: 760px) {
                .outlet-qr-dialog {
                    width: min(430px, calc(100vw - 24px));
                    max-height: calc(100dvh - 36px);
                    gap: 10px;
                }

                .outlet-qr-head {
                    grid-template-columns: 46px minmax(0, 1fr);
                    padding: 10px;
                }

                .outlet-qr-brand {
                    width: 44px;
                    height: 44px;
                }

                .outlet-qr-preview {
                    min-height: 0;
                    padding: 34px 10px 12px;
                }

                .outlet-qr-preview img {
                    width: min(var(--qr-size, 240px), 70vw, 32dvh);
                    min-width: min(170px, 66vw);
                    padding: 9px;
                }

                .outlet-qr-actions {
                    justify-content: stretch;
                }

                .outlet-qr-actions .mud-button-root {
                    flex: 1;
                }
            }
        </style>
        """;
}
