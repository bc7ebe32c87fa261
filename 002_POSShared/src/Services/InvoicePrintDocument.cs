/*
 * Renders one invoice as a printable receipt in three forms: an HTML fragment, a full HTML preview
 * document with extra scale and density styles, and a plain-text summary sized to a character
 * width. All inputs come in through the constructor, and a print route, when given, overrides the
 * receipt template's paper profile, print template, font scale, density, safe width and line
 * width. The HTML builder picks a thermal or a professional page layout from the normalized paper
 * profile, and switches to a separate GST legal layout when every GST condition holds. Shared
 * helpers supply item names, tax splits, QR images, amounts in words and HTML encoding, so all
 * three outputs use the same derived values.
 */
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using POS.Shared.Dtos;
using POS.Shared.Enums;
using QRCoder;

namespace POS.Shared.Services;

/// <summary>
/// Immutable view over one invoice and its print settings; every output is rebuilt on each call,
/// and nothing is cached between calls. _receiptRoute and _paymentOrder may be null. When
/// _paymentOrder is given, its UPI payload takes the place of a payment QR built from the template.
/// </summary>
public sealed class InvoicePrintDocument(
    InvoiceDetailDto Invoice,
    ReceiptTemplateSettingsDto _receiptTemplate,
    PrintRouteDto? _receiptRoute,
    ClientTaxProfileDto _taxProfile,
    CurrencyDisplayService CurrencyDisplay,
    bool IsReprint = false,
    PaymentOrderDto? _paymentOrder = null)
{
    /// <summary>
    /// GST rows, columns, tax lines and the legal layout appear only when the client's tax profile
    /// says it is GST registered.
    /// </summary>
    private bool GstEnabled => _taxProfile.IsGstRegistered;

    /// <summary>
    /// Route profile first, then the template default, always reduced to one of the known profile
    /// names; an unknown name becomes Thermal80.
    /// </summary>
    private string EffectivePaperProfile
        => NormalizePaperProfile(_receiptRoute?.PaperProfile, _receiptTemplate.DefaultPaperProfile);

    /// <summary>
    /// Method of the first captured payment, or the text "Not captured" when the invoice has no
    /// payments.
    /// </summary>
    private string PrimaryPaymentMethod
        => Invoice.Payments.FirstOrDefault()?.Method.ToString() ?? "Not captured";

    /// <summary>
    /// Builds the full preview page: the layout HTML is wrapped by BuildPreviewDocument, then a
    /// style block made from the route or template print settings is spliced in.
    /// </summary>
    public string HtmlDocument() {
        // Font scale is a percent clamped to 85–130 and turned into a factor, so 110 becomes 1.10
        // and 200 is capped at 1.30; it is written with the invariant culture so the CSS always
        // uses a dot.
        var previewScale = (decimal)Math.Clamp(_receiptRoute?.FontScale ?? _receiptTemplate.FontScale, 85, 130) / 100m;
        // Density is kept to 1–5; only 4 and 5 change the output below.
        var density = Math.Clamp(_receiptRoute?.PrintDensity ?? _receiptTemplate.PrintDensity, 1, 5);
        // Safe width in millimetres, clamped to 0–120; 0 means no width rule is added.
        var printWidth = Math.Clamp(_receiptRoute?.SafeWidthMm ?? _receiptTemplate.SafeWidthMm, 0, 120);
        // The [class*="--thermal"] selector matches only the receipt-print--thermalNN classes from
        // PrintProfileCssClass, so the font size, density and width rules change thermal receipts
        // and leave page layouts alone.
        var scaleCss = new StringBuilder(".receipt-print{--zb-print-scale:")
            .Append(previewScale.ToString("0.00", CultureInfo.InvariantCulture))
            .Append(";}")
            .Append(".receipt-print[class*=\"--thermal\"]{font-size:calc(10.4px * var(--zb-print-scale));}");
        // At density 4 and above, thermal text is made heavier with maximum weight and a thin
        // horizontal shadow.
        if (density >= 4) scaleCss.Append(".receipt-print[class*=\"--thermal\"]{font-weight:900;text-shadow:.18px 0 #000;}");
        // Density 5 appends a second rule with the same selector; coming later, its two-way shadow
        // replaces the density-4 shadow.
        if (density >= 5) scaleCss.Append(".receipt-print[class*=\"--thermal\"]{text-shadow:.25px 0 #000,0 .18px #000;}");
        // For example, a safe width of 72 gives width:72mm and max-width:72mm on the receipt.
        if (printWidth > 0) scaleCss.Append(".receipt-print[class*=\"--thermal\"]{width:").Append(printWidth).Append("mm;max-width:").Append(printWidth).Append("mm;}");
        // String.Replace acts on every ordinal match of "</head>", so the styles land just before
        // each one; if the preview page has no "</head>", no extra style is added.
        return BuildPreviewDocument(BuildPrintHtml()).Replace("</head>", "<style>" + scaleCss + "</style></head>", StringComparison.Ordinal);
    }

    /// <summary>
    /// Bare layout HTML with no page wrapper and no injected scale styles.
    /// </summary>
    public string HtmlContent()
        => BuildPrintHtml();

    /// <summary>
    /// Plain-text receipt for character printers, using the route or template line width.
    /// </summary>
    public string TextContent()
        => BuildTextSummary();

    /// <summary>
    /// Exposes the normalized profile so callers can pick paper settings that match the chosen
    /// layout.
    /// </summary>
    public string PaperProfile => EffectivePaperProfile;

    /// <summary>
    /// Builds the receipt body in document order: header, meta rows, items, totals and settlement,
    /// optional GST split and payments, terms, QR codes, signatures, then footer. Each section is
    /// switched on by template flags, GstEnabled or IsProfessionalLayout.
    /// </summary>
    private string BuildPrintHtml()
    {
        // The GST legal layout replaces the whole body, including its own inline stylesheet, when
        // UseGstLegalDetailedTemplate holds.
        if (UseGstLegalDetailedTemplate) return BuildGstLegalDetailedHtml();

        var sb = new StringBuilder();
        // The route template wins whenever the route supplies one; it sets CSS classes and data
        // attributes here and the accent colour in the preview.
        var template = _receiptRoute?.PrintTemplate ?? _receiptTemplate.PrintTemplate;
        var density = Math.Clamp(_receiptRoute?.PrintDensity ?? _receiptTemplate.PrintDensity, 1, 5);

        // Every setting that sets the look is written as a class; CssToken turns free text into a
        // lowercase hyphenated token, so "Corporate Navy" becomes template-corporate-navy.
        sb.Append("<main class=\"receipt-print ")
          .Append(PrintProfileCssClass(EffectivePaperProfile))
          .Append(IsProfessionalLayout ? " receipt-print--professional" : string.Empty)
          .Append(" template-").Append(CssToken(template))
          .Append(" paper-").Append(CssToken(EffectivePaperProfile))
          .Append(" density-").Append(density)
          .Append(" content-").Append(CssToken(_receiptTemplate.ContentStyle))
          .Append("\" data-theme=\"").Append(Html(template))
          .Append("\" data-layout=\"").Append(Html(_receiptTemplate.ContentStyle))
          .Append("\">");
        sb.Append("<header class=\"receipt-print__header\">");
        sb.Append("<div class=\"receipt-print__brand\">");
        sb.Append("<h1>").Append(Html(_receiptTemplate.BusinessName)).Append("</h1>");
        // Page layouts show address, contacts and specialization under the business name; thermal
        // layouts show only the invoice number there.
        if (IsProfessionalLayout)
        {
            // Blank parts are dropped before joining, so a missing second address line leaves no
            // trailing comma; if all are blank, an empty paragraph is still written.
            sb.Append("<p>").Append(Html(string.Join(", ", new[] {
                _receiptTemplate.AddressLine1,
                _receiptTemplate.AddressLine2
            }.Where(value => !string.IsNullOrWhiteSpace(value))))).Append("</p>");
            sb.Append("<p>").Append(Html(string.Join(" · ", new[] {
                _receiptTemplate.PhoneNumber,
                _receiptTemplate.Email,
                _receiptTemplate.Website
            }.Where(value => !string.IsNullOrWhiteSpace(value))))).Append("</p>");
            if (!string.IsNullOrWhiteSpace(_receiptTemplate.BusinessSpecialization))
                sb.Append("<p class=\"receipt-print__brand-specialization\"><strong>").Append(Html(_receiptTemplate.BusinessSpecialization)).Append("</strong></p>");
        }
        else
        {
            // On thermal receipts the invoice number sits under the brand name, and it also
            // appears again in the meta rows.
            sb.Append("<p>").Append(Html(Invoice.InvoiceNumber)).Append("</p>");
        }
        sb.Append("</div>");
        // The first tag is the document title on page layouts and the paper size label on thermal
        // layouts.
        sb.Append("<div class=\"receipt-print__header-tags\">")
          .Append("<span class=\"receipt-print__tag\">").Append(Html(IsProfessionalLayout ? _receiptTemplate.DocumentTitle : PaperProfileLabel(EffectivePaperProfile))).Append("</span>");
        if (IsProfessionalLayout && !string.IsNullOrWhiteSpace(_receiptTemplate.TaxNumber))
            sb.Append("<small class=\"receipt-print__tax-id\">").Append(Html(_receiptTemplate.TaxNumberLabel + ": " + _receiptTemplate.TaxNumber)).Append("</small>");
        // In "Payment link" mode the invoice QR is left out here, because payment QRs are handled
        // separately by CanShowPaymentQr.
        if (IsProfessionalLayout && _receiptTemplate.ShowQrCode && _receiptTemplate.QrCodeMode != "Payment link")
            sb.Append("<span class=\"receipt-print__header-qr\"><img src=\"").Append(Html(BuildInvoiceQrDataUri()))
              .Append("\" alt=\"Invoice QR code\"><small>")
              .Append(Html(_receiptTemplate.QrCodeMode == "Custom URL / text" ? "Scan for details" : "Verify invoice"))
              .Append("</small></span>");
        // Thermal receipts always show a status tag with either "Reprint" or the payment status;
        // page layouts show it only for reprints when the template asks for the reprint label.
        if (!IsProfessionalLayout || (IsReprint && _receiptTemplate.ShowReprintLabel))
            sb.Append("<span class=\"receipt-print__tag receipt-print__tag--status\">").Append(Html(IsReprint ? "Reprint" : Invoice.PaymentStatus.ToString())).Append("</span>");
        sb.Append("</div></header>");

        // Meta rows are label and value pairs; values go through Html, so a null value shows as an
        // empty strong element.
        sb.Append("<section class=\"receipt-print__meta\">");
        sb.Append(PrintMetaRow("Invoice", Invoice.InvoiceNumber));
        sb.Append(PrintMetaRow("Date", Invoice.InvoiceDate.ToLocalTime().ToString("dd MMM yyyy hh:mm tt")));
        if (_receiptTemplate.ShowCustomerName)
            sb.Append(PrintMetaRow("Customer", Invoice.CustomerName));
        // Recipient GST rows appear only for a registered seller and a customer with a GSTIN; the
        // legal name falls back to the customer name.
        if (GstEnabled && !string.IsNullOrWhiteSpace(Invoice.CustomerGstin))
        {
            sb.Append(PrintMetaRow("Customer GSTIN", Invoice.CustomerGstin));
            sb.Append(PrintMetaRow("Legal name", string.IsNullOrWhiteSpace(Invoice.CustomerLegalName) ? Invoice.CustomerName : Invoice.CustomerLegalName));
            sb.Append(PrintMetaRow("GST document", Invoice.GstDocumentType));
        }
        // Place of supply and supply type are tied to PlaceOfSupply, not to the customer GSTIN, so
        // an unregistered customer can still get them.
        if (GstEnabled && !string.IsNullOrWhiteSpace(Invoice.PlaceOfSupply))
        {
            sb.Append(PrintMetaRow("Place of supply", Invoice.PlaceOfSupply));
            sb.Append(PrintMetaRow("Supply type", Invoice.GstSupplyType));
        }
        if (_receiptTemplate.ShowOutletName)
            sb.Append(PrintMetaRow("Outlet", Invoice.OutletName));
        if (_receiptTemplate.ShowServiceMode)
            sb.Append(PrintMetaRow("Service", Invoice.ServiceMode));
        sb.Append(PrintMetaRow("Items", Invoice.ItemCount.ToString()));
        sb.Append("</section>");

        // Page layouts render a numbered table; thermal layouts render one stacked card per item
        // so it fits narrow paper.
        sb.Append("<section class=\"receipt-print__section receipt-print__line-items\"><h2>Items</h2>");
        if (IsProfessionalLayout)
        {
            sb.Append("<table class=\"receipt-print__table\"><thead><tr><th>#</th><th>Particular</th>");
            // The HSN header and HSN cells use the same flag, so header and body columns stay
            // aligned; the GST column works the same way.
            if (_receiptTemplate.ShowHsnCode) sb.Append("<th>HSN</th>");
            sb.Append("<th>Qty</th><th>Rate</th>");
            if (GstEnabled) sb.Append("<th>GST</th>");
            sb.Append("<th>Amount</th></tr></thead><tbody>");
            // Running row number starting at 1; it is pre-incremented inside the loop.
            var itemNumber = 0;
            foreach (var item in Invoice.Items)
            {
                sb.Append("<tr><td>").Append(++itemNumber).Append("</td><td>").Append(Html(DisplayItemName(item))).Append("</td>");
                if (_receiptTemplate.ShowHsnCode) sb.Append("<td>").Append(Html(item.HsnCode)).Append("</td>");
                sb.Append("<td>").Append(item.Quantity).Append("</td><td>").Append(Html(CurrencyDisplay.Format(item.UnitPrice))).Append("</td>");
                if (GstEnabled) sb.Append("<td>").Append(item.TaxRate.ToString("0.##")).Append("%</td>");
                sb.Append("<td>").Append(Html(CurrencyDisplay.Format(item.LineTotal))).Append("</td></tr>");
            }
            sb.Append("</tbody></table>");
        }
        else
        {
            // Each card shows the name and line total on one row, then quantity times unit price,
            // and, with GST, a per-item tax line.
            sb.Append("<div class=\"receipt-print__items\">");
            foreach (var item in Invoice.Items)
            {
                sb.Append("<article class=\"receipt-print__item\">")
                  .Append("<div class=\"receipt-print__item-top\"><strong>")
                  .Append(Html(DisplayItemName(item)))
                  .Append("</strong><strong>")
                  .Append(Html(CurrencyDisplay.Format(item.LineTotal)))
                  .Append("</strong></div>")
                  .Append("<div class=\"receipt-print__item-sub\"><span>")
                  .Append(Html($"{item.Quantity} x {CurrencyDisplay.Format(item.UnitPrice)}"))
                  .Append("</span>");

                if (GstEnabled)
                    sb.Append("<span>").Append(Html(TaxLine(item))).Append("</span>");

                sb.Append("</div></article>");
            }
            sb.Append("</div>");
        }
        sb.Append("</section>");

        // Totals rows come from PrintTotalRow; only Grand total, and Balance due when positive,
        // get the emphasis class.
        sb.Append("<section class=\"receipt-print__section\"><h2>Totals</h2><div class=\"receipt-print__totals\">");
        sb.Append(PrintTotalRow("Sub total", CurrencyDisplay.Format(Invoice.SubTotal)));
        sb.Append(PrintTotalRow("Discount", CurrencyDisplay.Format(Invoice.Discount)));
        // The coupon row shows the code, plus the coupon name when one exists.
        if (!string.IsNullOrWhiteSpace(Invoice.CouponCode))
            sb.Append(PrintTotalRow("Coupon", CouponReceiptLabel));
        if (GstEnabled)
        {
            // Page layouts with the breakdown flag list one row per tax component and rate;
            // otherwise a single Tax row is shown. Thermal receipts get the split later in their
            // own section.
            if (IsProfessionalLayout && _receiptTemplate.ShowTaxBreakdown && TaxBreakdownRows.Count > 0)
            {
                foreach (var row in TaxBreakdownRows)
                    sb.Append(PrintTotalRow(row.Label, CurrencyDisplay.Format(row.Amount)));
            }
            else
            {
                sb.Append(PrintTotalRow("Tax", CurrencyDisplay.Format(Invoice.Tax)));
            }
        }
        sb.Append(PrintTotalRow("Grand total", CurrencyDisplay.Format(Invoice.GrandTotal), true));
        // Paid is the sum of all captured payment amounts, so it can differ from GrandTotal minus
        // BalanceDue if the stored values disagree.
        sb.Append(PrintTotalRow("Paid", CurrencyDisplay.Format(Invoice.Payments.Sum(payment => payment.Amount))));
        // Sales returns leave out Balance due and show refund rows instead.
        if (!Invoice.IsSalesReturn)
            sb.Append(PrintTotalRow("Balance due", CurrencyDisplay.Format(Invoice.BalanceDue), Invoice.BalanceDue > 0));
        sb.Append(PrintTotalRow("Service mode", Invoice.ServiceMode));
        // When a return has no linked original invoice it is labelled "Manual return", and a
        // missing refund method shows "Pending".
        if (Invoice.IsSalesReturn)
        {
            sb.Append(PrintTotalRow("Original invoice", Invoice.OriginalInvoiceNumber ?? "Manual return"));
            sb.Append(PrintTotalRow("Refunded", CurrencyDisplay.Format(Invoice.RefundAmount)));
            sb.Append(PrintTotalRow("Refund mode", Invoice.RefundMethod?.ToString() ?? "Pending"));
            sb.Append(PrintTotalRow("Refund status", string.IsNullOrWhiteSpace(Invoice.RefundStatus)
                ? Invoice.PaymentStatus.ToString()
                : Invoice.RefundStatus));
        }
        sb.Append("</div>");
        // Settlement notes for page layouts: amount in words, bank details and a payment QR, each
        // behind its own switch.
        if (IsProfessionalLayout)
        {
            sb.Append("<div class=\"receipt-print__settlement-details\">");
            if (_receiptTemplate.ShowAmountInWords)
                sb.Append("<div class=\"receipt-print__settlement-note\"><strong>Amount in words</strong><span>")
                  .Append(Html(ToIndianCurrencyWords(Invoice.GrandTotal))).Append("</span></div>");
            // Bank details are printed when the flag is on and at least one of name, account
            // number or IFSC has a value; the account holder name alone does not count.
            if (_receiptTemplate.ShowBankDetails && new[]
                {
                    _receiptTemplate.BankName,
                    _receiptTemplate.BankAccountNumber,
                    _receiptTemplate.BankIfsc
                }.Any(value => !string.IsNullOrWhiteSpace(value)))
            {
                sb.Append("<div class=\"receipt-print__settlement-note\"><strong>Bank details</strong>")
                  .Append("<span>").Append(Html(_receiptTemplate.BankName)).Append(" · ").Append(Html(_receiptTemplate.BankAccountName)).Append("</span>")
                  .Append("<span>A/C: ").Append(Html(_receiptTemplate.BankAccountNumber)).Append(" · IFSC: ").Append(Html(_receiptTemplate.BankIfsc)).Append("</span>")
                  .Append("</div>");
            }
            // Payment QR only for an unpaid balance on a non-return invoice with a valid UPI ID;
            // see CanShowPaymentQr.
            if (CanShowPaymentQr)
                sb.Append("<div class=\"receipt-print__payment-qr\"><img src=\"").Append(Html(BuildPaymentQrDataUri())).Append("\" alt=\"UPI payment QR\">")
                  .Append("<span><strong>Scan to pay ").Append(Html(CurrencyDisplay.Format(Invoice.BalanceDue))).Append("</strong><small>UPI · ").Append(Html(Invoice.InvoiceNumber)).Append("</small></span></div>");
            sb.Append("</div>");
        }
        sb.Append("</section>");

        // Thermal receipts list the GST split as a separate section, since their totals block
        // shows only one Tax row.
        if (!IsProfessionalLayout && GstEnabled && TaxBreakdownRows.Count > 0)
        {
            sb.Append("<section class=\"receipt-print__section\"><h2>GST Split</h2><div class=\"receipt-print__totals\">");
            foreach (var row in TaxBreakdownRows)
                sb.Append(PrintTotalRow(row.Label, CurrencyDisplay.Format(row.Amount)));
            sb.Append("</div></section>");
        }

        // The per-method payment list is printed only on thermal receipts.
        if (!IsProfessionalLayout && _receiptTemplate.ShowPaymentDetails && Invoice.Payments.Count > 0)
        {
            sb.Append("<section class=\"receipt-print__section\"><h2>Payments</h2><div class=\"receipt-print__totals\">");
            foreach (var payment in Invoice.Payments)
                sb.Append(PrintTotalRow(payment.Method.ToString(), CurrencyDisplay.Format(payment.Amount)));
            sb.Append("</div></section>");
        }

        // Text is HTML-encoded first and line breaks are added afterwards, so the inserted <br>
        // tags are kept while the user text stays escaped.
        if (IsProfessionalLayout && !string.IsNullOrWhiteSpace(_receiptTemplate.TermsAndConditions))
            sb.Append("<section class=\"receipt-print__section receipt-print__terms\"><h2>Terms &amp; conditions</h2>")
              .Append("<p>").Append(Html(_receiptTemplate.TermsAndConditions).Replace("\n", "<br>")).Append("</p></section>");

        // Thermal counterpart of the header QR on page layouts: same conditions and caption,
        // placed at the foot of the receipt.
        if (_receiptTemplate.ShowQrCode && _receiptTemplate.QrCodeMode != "Payment link" && !IsProfessionalLayout)
        {
            sb.Append("<section class=\"receipt-print__qr\"><img src=\"").Append(Html(BuildInvoiceQrDataUri()))
              .Append("\" alt=\"Invoice QR code\"><span>")
              .Append(Html(_receiptTemplate.QrCodeMode == "Custom URL / text" ? "Scan for details" : "Verify invoice"))
              .Append("</span></section>");
        }

        // Thermal placement of the payment QR shown in the settlement block on page layouts.
        if (!IsProfessionalLayout && CanShowPaymentQr)
            sb.Append("<section class=\"receipt-print__qr receipt-print__payment-qr\"><img src=\"")
              .Append(Html(BuildPaymentQrDataUri())).Append("\" alt=\"UPI payment QR\"><span><strong>Scan to pay ")
              .Append(Html(CurrencyDisplay.Format(Invoice.BalanceDue))).Append("</strong><small>UPI · ")
              .Append(Html(Invoice.InvoiceNumber)).Append("</small></span></section>");

        // Signature blocks are only meaningful on full pages, so thermal receipts never show them.
        if (IsProfessionalLayout && _receiptTemplate.ShowSignatureBlocks)
            sb.Append("<section class=\"receipt-print__signatures\"><span>Customer signature</span><span>Authorised signatory</span></section>");

        // Footer text and promotion each add a line break only when present; the print time is
        // always the last line.
        sb.Append("<footer class=\"receipt-print__footer\">");
        if (!string.IsNullOrWhiteSpace(_receiptTemplate.FooterText))
            sb.Append(Html(_receiptTemplate.FooterText)).Append("<br>");
        if (!string.IsNullOrWhiteSpace(_receiptTemplate.PromotionFooter))
            sb.Append("<span class=\"receipt-print__promotion\">")
              .Append(Html(_receiptTemplate.PromotionFooter))
              .Append("</span><br>");
        // The print time comes from the local clock at render time, so a reprint shows when it was
        // printed, not the invoice date.
        sb.Append("Printed ").Append(Html(DateTime.Now.ToString("dd MMM yyyy hh:mm tt"))).Append("</footer></main>");

        return sb.ToString();
    }

    /// <summary>
    /// Every profile whose normalized name does not start with "Thermal" counts as a full page
    /// layout.
    /// </summary>
    bool IsProfessionalLayout => !EffectivePaperProfile.StartsWith("Thermal", StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// True only when all four hold: a page layout, GST registration, service mode "GST Billing",
    /// and a template named "GST Legal Detailed" or "GST Detailed". Text matches ignore case.
    /// </summary>
    private bool UseGstLegalDetailedTemplate
    {
        get
        {
            var template = _receiptRoute?.PrintTemplate ?? _receiptTemplate.PrintTemplate;
            return IsProfessionalLayout
                && GstEnabled
                && string.Equals(Invoice.ServiceMode, "GST Billing", StringComparison.OrdinalIgnoreCase)
                && (string.Equals(template, "GST Legal Detailed", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(template, "GST Detailed", StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Builds the GST tax invoice page with its own inline CSS: a header with invoice QR, recipient
    /// and consignee boxes, a line table with CGST/SGST/IGST columns, a per-rate tax summary, and a
    /// settlement and totals panel.
    /// </summary>
    private string BuildGstLegalDetailedHtml()
    {
        // A supply type containing "Inter" in any case uses the IGST columns; anything else, such
        // as an intra-state supply, uses CGST plus SGST or UTGST.
        var interstate = Invoice.GstSupplyType.Contains("Inter", StringComparison.OrdinalIgnoreCase);
        // Schema version 2 and later store a taxable value on each line, so net taxable is their
        // sum. Older invoices derive it as GrandTotal minus Tax, floored at zero. For example,
        // 1180 − 180 gives 1000.
        var netTaxable = Invoice.GstSchemaVersion >= 2
            ? Invoice.Items.Sum(item => item.TaxableAmount)
            : Math.Max(0, Invoice.GrandTotal - Invoice.Tax);
        // Sum of each line's gross less its discount, floored at zero per line; it is the basis
        // for spreading netTaxable across lines on older invoices.
        var lineBasis = Invoice.Items.Sum(item => Math.Max(0, item.Quantity * item.UnitPrice - item.Discount));
        // One table row per item; index is zero-based, so S.No is index + 1.
        var rows = string.Join("", Invoice.Items.Select((item, index) =>
        {
            var gross = item.Quantity * item.UnitPrice;
            var lineSubTotal = Math.Max(0, gross - item.Discount);
            // For older invoices a line's taxable share is its subtotal times netTaxable over
            // lineBasis, rounded to 2 places. For example, subtotals 600 and 400 with netTaxable
            // 850 give 510 and 340. A zero basis gives 0 and avoids a divide by zero.
            var taxable = Invoice.GstSchemaVersion >= 2
                ? item.TaxableAmount
                : lineBasis <= 0 ? 0 : Math.Round(lineSubTotal * netTaxable / lineBasis, 2);
            var tax = item.TaxAmount;
            // The shown discount percent is the whole gap between gross and taxable; for gross 600
            // and taxable 510 it reads 15%. A zero or negative gross shows 0%.
            var discountPercent = gross <= 0 ? 0 : (gross - taxable) * 100 / gross;
            var main = $"<tr><td>{index + 1}</td><td><b>{Html(DisplayItemName(item))}</b><small>{Html(item.ProductCode)}</small></td>" +
                $"<td>{Html(item.HsnCode)}</td><td>{item.Quantity:N2}</td><td>{Html(item.Uom)}</td><td>{item.UnitPrice:N2}<small>Disc {discountPercent:0.##}%</small></td><td>{taxable:N2}</td>";
            // For intra-state rows, the second tax column shows the UTGST rate when a UTGST amount
            // exists and otherwise the SGST rate, with the two amounts added; IGST shows a dash.
            // Interstate rows do the reverse.
            var tax2 = !interstate
                ? $"<td>{item.CgstRate:0.##}%<br><b>{item.CgstAmount:N2}</b></td><td>{(item.UtgstAmount > 0 ? item.UtgstRate : item.SgstRate):0.##}%<br><b>{item.SgstAmount + item.UtgstAmount:N2}</b></td><td>—</td>"
                : $"<td>—</td><td>—</td><td>{item.IgstRate:0.##}%<br><b>{item.IgstAmount:N2}</b></td>";
            // Line total is taxable plus the item's stored tax amount, not the invoice total.
            return $"{main}{tax2}<td><b>{taxable + tax:N2}</b></td></tr>";
        }));
        // Summary rows group items by their overall tax rate in ascending order; a 0% group still
        // gets a row.
        var taxRows = string.Join("", Invoice.Items
            .GroupBy(item => item.TaxRate)
            .OrderBy(group => group.Key)
            .Select(group =>
            {
                var tax = group.Sum(item => item.TaxAmount);
                // The same taxable rule as the line rows is repeated here, so each group's taxable
                // value equals the sum of the matching rows above.
                var taxableTotal = group.Sum(item => Invoice.GstSchemaVersion >= 2
                    ? item.TaxableAmount
                    : lineBasis <= 0 ? 0 : Math.Round(Math.Max(0, item.Quantity * item.UnitPrice - item.Discount) * netTaxable / lineBasis, 2));
                var cgst = group.Sum(item => item.CgstAmount);
                var secondary = group.Sum(item => item.SgstAmount + item.UtgstAmount);
                var igst = group.Sum(item => item.IgstAmount);
                // The intra-state summary shows half the group rate for both CGST and SGST, so 18%
                // is shown as 9% and 9%, while the amounts are the stored per-item sums.
                return interstate
                    ? $"<tr><td>GST {group.Key:0.##}%</td><td>{taxableTotal:N2}</td><td>—</td><td>—</td><td>{group.Key:0.##}%</td><td>{igst:N2}</td><td>{tax:N2}</td></tr>"
                    : $"<tr><td>GST {group.Key:0.##}%</td><td>{taxableTotal:N2}</td><td>{group.Key / 2:0.##}%</td><td>{cgst:N2}</td><td>{group.Key / 2:0.##}%</td><td>{secondary:N2}</td><td>{tax:N2}</td></tr>";
            }));
        // The invoice QR is always built for this layout, whatever ShowQrCode and QrCodeMode say.
        var qr = BuildInvoiceQrDataUri();
        // The merchant QR needs no outstanding balance: with a balance it is captioned "Scan to
        // pay" and the amount; on a paid invoice it is shown without a preset amount.
        var legalPaymentQr = CanShowMerchantUpiQr
            ? $"<section class=\"legal-payment\"><img src=\"{Html(BuildLegalPaymentQrDataUri())}\" alt=\"UPI payment QR\"><span><b>{(Invoice.BalanceDue > 0 ? "Scan to pay " + Html(CurrencyDisplay.Format(Invoice.BalanceDue)) : "Merchant UPI QR")}</b><small>{(Invoice.BalanceDue > 0 ? "Outstanding · " + Html(Invoice.InvoiceNumber) : "Paid invoice · amount not pre-filled · " + Html(Invoice.InvoiceNumber))}</small></span></section>"
            : string.Empty;
        // The legal name is used as the heading of both recipient and consignee boxes, falling
        // back to the customer name.
        var recipientName = string.IsNullOrWhiteSpace(Invoice.CustomerLegalName) ? Invoice.CustomerName : Invoice.CustomerLegalName;
        // Billing address parts are joined with commas and blanks skipped, so a city-only address
        // prints just the city.
        var billingAddress = string.Join(", ", new[]
        {
            Invoice.CustomerAddress,
            Invoice.CustomerBillingAddressLine2,
            Invoice.CustomerBillingCity,
            Invoice.CustomerBillingState,
            Invoice.CustomerBillingPostalCode,
            Invoice.CustomerBillingCountry
        }.Where(value => !string.IsNullOrWhiteSpace(value)));
        // Shipping address has no second line or country, unlike the billing address.
        var shippingAddress = string.Join(", ", new[]
        {
            Invoice.CustomerShippingAddress,
            Invoice.CustomerShippingCity,
            Invoice.CustomerShippingState,
            Invoice.CustomerShippingPostalCode
        }.Where(value => !string.IsNullOrWhiteSpace(value)));
        // Code and type are joined with a middle dot, and a blank result removes the row entirely.
        var customerMeta = string.Join(" · ", new[] { Invoice.CustomerCode, Invoice.CustomerType }
            .Where(value => !string.IsNullOrWhiteSpace(value)));
        var customerPhone = string.Join(" / ", new[] { Invoice.CustomerPhoneNumber, Invoice.CustomerAlternatePhoneNumber }
            .Where(value => !string.IsNullOrWhiteSpace(value)));
        // Each optional recipient row becomes an empty string when its value is blank; the GSTIN
        // row is always present and shows "Unregistered" when empty.
        var recipientLines = string.Join("", new[]
        {
            string.IsNullOrWhiteSpace(customerMeta) ? string.Empty : "<div><b>Code / type:</b> " + Html(customerMeta) + "</div>",
            string.IsNullOrWhiteSpace(Invoice.CustomerContactPerson) ? string.Empty : "<div><b>Contact:</b> " + Html(Invoice.CustomerContactPerson) + "</div>",
            string.IsNullOrWhiteSpace(billingAddress) ? string.Empty : "<div><b>Address:</b> " + Html(billingAddress) + "</div>",
            string.IsNullOrWhiteSpace(customerPhone) ? string.Empty : "<div><b>Phone:</b> " + Html(customerPhone) + "</div>",
            string.IsNullOrWhiteSpace(Invoice.CustomerEmail) ? string.Empty : "<div><b>Email:</b> " + Html(Invoice.CustomerEmail) + "</div>",
            "<div><b>GSTIN:</b> " + Html(string.IsNullOrWhiteSpace(Invoice.CustomerGstin) ? "Unregistered" : Invoice.CustomerGstin) + "</div>"
        });
        // The consignee box falls back to the billing address when no shipping street is given,
        // even if shipping city or state are filled.
        var consigneeAddress = string.IsNullOrWhiteSpace(Invoice.CustomerShippingAddress) ? billingAddress : shippingAddress;
        var consigneeLines = string.Join("", new[]
        {
            string.IsNullOrWhiteSpace(consigneeAddress) ? string.Empty : "<div><b>Address:</b> " + Html(consigneeAddress) + "</div>",
            string.IsNullOrWhiteSpace(customerPhone) ? string.Empty : "<div><b>Phone:</b> " + Html(customerPhone) + "</div>",
            string.IsNullOrWhiteSpace(Invoice.CustomerEmail) ? string.Empty : "<div><b>Email:</b> " + Html(Invoice.CustomerEmail) + "</div>",
            "<div><b>GSTIN:</b> " + Html(string.IsNullOrWhiteSpace(Invoice.CustomerGstin) ? "Unregistered" : Invoice.CustomerGstin) + "</div>"
        });
        // The Paid total here uses plain N2 numbers, while Bill total goes through
        // CurrencyDisplay.Format.
        var paid = Invoice.Payments.Sum(payment => payment.Amount);
        // The stylesheet is inlined with the markup so the legal layout keeps its look without the
        // normal receipt classes.
        var css = "<style>@page{margin:7mm}*{box-sizing:border-box}.gst-legal{font-family:Arial,sans-serif;color:#17251f;border:1px solid #294f40;min-height:190mm}.gst-legal header{position:relative;display:flex;justify-content:space-between;padding:4mm;border-top:3mm solid #087b52;border-bottom:1px solid #294f40}.gst-legal h1{margin:0;color:#075c40;font-size:22px}.gst-legal header p{margin:.5mm 0;font-size:9px}.legal-meta{padding-right:25mm;text-align:right}.legal-meta h2{margin:1mm 0}.legal-doc-qr{position:absolute;right:4mm;top:3mm;text-align:center}.legal-doc-qr img{display:block;width:18mm;height:18mm}.legal-doc-qr small{font-size:6px}.legal-info{display:grid;grid-template-columns:1.2fr 1.2fr 1fr}.legal-box{min-height:25mm;padding:2mm;border-right:1px solid #294f40;border-bottom:1px solid #294f40;font-size:8px}.legal-box:last-child{border-right:0}.legal-box small{display:block;color:#087b52;font-weight:900}.legal-table,.legal-tax{width:100%;border-collapse:collapse;font-size:7px}.legal-table th,.legal-table td,.legal-tax th,.legal-tax td{padding:1mm;border:1px solid #769487;vertical-align:top}.legal-table th,.legal-tax th{background:#e5f3ed;color:#164b38;text-align:center}.legal-table td:nth-child(n+4){text-align:right}.legal-table td small{display:block}.legal-summary{display:grid;grid-template-columns:1fr 68mm}.legal-settlement>section,.legal-note{padding:2mm;border-bottom:1px solid #9bb0a6;font-size:8px}.legal-payment{display:flex;align-items:center;gap:2mm}.legal-payment img{width:20mm;height:20mm}.legal-payment span{display:grid}.legal-totals{border-left:1px solid #294f40}.legal-totals div{display:flex;justify-content:space-between;padding:1.3mm;border-bottom:1px solid #9bb0a6;font-size:8px}.legal-grand{font-size:11px!important;font-weight:900;background:#eaf7f1;color:#075c40}.legal-terms{min-height:14mm;padding:2mm;border-top:1px solid #294f40;font-size:8px}.legal-sign{display:flex;justify-content:space-between;align-items:end;min-height:12mm;padding:2mm;font-size:8px}.legal-footer{padding:1mm;border-top:1px solid #294f40;text-align:center;font-size:7px}</style>";
        // The totals panel splits Invoice.Tax evenly into CGST and SGST for intra-state supplies
        // and shows it all as IGST for interstate, independent of the per-line component amounts.
        return $"{css}<main class=\"gst-legal\"><header><div><h1>{Html(_receiptTemplate.BusinessName)}</h1><b>{Html(Invoice.OutletName)}</b><p>{Html(_receiptTemplate.AddressLine1)} {Html(_receiptTemplate.AddressLine2)}</p><p>{Html(_receiptTemplate.PhoneNumber)} · {Html(_receiptTemplate.Email)}</p><p>{Html(_receiptTemplate.TaxNumberLabel)}: {Html(_receiptTemplate.TaxNumber)}</p></div><div class=\"legal-meta\"><b>{Html(_receiptTemplate.DocumentTitle)}</b><h2>{Html(Invoice.InvoiceNumber)}</h2><div>Original for Recipient</div><div>{Invoice.InvoiceDate.ToLocalTime():dd MMM yyyy}</div></div><div class=\"legal-doc-qr\"><img src=\"{Html(qr)}\" alt=\"Invoice QR\"><small>VERIFY INVOICE</small></div></header><section class=\"legal-info\"><div class=\"legal-box\"><small>DETAILS OF RECIPIENT (BILLED TO)</small><b>{Html(recipientName)}</b>{recipientLines}</div><div class=\"legal-box\"><small>DETAILS OF CONSIGNEE (SHIPPED TO)</small><b>{Html(recipientName)}</b>{consigneeLines}</div><div class=\"legal-box\"><small>INVOICE &amp; SUPPLY</small><div><b>Invoice date:</b> {Invoice.InvoiceDate.ToLocalTime():dd/MM/yyyy}</div><div><b>Invoice no.:</b> {Html(Invoice.InvoiceNumber)}</div><div><b>Place of supply:</b> {Html(Invoice.PlaceOfSupply)}</div><div><b>Supply:</b> {Html(interstate ? "Inter-State · IGST" : "Intra-State · CGST + SGST")}</div><div><b>Vehicle no.:</b> {Html(Invoice.CustomerVehicleNumber)}</div></div></section><table class=\"legal-table\"><thead><tr><th>S.No</th><th>Part No / Description</th><th>HSN/SAC</th><th>Qty</th><th>UOM</th><th>Unit Price</th><th>Taxable</th><th>CGST</th><th>SGST</th><th>IGST</th><th>Total</th></tr></thead><tbody>{rows}</tbody></table><table class=\"legal-tax\"><thead><tr><th>Tax rate</th><th>Taxable value</th><th>CGST rate</th><th>CGST amount</th><th>{(interstate ? "IGST rate" : "SGST rate")}</th><th>{(interstate ? "IGST amount" : "SGST amount")}</th><th>Total tax</th></tr></thead><tbody>{taxRows}</tbody></table><section class=\"legal-summary\"><div class=\"legal-settlement\"><div class=\"legal-note\"><b>Bank details</b><br>{Html(_receiptTemplate.BankName)} · {Html(_receiptTemplate.BankAccountName)}<br>A/C: {Html(_receiptTemplate.BankAccountNumber)} · IFSC: {Html(_receiptTemplate.BankIfsc)}</div><div class=\"legal-note\"><b>Amount in words</b><br>INR {Html(ToIndianCurrencyWords(Invoice.GrandTotal))}</div>{legalPaymentQr}</div><div class=\"legal-totals\"><div><span>Gross taxable</span><b>{Invoice.SubTotal:N2}</b></div><div><span>Discount</span><b>-{Invoice.Discount:N2}</b></div><div><span>Net taxable</span><b>{netTaxable:N2}</b></div><div><span>CGST</span><b>{(interstate ? 0 : Invoice.Tax / 2):N2}</b></div><div><span>{(interstate ? "IGST" : "SGST")}</span><b>{(interstate ? Invoice.Tax : Invoice.Tax / 2):N2}</b></div><div><span>Total tax</span><b>{Invoice.Tax:N2}</b></div><div class=\"legal-grand\"><span>Bill total</span><b>{Html(CurrencyDisplay.Format(Invoice.GrandTotal))}</b></div><div><span>Paid</span><b>{paid:N2}</b></div><div><span>Balance</span><b>{Invoice.BalanceDue:N2}</b></div></div></section><section class=\"legal-terms\"><b>Terms &amp; conditions</b><br>{Html(_receiptTemplate.TermsAndConditions).Replace("\n", "<br>")}</section><section class=\"legal-sign\"><span>Customer signature</span><span>For {Html(_receiptTemplate.BusinessName)}<br><br>Authorised signatory</span></section><footer class=\"legal-footer\">{Html(_receiptTemplate.FooterText)} · {Html(_receiptTemplate.PromotionFooter)}</footer></main>";
    }

    /// <summary>
    /// Wraps layout HTML in a preview page sized to the paper profile, with an accent colour chosen
    /// by template name.
    /// </summary>
    private string BuildPreviewDocument(string html)
    {
        var template = _receiptRoute?.PrintTemplate ?? _receiptTemplate.PrintTemplate;
        // Template names must match exactly, case included; any other name gets the default
        // accent.
        var accent = template switch
        {
            "Corporate Navy" => "#173e67",
            "Royal Violet" => "#6531ad",
            "Warm Gold" => "#967027",
            "Classic Ledger" => "#504735",
            _ => "#08765d"
        };
        // Page width in millimetres for each normalized profile; portrait sizes use the short
        // edge, such as 148mm for A5, and landscape sizes the long edge.
        var paperPageWidth = EffectivePaperProfile switch
        {
            "Thermal58" => "58mm",
            "Thermal60" => "60mm",
            "Thermal76" => "76mm",
            "Thermal80" => "80mm",
            "Thermal82" => "82mm",
            "Thermal112" => "112mm",
            "A5" => "148mm",
            "A5Landscape" => "210mm",
            "A4Landscape" => "297mm",
            "LegalPortrait" => "216mm",
            "LegalLandscape" => "356mm",
            "Custom210x150" or "HalfA4" => "210mm",
            _ => "210mm"
        };
        // The html argument is passed on as is, along with the chosen width and accent.
        return POS.Shared.Helpers.PrintHtmlPreview.BuildInvoice(html, paperPageWidth, accent);
    }

    /// <summary>
    /// Returns the invoice QR as a PNG data URI, ready for an img src.
    /// </summary>
    private string BuildInvoiceQrDataUri()
    {
        // A configured QR value always wins after trimming. Otherwise "Payment link" mode builds a
        // UPI pay URI with escaped payee name and invoice note and a two-decimal amount; any other
        // mode encodes a pipe-separated text holding invoice number, business name and grand
        // total.
        var value = !string.IsNullOrWhiteSpace(_receiptTemplate.QrCodeValue)
            ? _receiptTemplate.QrCodeValue.Trim()
            : _receiptTemplate.QrCodeMode == "Payment link"
                ? $"upi://pay?pn={Uri.EscapeDataString(_receiptTemplate.BusinessName)}&tn={Uri.EscapeDataString(Invoice.InvoiceNumber)}&am={Invoice.GrandTotal:0.00}"
                : $"GaldaNo Invoice|{Invoice.InvoiceNumber}|{_receiptTemplate.BusinessName}|{Invoice.GrandTotal:0.00}";

        // The generator and QR data are disposable and are released at the end of the method.
        using var generator = new QRCodeGenerator();
        // Error correction level Q lets the code be read even with part of it damaged.
        using var data = generator.CreateQrCode(value, QRCodeGenerator.ECCLevel.Q);
        var pngQrCode = new PngByteQRCode(data);
        // Pixels per module: 5 on page layouts and 4 on thermal paper, keeping the image small on
        // narrow receipts.
        var png = pngQrCode.GetGraphic(IsProfessionalLayout ? 5 : 4);
        return $"data:image/png;base64,{Convert.ToBase64String(png)}";
    }

    /// <summary>
    /// All five conditions must hold: QR enabled, enabled on invoices, not a return, positive
    /// balance, and a UPI ID that UpiPaymentQr.IsValidUpiId accepts.
    /// </summary>
    private bool CanShowPaymentQr
        => _receiptTemplate.ShowPaymentQr
        && _receiptTemplate.PaymentQrOnInvoice
        && !Invoice.IsSalesReturn
        && Invoice.BalanceDue > 0
        && POS.Shared.Helpers.UpiPaymentQr.IsValidUpiId(_receiptTemplate.PaymentQrUpiId);

    /// <summary>
    /// Same as CanShowPaymentQr but without the positive balance check; only the legal layout uses
    /// it, to show a merchant QR on paid invoices too.
    /// </summary>
    private bool CanShowMerchantUpiQr
        => _receiptTemplate.ShowPaymentQr
        && _receiptTemplate.PaymentQrOnInvoice
        && !Invoice.IsSalesReturn
        && POS.Shared.Helpers.UpiPaymentQr.IsValidUpiId(_receiptTemplate.PaymentQrUpiId);

    /// <summary>
    /// A stored payment order's UPI URI takes priority; otherwise the QR is built from template UPI
    /// settings for the current balance with the expanded note.
    /// </summary>
    private string BuildPaymentQrDataUri()
        => _paymentOrder != null
            ? POS.Shared.Helpers.UpiPaymentQr.BuildDataUriFromPayload(_paymentOrder.UpiUri, IsProfessionalLayout ? 5 : 4)
            : POS.Shared.Helpers.UpiPaymentQr.BuildDataUri(
                _receiptTemplate.PaymentQrUpiId,
                _receiptTemplate.PaymentQrPayeeName,
                Invoice.BalanceDue,
                Invoice.InvoiceNumber,
                POS.Shared.Helpers.UpiPaymentQr.ExpandNote(_receiptTemplate.PaymentQrNote, Invoice.InvoiceNumber),
                IsProfessionalLayout ? 5 : 4);

    /// <summary>
    /// Legal layout payment QR at a fixed module size of 5, with three cases in order: stored
    /// payment order, positive balance, or a paid invoice.
    /// </summary>
    private string BuildLegalPaymentQrDataUri()
    {
        // A payment order payload wins even when nothing is due.
        if (_paymentOrder != null) return POS.Shared.Helpers.UpiPaymentQr.BuildDataUriFromPayload(_paymentOrder.UpiUri, 5);
        // Same call as BuildPaymentQrDataUri's template branch, apart from the fixed size.
        if (Invoice.BalanceDue > 0)
            return POS.Shared.Helpers.UpiPaymentQr.BuildDataUri(_receiptTemplate.PaymentQrUpiId, _receiptTemplate.PaymentQrPayeeName, Invoice.BalanceDue, Invoice.InvoiceNumber, POS.Shared.Helpers.UpiPaymentQr.ExpandNote(_receiptTemplate.PaymentQrNote, Invoice.InvoiceNumber), 5);
        // The payee name falls back to the business name when no UPI payee name is configured.
        var payee = string.IsNullOrWhiteSpace(_receiptTemplate.PaymentQrPayeeName) ? _receiptTemplate.BusinessName : _receiptTemplate.PaymentQrPayeeName.Trim();
        var reference = "Payment reference " + Invoice.InvoiceNumber;
        // Paid-invoice payload: the UPI ID, payee, currency INR, and the invoice number as
        // transaction reference, with no amount, so the payer types it in.
        var paidPayload = $"upi://pay?pa={Uri.EscapeDataString(_receiptTemplate.PaymentQrUpiId.Trim())}&pn={Uri.EscapeDataString(payee)}&cu=INR&tr={Uri.EscapeDataString(Invoice.InvoiceNumber)}&tn={Uri.EscapeDataString(reference)}";
        return POS.Shared.Helpers.UpiPaymentQr.BuildDataUriFromPayload(paidPayload, 5);
    }

    /// <summary>
    /// Writes an amount in Indian words; 1250.50 gives "One Thousand Two Hundred Fifty Rupees and
    /// Fifty Paise Only". The sign is dropped by Math.Abs.
    /// </summary>
    private static string ToIndianCurrencyWords(decimal amount)
    {
        // Whole rupees are the floor of the absolute amount.
        long rupees = (long)Math.Floor(Math.Abs(amount));
        // Paise are the fraction times 100, with halves rounded away from zero, so 0.125 rupees
        // gives 13 paise.
        int paise = (int)Math.Round((Math.Abs(amount) - rupees) * 100m, MidpointRounding.AwayFromZero);
        // NumberWords returns an empty string for zero, so zero rupees is spelled out here.
        string rupeeWords = rupees == 0 ? "Zero" : NumberWords(rupees);
        return paise > 0
            ? $"{rupeeWords} Rupees and {NumberWords(paise)} Paise Only"
            : $"{rupeeWords} Rupees Only";
    }

    /// <summary>
    /// Spells a non-negative whole number using the Indian grouping of crore, lakh and thousand; it
    /// recurses for the count in each group.
    /// </summary>
    private static string NumberWords(long number)
    {
        string[] ones = { "", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        string[] tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };

        // Handles 1–999; teens come straight from the ones table, and Trim removes the stray
        // spaces left when a tens or hundreds part ends in zero, so 40 gives "Forty".
        string BelowThousand(long value)
        {
            if (value == 0) return "";
            if (value < 20) return ones[value];
            if (value < 100) return (tens[value / 10] + " " + ones[value % 10]).Trim();
            // For 305 this gives "Three Hundred Five".
            return (ones[value / 100] + " Hundred " + BelowThousand(value % 100)).Trim();
        }

        // Each group takes its count off the front and keeps the remainder. 125000 gives "One
        // Lakh" with 25000 left, then "Twenty Five Thousand", so the result is "One Lakh Twenty
        // Five Thousand".
        var parts = new List<string>();
        // Crore has no larger unit here, so 1000 crore or more is spelled by recursion, such as
        // "One Thousand Crore".
        foreach (var (unitValue, unitName) in new[] { (10000000L, "Crore"), (100000L, "Lakh"), (1000L, "Thousand") })
        {
            if (number >= unitValue)
            {
                parts.Add(NumberWords(number / unitValue) + " " + unitName);
                number %= unitValue;
            }
        }
        // Adds the part below a thousand only when it is non-zero, so 200000 gives just "Two
        // Lakh".
        if (number > 0) parts.Add(BelowThousand(number));
        return string.Join(" ", parts);
    }

    /// <summary>
    /// Builds the text receipt as a list of lines, each padded or wrapped to the width and joined
    /// with the platform newline.
    /// </summary>
    private string BuildTextSummary()
    {
        // Line width is clamped to 24–48 characters; the route value wins when the route is
        // present.
        var width = Math.Clamp(_receiptRoute?.LineWidthChars ?? _receiptTemplate.LineWidthChars, 24, 48);
        var lines = new List<string>
        {
            Center(_receiptTemplate.BusinessName, width),
            Line(width),
            Pair("Invoice", Invoice.InvoiceNumber, width),
            Pair("Date", Invoice.InvoiceDate.ToLocalTime().ToString("dd MMM yyyy hh:mm tt"), width)
        };

        // The outlet name is inserted at index 1, right under the business name and above the
        // first rule, although it is added after the list is built.
        if (_receiptTemplate.ShowOutletName)
            lines.Insert(1, Center(Invoice.OutletName, width));
        if (_receiptTemplate.ShowCustomerName)
            lines.Add(Pair("Customer", Invoice.CustomerName, width));
        // Unlike the HTML meta rows, place of supply appears only when the customer has a GSTIN.
        if (GstEnabled && !string.IsNullOrWhiteSpace(Invoice.CustomerGstin))
        {
            lines.Add(Pair("Customer GSTIN", Invoice.CustomerGstin, width));
            lines.Add(Pair("GST document", Invoice.GstDocumentType, width));
            // Place of supply and supply type are printed as a pair only when place of supply has
            // a value.
            if (!string.IsNullOrWhiteSpace(Invoice.PlaceOfSupply))
            {
                lines.Add(Pair("Place of supply", Invoice.PlaceOfSupply, width));
                lines.Add(Pair("Supply type", Invoice.GstSupplyType, width));
            }
        }
        if (_receiptTemplate.ShowServiceMode)
            lines.Add(Pair("Service", Invoice.ServiceMode, width));

        lines.Add(Pair("Items", Invoice.ItemCount.ToString(), width));
        lines.Add(Line(width));
        lines.Add("ITEMS");
        lines.Add(Line(width));

        foreach (var item in Invoice.Items)
        {
            lines.AddRange(Wrap(DisplayItemName(item), width));
            lines.Add(Pair($"{item.Quantity:0.##} x {CurrencyDisplay.Format(item.UnitPrice)}", CurrencyDisplay.Format(item.LineTotal), width));
            var taxLine = TaxLine(item);
            if (!string.IsNullOrWhiteSpace(taxLine))
                lines.AddRange(Wrap(taxLine, width));
            lines.Add(string.Empty);
        }

        lines.Add(Line(width));
        lines.Add(Pair("Sub total", CurrencyDisplay.Format(Invoice.SubTotal), width));
        // A zero discount line is skipped unless a coupon exists, in which case the coupon label
        // is added to the row label.
        if (Invoice.Discount > 0 || !string.IsNullOrWhiteSpace(Invoice.CouponCode))
            lines.Add(Pair(string.IsNullOrWhiteSpace(Invoice.CouponCode) ? "Discount" : "Discount " + CouponReceiptLabel, CurrencyDisplay.Format(Invoice.Discount), width));
        // The Tax row is printed whether or not GST is enabled.
        lines.Add(Pair("Tax", CurrencyDisplay.Format(Invoice.Tax), width));
        lines.Add(Pair("GRAND TOTAL", CurrencyDisplay.Format(Invoice.GrandTotal), width));
        lines.Add(Pair("Paid", CurrencyDisplay.Format(Invoice.Payments.Sum(payment => payment.Amount)), width));
        lines.Add(Pair("Status", Invoice.PaymentStatus.ToString(), width));

        if (Invoice.IsSalesReturn)
        {
            lines.Add(Line(width));
            lines.Add("RETURN");
            lines.Add(Pair("Original invoice", Invoice.OriginalInvoiceNumber ?? "Manual return", width));
            lines.Add(Pair("Refunded", CurrencyDisplay.Format(Invoice.RefundAmount), width));
            lines.Add(Pair("Refund mode", Invoice.RefundMethod?.ToString() ?? "Pending", width));
            lines.Add(Pair("Refund status", string.IsNullOrWhiteSpace(Invoice.RefundStatus)
                ? Invoice.PaymentStatus.ToString()
                : Invoice.RefundStatus, width));
        }

        // Per-component GST totals, such as CGST 9% and SGST 9%, follow the totals, using the same
        // rows as the HTML.
        if (GstEnabled && TaxBreakdownRows.Count > 0)
        {
            lines.Add(Line(width));
            lines.Add("GST Split:");
            lines.AddRange(TaxBreakdownRows.Select(row => Pair(row.Label, CurrencyDisplay.Format(row.Amount), width)));
        }

        if (_receiptTemplate.ShowPaymentDetails && Invoice.Payments.Count > 0)
        {
            lines.Add(Line(width));
            lines.Add("PAYMENTS");
            foreach (var payment in Invoice.Payments)
                lines.Add(Pair(payment.Method.ToString(), CurrencyDisplay.Format(payment.Amount), width));
        }

        if (!string.IsNullOrWhiteSpace(_receiptTemplate.FooterText))
        {
            lines.Add(Line(width));
            lines.AddRange(Wrap(_receiptTemplate.FooterText, width));
        }

        lines.Add(Line(width));
        lines.Add(Center("Thank you", width));

        // Pair can return two lines joined by a newline inside one entry, so the final line count
        // can exceed the list's count.
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// Name priority: explicit receipt name, then product name plus " - " and variant, then the
    /// product name alone.
    /// </summary>
    private static string DisplayItemName(InvoiceItemDto item)
        => string.IsNullOrWhiteSpace(item.ReceiptItemName)
            ? string.IsNullOrWhiteSpace(item.VariantName) ? item.ProductName : item.ProductName + " - " + item.VariantName
            : item.ReceiptItemName;

    /// <summary>
    /// "CODE - Name" when a coupon name exists, otherwise the code, or an empty string when no code
    /// is set.
    /// </summary>
    private string CouponReceiptLabel
        => string.IsNullOrWhiteSpace(Invoice.CouponName)
            ? Invoice.CouponCode ?? string.Empty
            : Invoice.CouponCode + " - " + Invoice.CouponName;

    /// <summary>
    /// Empty without GST; "GST exempt" at a zero or negative rate; otherwise the type label, rate
    /// and tax amount, such as "GST 5% | " followed by the formatted amount when no GST type is
    /// set.
    /// </summary>
    private string TaxLine(InvoiceItemDto item)
        => !GstEnabled
            ? string.Empty
            : item.TaxRate <= 0
                ? "GST exempt"
                : $"{TaxTypeLabel(item.GstType)} {item.TaxRate:0.##}% | {CurrencyDisplay.Format(item.TaxAmount)}";

    /// <summary>
    /// Recomputed on each access: items with positive tax are split into components, rows with the
    /// same label and rate are summed, and the result is sorted by label then rate.
    /// </summary>
    private List<TaxBreakdownRow> TaxBreakdownRows
        => Invoice.Items
            .Where(item => item.TaxAmount > 0)
            .SelectMany(SplitTax)
            .GroupBy(item => new { item.Label, item.Rate })
            .Select(group => new TaxBreakdownRow(group.Key.Label, group.Key.Rate, group.Sum(item => item.Amount)))
            .OrderBy(row => row.Label)
            .ThenBy(row => row.Rate)
            .ToList();

    /// <summary>
    /// Gives the tax components of one item. Stored component amounts come first; only when all are
    /// zero does it infer a split from the GST type text and the total tax.
    /// </summary>
    private IEnumerable<TaxBreakdownRow> SplitTax(InvoiceItemDto item)
    {
        if (item.IgstAmount > 0)
            yield return new TaxBreakdownRow($"IGST {item.IgstRate:0.##}%", item.IgstRate, item.IgstAmount);
        if (item.CgstAmount > 0)
            yield return new TaxBreakdownRow($"CGST {item.CgstRate:0.##}%", item.CgstRate, item.CgstAmount);
        if (item.SgstAmount > 0)
            yield return new TaxBreakdownRow($"SGST {item.SgstRate:0.##}%", item.SgstRate, item.SgstAmount);
        if (item.UtgstAmount > 0)
            yield return new TaxBreakdownRow($"UTGST {item.UtgstRate:0.##}%", item.UtgstRate, item.UtgstAmount);
        if (item.CessAmount > 0)
            yield return new TaxBreakdownRow($"CESS {item.CessRate:0.##}%", item.CessRate, item.CessAmount);
        // If any stored component is positive, those components are final and the fallback below
        // is skipped.
        if (item.IgstAmount + item.CgstAmount + item.SgstAmount + item.UtgstAmount + item.CessAmount > 0)
            yield break;

        // A null GST type is treated as empty, so it falls through to the plain GST row.
        var type = item.GstType ?? string.Empty;
        if (type.Contains("IGST", StringComparison.OrdinalIgnoreCase))
        {
            yield return new TaxBreakdownRow($"IGST {item.TaxRate:0.##}%", item.TaxRate, item.TaxAmount);
            yield break;
        }

        // A type naming CGST together with SGST, UGST or UTGST is split into two halves.
        if (type.Contains("CGST", StringComparison.OrdinalIgnoreCase)
            && (type.Contains("SGST", StringComparison.OrdinalIgnoreCase)
                || type.Contains("UGST", StringComparison.OrdinalIgnoreCase)
                || type.Contains("UTGST", StringComparison.OrdinalIgnoreCase)))
        {
            var halfRate = item.TaxRate / 2m;
            // CGST is the rounded half and the second half is the remainder, so the pair always
            // adds up to the total. For example, 18.01 splits into 9.00 (decimal Math.Round rounds
            // to even by default) and 9.01.
            var cgst = Math.Round(item.TaxAmount / 2m, 2);
            var secondAmount = item.TaxAmount - cgst;
            // Any type naming SGST gets an SGST label; UGST and UTGST types are both labelled
            // UTGST.
            var secondLabel = type.Contains("SGST", StringComparison.OrdinalIgnoreCase) ? "SGST" : "UTGST";
            yield return new TaxBreakdownRow($"CGST {halfRate:0.##}%", halfRate, cgst);
            yield return new TaxBreakdownRow($"{secondLabel} {halfRate:0.##}%", halfRate, secondAmount);
            yield break;
        }

        yield return new TaxBreakdownRow($"GST {item.TaxRate:0.##}%", item.TaxRate, item.TaxAmount);
    }

    /// <summary>
    /// Blank GST types are shown as the plain label "GST".
    /// </summary>
    private static string TaxTypeLabel(string? gstType)
        => string.IsNullOrWhiteSpace(gstType) ? "GST" : gstType;

    /// <summary>
    /// A row of dashes exactly width characters long, used as a separator.
    /// </summary>
    private static string Line(int width) => new('-', width);

    /// <summary>
    /// Pads on the left only; text at or over the width is cut to the width.
    /// </summary>
    private static string Center(string? value, int width)
    {
        var text = (value ?? string.Empty).Trim();
        // Text as long as the width or longer is cut, so no padding is added.
        if (text.Length >= width) return text[..width];
        // For width 32 and "Thank you" (9 characters), left is 11 spaces; no right padding is
        // added.
        var left = (width - text.Length) / 2;
        return new string(' ', left) + text;
    }

    /// <summary>
    /// Puts a label on the left and a value on the right of one line of the given width, or uses
    /// two lines when they do not fit.
    /// </summary>
    private static string Pair(string? label, string? value, int width)
    {
        label = (label ?? string.Empty).Trim();
        value = (value ?? string.Empty).Trim();

        // Needs at least one space between them. For width 32, "Sub total" (9) and "100.00" (6)
        // fit, with 17 spaces between.
        if (label.Length + value.Length + 1 <= width)
            return label + new string(' ', width - label.Length - value.Length) + value;

        // When they do not fit, the label gets its own line and the value follows on the next
        // line; PadLeft with the value's own length adds no spaces.
        if (label.Length < width)
            return label + Environment.NewLine + value.PadLeft(Math.Min(value.Length, width));

        // A label at least as wide as the line is cut to the width and the value is dropped.
        return label[..width];
    }

    /// <summary>
    /// Word-wraps text to the width, breaking at the last space that fits. Blank input gives no
    /// lines at all.
    /// </summary>
    private static IEnumerable<string> Wrap(string? value, int width)
    {
        var text = (value ?? string.Empty).Trim();
        if (text.Length == 0) yield break;

        while (text.Length > width)
        {
            // Looks backward from index width, so a space right after a word that exactly fills
            // the line still counts; at width 10, "Paneer Tikka Masala" gives "Paneer", "Tikka",
            // "Masala".
            var breakAt = text.LastIndexOf(' ', width);
            // With no usable space, such as one long word, the text is cut hard at the width.
            if (breakAt <= 0) breakAt = width;
            yield return text[..breakAt].TrimEnd();
            // Leading spaces are trimmed from the rest so the next line does not start with a
            // space.
            text = text[breakAt..].TrimStart();
        }

        if (text.Length > 0) yield return text;
    }

    /// <summary>
    /// Label and value are both HTML-encoded; a null value becomes an empty strong element.
    /// </summary>
    private static string PrintMetaRow(string label, string? value)
        => "<div class=\"receipt-print__meta-row\"><span>" + Html(label) + "</span><strong>" + Html(value) + "</strong></div>";

    /// <summary>
    /// emphasis adds the --grand modifier used for the grand total and a positive balance due.
    /// </summary>
    private static string PrintTotalRow(string label, string? value, bool emphasis = false)
        => "<div class=\"receipt-print__total-row" + (emphasis ? " receipt-print__total-row--grand" : string.Empty) + "\"><span>" + Html(label) + "</span><strong>" + Html(value) + "</strong></div>";

    /// <summary>
    /// Maps profiles to layout CSS classes; several share one, such as A5Landscape and
    /// LegalLandscape with A4 landscape, and any other name, A4 included, falls to the A4 class.
    /// </summary>
    private static string PrintProfileCssClass(string? profile)
        => profile switch
        {
            "Thermal58" => "receipt-print--thermal58",
            "Thermal60" => "receipt-print--thermal60",
            "Thermal76" => "receipt-print--thermal76",
            "Thermal80" => "receipt-print--thermal80",
            "Thermal82" => "receipt-print--thermal82",
            "Thermal112" => "receipt-print--thermal112",
            "A5" => "receipt-print--a5",
            "A5Landscape" => "receipt-print--a4-landscape",
            "A4Landscape" => "receipt-print--a4-landscape",
            "LegalPortrait" => "receipt-print--a4",
            "LegalLandscape" => "receipt-print--a4-landscape",
            "HalfA4" => "receipt-print--half-a4",
            "Custom210x150" => "receipt-print--210x150",
            _ => "receipt-print--a4"
        };

    /// <summary>
    /// Human label for the header tag; only thermal layouts call it, so in practice only thermal
    /// names reach it.
    /// </summary>
    private static string PaperProfileLabel(string? profile)
        => profile switch
        {
            "Thermal58" => "Thermal 58mm",
            "Thermal60" => "Thermal 60mm",
            "Thermal76" => "Thermal 76mm",
            "Thermal80" => "Thermal 80mm",
            "Thermal82" => "Thermal 82mm",
            "Thermal112" => "Thermal 112mm",
            "A5" => "Counter / A5",
            "A5Landscape" => "A5 landscape",
            "A4" => "Counter / A4",
            "A4Landscape" => "A4 landscape",
            "LegalPortrait" => "Legal portrait",
            "LegalLandscape" => "Legal landscape",
            "HalfA4" => "Half A4 (21 × 14.8 cm)",
            "Custom210x150" => "Custom 21 × 15 cm",
            _ => "Thermal 80mm"
        };

    /// <summary>
    /// Route profile first when not blank, then the template's; the match is exact and
    /// case-sensitive, so "a4" becomes Thermal80.
    /// </summary>
    private static string NormalizePaperProfile(string? routeProfile, string templateProfile)
    {
        // Whitespace-only route values fall back to the template profile.
        var profile = !string.IsNullOrWhiteSpace(routeProfile) ? routeProfile : templateProfile;
        return profile switch
        {
            "Thermal58" => "Thermal58",
            "Thermal60" => "Thermal60",
            "Thermal76" => "Thermal76",
            "Thermal80" => "Thermal80",
            "Thermal82" => "Thermal82",
            "Thermal112" => "Thermal112",
            "A5" => "A5",
            "A5Landscape" => "A5Landscape",
            "A4" => "A4",
            "A4Landscape" => "A4Landscape",
            "LegalPortrait" => "LegalPortrait",
            "LegalLandscape" => "LegalLandscape",
            "HalfA4" => "HalfA4",
            "Custom210x150" => "Custom210x150",
            _ => "Thermal80"
        };
    }

    /// <summary>
    /// Encodes with WebUtility.HtmlEncode; null becomes an empty string, so callers never get null.
    /// </summary>
    private static string Html(string? value)
        => WebUtility.HtmlEncode(value ?? string.Empty);

    /// <summary>
    /// Lowercases, turns each run of characters other than a–z and 0–9 into one hyphen, and trims
    /// edge hyphens; "GST Legal Detailed" becomes "gst-legal-detailed", null becomes "standard",
    /// and letters outside ASCII become hyphens.
    /// </summary>
    private static string CssToken(string? value)
        => Regex.Replace((value ?? "standard").Trim().ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');
    /// <summary>
    /// One GST component line: display label, rate used for grouping and sorting, and summed
    /// amount.
    /// </summary>
    private sealed record TaxBreakdownRow(string Label, decimal Rate, decimal Amount);
}
