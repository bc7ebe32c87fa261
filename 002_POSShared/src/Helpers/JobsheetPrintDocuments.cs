/*
 * Builds printable output for a repair jobsheet: a device sticker as HTML with print settings in
 * data attributes and its own CSS, a full intake document as HTML, and a plain-text copy. Static
 * builders do the same for the delivery stage. The instance methods share the jobsheet template,
 * the sticker settings and the money formatter captured by the primary constructor. The static
 * methods receive the template, payment settings, workflow and formatter on each call. Every value
 * placed in HTML first passes through an HTML-encoding helper, and lengths stored in tenths of a
 * millimetre are divided by 10 before output.
 */
using System.Net;
using System.Linq;
using System.Text.RegularExpressions;
using POS.Shared.Dtos;

namespace POS.Shared.Helpers;

/// <summary>
/// The format delegate turns amounts such as the estimate and advance into display text; the shown
/// code does not format money any other way.
/// </summary>
public sealed class JobsheetPrintDocuments(JobsheetTemplateSettingsDto _template, BarcodeLabelSettingsDto _stickerSettings, Func<decimal, string> format)
{
    private readonly ReceiptTemplateSettingsDto _paymentTemplate = new();
    /// <summary>
    /// Keeps only the non-blank entries of Terms. If nothing is left, or Terms is null, it yields
    /// one entry: TermsAndConditions, or "" when that is null. Callers therefore always get at
    /// least one term, possibly empty. For example, Terms ["A", " ", ""] gives ["A"], and an empty
    /// Terms with TermsAndConditions "X" gives ["X"].
    /// </summary>
    private IEnumerable<string> PrintTerms => (_template.Terms ?? []).Where(x => !string.IsNullOrWhiteSpace(x)).DefaultIfEmpty(_template.TermsAndConditions ?? "");
    public string Sticker(JobsheetDto x, JobsheetStickerUnlockDto unlock)
    {
        // Uses the invariant culture so CSS and attribute numbers always use '.' as the decimal
        // point on any machine. The format keeps up to three decimals and drops trailing zeros, so
        // 52.5 gives "52.5" and 40.0 gives "40".
        static string N(double value) => value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
        // The settings hold tenths of a millimetre, so a stored width of 500 becomes a 50 mm
        // label.
        var labelW = _stickerSettings.JobsheetStickerWidthTenthsMm / 10d;
        var labelH = _stickerSettings.JobsheetStickerHeightTenthsMm / 10d;
        Dictionary<string, int> offsets;
        // The offsets JSON maps a field key to a vertical shift in tenths of a millimetre.
        // Malformed JSON falls back to no offsets through the catch, and a JSON null falls back
        // through the ?? [].
        try
        {
            offsets = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, int>>(_stickerSettings.JobsheetStickerFieldOffsetsJson ?? "{}") ?? [];
        }
        catch
        {
            offsets = [];
        }
        // Returns inline CSS for one field. A missing key reads as 0, and the value is clamped to
        // ±100 tenths, which is ±10 mm. For example, 35 gives translateY(3.5mm) and 250 gives
        // 10mm. A transform on a relatively positioned element moves the field without shifting
        // the other fields in the flow.
        string O(string key) => $"position:relative;transform:translateY({N(Math.Clamp(offsets.GetValueOrDefault(key), -100, 100) / 10d)}mm);";
        var patternSize = _stickerSettings.JobsheetStickerPatternSizeTenthsMm / 10d;
        // The estimate is taken out of the column flow by the absolute positioning in the
        // .label-price rule, which pins it to the top-right corner.
        var estimateHtml = _stickerSettings.JobsheetStickerShowEstimate ? $"<div class='label-price' style='{O("estimate")}'>{J(format(x.EstimatedAmount))}</div>" : "";
        var mobileHtml = _stickerSettings.JobsheetStickerShowMobile ? $"<div class='label-brand' style='font-size:{_stickerSettings.JobsheetStickerDetailFontSize}pt;text-align:left;{O("mobile")}'>Mob - {J(x.Mobile)}</div>" : "";
        // Joins the non-blank values of ReportedFault and OtherFault with ", ". The font is one
        // point under the detail size but never below 5, so a detail size of 7 gives 6 and a
        // detail size of 5 stays at 5.
        var faultHtml = !_stickerSettings.JobsheetStickerShowFaults ? "" : $"<div class='label-sku' style='font-size:{Math.Max(5, _stickerSettings.JobsheetStickerDetailFontSize - 1)}pt;text-align:left;{O("faults")}'>Fault - {J(string.Join(", ", new[] { x.ReportedFault, x.OtherFault }.Where(v => !string.IsNullOrWhiteSpace(v))))}</div>";
        // Only an exact, case-sensitive "None" gives "NO LOCK". Any other type is upper-cased and
        // followed by its value, so PIN with "1234" prints "PIN - 1234"; a pattern also prints its
        // raw value here.
        var unlockType = unlock.UnlockType == "None" ? "NO LOCK" : unlock.UnlockType.ToUpperInvariant() + " - " + unlock.UnlockValue;
        var patternHtml = "";
        if (unlock.UnlockType.Equals("Pattern", StringComparison.OrdinalIgnoreCase))
        {
            // Keeps the digits 1 to 9 in their order and only the first occurrence of each,
            // ignoring any other character. For example, "1-2-3-5-9" gives [1,2,3,5,9] and "1121"
            // gives [1,2].
            var nodes = unlock.UnlockValue.Where(c => c is >= '1' and <= '9').Select(c => c - '0').Distinct().ToList();
            // Maps a node number to a 3×3 grid inside the 100-unit viewBox, with columns and rows
            // at 8, 50 and 92. Node 1 gives 8,8, node 5 gives 50,50 (one step of 42 plus 8 on each
            // axis) and node 9 gives 92,92.
            string Point(int node) => $"{(node - 1) % 3 * 42 + 8},{(node - 1) / 3 * 42 + 8}";
            var lines = string.Join(" ", nodes.Select(Point));
            // Always emits nine dots in the order 1 to 9, and the CSS grid with three columns
            // places them row by row. Dots that appear in the pattern get the selected class,
            // which fills them.
            var dots = string.Concat(Enumerable.Range(1, 9).Select(node => "<i class='" + (nodes.Contains(node) ? "selected" : "") + "'></i>"));
            patternHtml = $"<div class='unlock-pattern' style='width:{N(patternSize)}mm;height:{N(patternSize)}mm;{O("pattern")}' aria-label='Pattern {J(unlock.UnlockValue)}'><svg viewBox='0 0 100 100'><polyline points='{lines}' /></svg>{dots}</div>";
        }
        // The inline grid column uses the configured pattern size and overrides the fixed 9.5mm
        // column in the .unlock-panel rule.
        var unlockHtml = _stickerSettings.JobsheetStickerShowUnlock ? $"<div class='label-digits unlock-panel' style='grid-template-columns:minmax(0,1fr) {N(patternSize)}mm;font-size:{_stickerSettings.JobsheetStickerUnlockFontSize}pt;text-align:left;{O("unlock")}'><span>{J(unlockType)}</span>{patternHtml}</div>" : "";
        var qrSize = _stickerSettings.JobsheetStickerQrSizeTenthsMm / 10d;
        var numberLength = x.JobsheetNumber.Length;
        // Long numbers get a smaller cap: 14 or more characters allow 8 pt, 11 to 13 allow 10 pt,
        // and shorter numbers allow 12 pt. The configured size still wins when it is smaller, so a
        // setting of 11 with a 12-character number gives 10.
        var numberFontSize = Math.Min(_stickerSettings.JobsheetStickerNumberFontSize, numberLength >= 14 ? 8 : numberLength >= 11 ? 10 : 12);
        // The QR appears only when the setting is on and the data URI is not blank. The status URL
        // and the size in millimetres are also written out as data attributes on the image.
        var qrHtml = _stickerSettings.JobsheetStickerShowQrCode && !string.IsNullOrWhiteSpace(x.QrCodeDataUri) ? $"<figure class='label-qr-wrap' style='{O("qr")}'><img class='label-qr' src='{J(x.QrCodeDataUri)}' data-qr-value='{J(x.StatusUrl)}' data-qr-size-mm='{N(qrSize)}' alt='Jobsheet tracking QR'><figcaption>SCAN TO TRACK</figcaption></figure>" : "";
        // When both the unlock panel and the QR are empty, the bottom row is left out entirely
        // instead of being rendered as an empty grid.
        var secondaryRow = string.IsNullOrWhiteSpace(unlockHtml) && string.IsNullOrWhiteSpace(qrHtml) ? "" : "<div class='label-bottom'>" + unlockHtml + qrHtml + "</div>";
        var label = $"<article class='product-label with-border jobsheet-device-label' data-barcode='' data-symbology='code128'><div class='label-primary' style='padding:1mm;gap:.45mm;justify-content:flex-start'><div class='label-client' style='font-size:{numberFontSize}pt;text-align:left;{O("number")}'>{J(x.JobsheetNumber)}</div>{estimateHtml}<div class='label-name' style='font-size:{_stickerSettings.JobsheetStickerDeviceFontSize}pt;text-align:left;{O("device")}'>{J(x.Brand + " " + x.ModelName)}</div>{mobileHtml}{faultHtml}{secondaryRow}</div></article>";
        // The outer element carries the printer settings as data attributes, converted from tenths
        // to millimetres. Media and label sizes are both the single label size, with one column.
        // In the style block, @page sizes the printed page to the label with no margin, and the
        // doubled braces are literal braces in the interpolated string. The trailing hidden
        // element marks the output as a native label document.
        return $"<main class='barcode-print-document' data-media-width-mm='{N(labelW)}' data-media-height-mm='{N(labelH)}' data-label-width-mm='{N(labelW)}' data-label-height-mm='{N(labelH)}' data-label-columns='1' data-roll-gap-mm='{N(_stickerSettings.RollGapTenthsMm / 10d)}' data-printer-dpi='{_stickerSettings.PrinterDpi}' data-print-rotation='{_stickerSettings.PrintRotation}' data-print-offset-x-mm='{N(_stickerSettings.PrintOffsetXTenthsMm / 10d)}' data-print-offset-y-mm='{N(_stickerSettings.PrintOffsetYTenthsMm / 10d)}' data-print-speed='{_stickerSettings.PrintSpeed}' data-print-density='{_stickerSettings.PrintDensity}' data-media-tracking='{J(_stickerSettings.MediaTracking)}' data-printer-language='{J(_stickerSettings.PrinterLanguage)}' data-label-document='true'><section class='barcode-label-page'>{label}</section></main><style>@page{{size:{N(labelW)}mm {N(labelH)}mm;margin:0}}html,body{{margin:0;width:{N(labelW)}mm;height:{N(labelH)}mm}}.barcode-label-page,.product-label{{box-sizing:border-box;width:{N(labelW)}mm;height:{N(labelH)}mm}}.product-label{{position:relative;border:.25mm solid #111;border-radius:2mm;padding:1mm;font-family:'{J(_stickerSettings.JobsheetStickerFontFamily)}',sans-serif;overflow:hidden}}.label-primary{{display:flex;flex-direction:column;height:100%;min-width:0;gap:.45mm}}.label-client{{box-sizing:border-box;max-width:calc(100% - 17mm);overflow:hidden;font-weight:800;letter-spacing:.02em;line-height:1.05;white-space:nowrap}}.label-price{{position:absolute;right:1mm;top:1mm;max-width:16mm;overflow:hidden;font-size:{Math.Max(6, Math.Min(10, _stickerSettings.JobsheetStickerDeviceFontSize))}pt;font-weight:800;line-height:1.05;white-space:nowrap}}.label-name{{font-weight:850;margin-top:.4mm}}.label-brand{{font-size:{_stickerSettings.JobsheetStickerDetailFontSize}pt;font-weight:700}}.label-sku{{font-size:{Math.Max(5, _stickerSettings.JobsheetStickerDetailFontSize - 1)}pt;line-height:1.08;max-height:7mm;overflow:hidden}}.label-bottom{{display:grid;grid-template-columns:minmax(0,1fr) {N(qrSize)}mm;align-items:end;gap:.8mm;min-width:0;min-height:0;margin-top:auto}}.label-digits{{font-weight:800;letter-spacing:.01em}}.unlock-panel{{box-sizing:border-box;display:grid;grid-template-columns:minmax(0,1fr) 9.5mm;align-items:center;min-width:0;max-width:100%;overflow:hidden;gap:.5mm;padding:.6mm;border:.2mm solid #111;border-radius:1mm;background:#fff;color:#111}}.unlock-panel>span{{min-width:0;overflow:hidden;line-height:1.15;overflow-wrap:anywhere}}.unlock-pattern{{position:relative;display:grid;grid-template-columns:repeat(3,1fr);gap:.65mm;width:9.5mm;height:9.5mm;padding:.4mm;box-sizing:border-box;overflow:hidden}}.unlock-pattern svg{{position:absolute;inset:1.1mm;width:7.3mm;height:7.3mm}}.unlock-pattern polyline{{fill:none;stroke:#111;stroke-linecap:round;stroke-linejoin:round;stroke-width:6}}.unlock-pattern i{{z-index:1;display:block;min-width:0;min-height:0;border:.18mm solid #111;border-radius:50%;background:#fff}}.unlock-pattern i.selected{{background:#111;box-shadow:0 0 0 .2mm #fff inset}}.label-qr-wrap{{box-sizing:border-box;display:flex;flex-direction:column;align-items:center;width:{N(qrSize)}mm;margin:0;overflow:hidden}}.label-qr{{display:block;width:{N(qrSize)}mm;height:{N(qrSize)}mm;object-fit:contain;image-rendering:pixelated}}.label-qr-wrap figcaption{{max-width:100%;margin-top:.15mm;overflow:hidden;font-size:4pt;font-weight:850;letter-spacing:0;line-height:1;white-space:nowrap}}</style><i data-galdano-printer-language='native' data-native-label-document='true' hidden></i>";
    }
    /// <summary>
    /// Produces the full intake document. Each term from PrintTerms is HTML-encoded into its own
    /// list item.
    /// </summary>
    public string Html(JobsheetDto x)
    {
        var items = string.Join("", PrintTerms.Select(term => $"<li>{H(term)}</li>"));
        // The status QR needs both the template switch and a non-blank data URI.
        var qr = _template.ShowQrCode && !string.IsNullOrWhiteSpace(x.QrCodeDataUri)
            ? $"<img class=\"qr\" src=\"{H(x.QrCodeDataUri)}\" alt=\"Repair status QR\">"
            : string.Empty;
        var balance = 0m;
        string? paymentPayload = null;
        var payment = _paymentTemplate.ShowPaymentQr && _paymentTemplate.PaymentQrOnJobsheet && balance > 0 && (paymentPayload != null || UpiPaymentQr.IsValidUpiId(_paymentTemplate.PaymentQrUpiId))
            ? $"<section class=\"payment-qr\"><img class=\"qr\" src=\"{H(paymentPayload is null ? UpiPaymentQr.BuildDataUri(_paymentTemplate.PaymentQrUpiId, _paymentTemplate.PaymentQrPayeeName, balance, x.JobsheetNumber, UpiPaymentQr.ExpandNote(_paymentTemplate.PaymentQrNote, x.JobsheetNumber), 5) : UpiPaymentQr.BuildDataUriFromPayload(paymentPayload, 5))}\" alt=\"UPI payment QR\"><div><b>Scan to pay {H(format(balance))}</b><small>UPI - {H(x.JobsheetNumber)}</small></div></section>"
            : string.Empty;
        // The WhatsApp number is appended after a middle dot only when one is configured.
        var whatsApp = string.IsNullOrWhiteSpace(_template.WhatsAppNumber) ? string.Empty : $" &middot; WhatsApp: {H(_template.WhatsAppNumber)}";
        var headerText = string.IsNullOrWhiteSpace(_template.HeaderText) ? string.Empty : $"<p>{H(_template.HeaderText)}</p>";
        // Unlike Delivery, this omits the other-fault paragraph entirely when the value is blank.
        var otherFault = string.IsNullOrWhiteSpace(x.OtherFault) ? string.Empty : $"<p>Other fault: {H(x.OtherFault)}</p>";
        // The $$ raw strings treat single braces as literal text and double braces as
        // interpolation. ReceivedAt is shown in the local time of the machine building the
        // document, and a null ExpectedDeliveryAt leaves that cell empty.
        return $$"""<!doctype html><html><body><main class="jobsheet-document" data-theme="{{H(_template.Theme)}}" data-layout="{{H(_template.ContentLayout)}}"><header><div>"""
            + $$"""<small>GaldaNo Device Care</small><h1>{{H(_template.HeaderTitle)}}</h1><h2>{{H(_template.BusinessName)}}</h2><p>{{H(_template.Address)}}</p><p>Phone: {{H(_template.PhoneNumber)}}{{whatsApp}}</p>{{headerText}}</div>{{qr}}</header>"""
            + $$"""<section class="document-number"><b>{{H(x.JobsheetNumber)}}</b><span>{{x.ReceivedAt.ToLocalTime():dd MMM yyyy hh:mm tt}}</span></section>"""
            + $$"""<h3>Customer &amp; device</h3><dl><dt>Customer</dt><dd>{{H(x.CustomerName)}}</dd><dt>Mobile</dt><dd>{{H(x.Mobile)}}</dd><dt>Device</dt><dd>{{H($"{x.DeviceType} - {x.Brand} {x.ModelName}")}}</dd><dt>Serial / IMEI</dt><dd>{{H(x.SerialOrImei)}}</dd><dt>Accessories</dt><dd>{{H(x.Accessories)}}</dd></dl>"""
            + $$"""<h3>Reported fault</h3><p>{{H(x.ReportedFault)}}</p>{{otherFault}}"""
            + $$"""<h3>Estimate &amp; delivery</h3><dl><dt>Estimate</dt><dd>{{H(format(x.EstimatedAmount))}}</dd><dt>Advance</dt><dd>{{H(format(x.AdvanceAmount))}}</dd><dt>Status</dt><dd>{{H(x.Status)}}</dd><dt>Expected</dt><dd>{{x.ExpectedDeliveryAt?.ToLocalTime():dd MMM yyyy}}</dd><dt>Received by</dt><dd>{{H(x.ReceivedBy)}}</dd></dl>"""
            + $$"""{{payment}}<h3>Terms &amp; conditions</h3><ol>{{items}}</ol><footer>{{H(_template.FooterText)}}</footer></main></body></html>""";
    }
    /// <summary>
    /// Plain-text form of the intake document, with no encoding. Blank entries separate the
    /// sections. A null entry, such as a missing OtherFault, becomes an empty line because
    /// string.Join treats null as empty. The terms are numbered from 1 and joined into a single
    /// entry.
    /// </summary>
    public string Text(JobsheetDto x)
    {
        var lines = new[]
        {
            _template.BusinessName,
            _template.HeaderTitle,
            _template.Address,
            "Phone: " + _template.PhoneNumber + "  WhatsApp: " + _template.WhatsAppNumber,
            string.Empty,
            "JOBSHEET: " + x.JobsheetNumber,
            $"DATE: {x.ReceivedAt.ToLocalTime():dd MMM yyyy hh:mm tt}",
            string.Empty,
            "CUSTOMER & DEVICE",
            "Customer: " + x.CustomerName,
            "Mobile: " + x.Mobile,
            $"Device: {x.DeviceType} - {x.Brand} {x.ModelName}",
            "Serial / IMEI: " + x.SerialOrImei,
            "Accessories: " + x.Accessories,
            string.Empty,
            "REPORTED FAULT",
            x.ReportedFault,
            x.OtherFault,
            string.Empty,
            "ESTIMATE & DELIVERY",
            "Estimate: " + format(x.EstimatedAmount),
            "Advance: " + format(x.AdvanceAmount),
            "Expected: " + x.ExpectedDeliveryAt?.ToLocalTime().ToString("dd MMM yyyy"),
            "Received by: " + x.ReceivedBy,
            string.Empty,
            "TERMS & CONDITIONS",
            string.Join(Environment.NewLine, PrintTerms.Select((term, index) => $"{index + 1}. {term}")),
            string.Empty,
            _template.FooterText
        };
        return string.Join(Environment.NewLine, lines);
    }
    /// <summary>
    /// Every read of flow uses ?., so a null flow gives zero parts, zero totals and no delivery
    /// amounts. A paymentPayload, when given, replaces the payment QR built from the UPI settings.
    /// </summary>
    public static string Delivery(JobsheetDto job, JobsheetTemplateSettingsDto template, ReceiptTemplateSettingsDto paymentTemplate, JobsheetWorkflowDto flow, Func<decimal, string> Money, string? paymentPayload = null)
    {
        var delivery = flow?.Delivery;
        var cash = delivery?.CashAmount ?? 0;
        var online = delivery?.OnlineAmount ?? 0;
        var refund = delivery?.ReturnAmount ?? 0;
        // The balance comes from the recorded delivery when one exists. Otherwise a job whose
        // status is exactly "Cancelled" shows its advance, and any other job shows TotalDue, or 0.
        // For example, with no delivery, a cancelled job with an advance of 500 shows 500, and a
        // job with a TotalDue of 1200 shows 1200.
        var balance = delivery?.BalanceAmount ?? (job.Status == "Cancelled" ? job.AdvanceAmount : flow?.TotalDue ?? 0);
        // Delivery terms come from parsing the free-text TermsAndConditions, not from the Terms
        // list used by the instance methods.
        var terms = ParseTerms(template.TermsAndConditions);
        var items = string.Join("", terms.Select(term => $"<li>{HD(term)}</li>"));
        var qr = template.ShowQrCode && !string.IsNullOrWhiteSpace(job.QrCodeDataUri)
            ? $"<img class=\"qr\" src=\"{HD(job.QrCodeDataUri)}\" alt=\"Repair status QR\">"
            : string.Empty;
        // && binds tighter than ||, so the last condition means "no payload and an invalid UPI
        // ID". The payment section is skipped for cancelled jobs, when either QR switch is off,
        // when the balance is not positive, or in that last case.
        var payment = job.Status == "Cancelled" || !paymentTemplate.ShowPaymentQr || !paymentTemplate.PaymentQrOnJobsheet || balance <= 0 || paymentPayload is null && !UpiPaymentQr.IsValidUpiId(paymentTemplate.PaymentQrUpiId)
            ? string.Empty
            : $"<section class=\"payment-qr\"><img class=\"qr\" src=\"{HD(paymentPayload is null ? UpiPaymentQr.BuildDataUri(paymentTemplate.PaymentQrUpiId, paymentTemplate.PaymentQrPayeeName, balance, job.JobsheetNumber, UpiPaymentQr.ExpandNote(paymentTemplate.PaymentQrNote, job.JobsheetNumber), 5) : UpiPaymentQr.BuildDataUriFromPayload(paymentPayload, 5))}\" alt=\"UPI payment QR\"><div><b>Scan to pay {HD(Money(balance))}</b><small>UPI - {HD(job.JobsheetNumber)}</small></div></section>";
        var whatsApp = string.IsNullOrWhiteSpace(template.WhatsAppNumber) ? string.Empty : $" &middot; WhatsApp: {HD(template.WhatsAppNumber)}";
        var headerText = string.IsNullOrWhiteSpace(template.HeaderText) ? string.Empty : $"<p>{HD(template.HeaderText)}</p>";
        // Uses the same header and customer layout as Html, but always emits the other-fault
        // paragraph, adds the repair-parts and payment-summary rows, and has no expected-delivery
        // row.
        return $$"""<!doctype html><html><body><main class="jobsheet-document" data-theme="{{HD(template.Theme)}}" data-layout="{{HD(template.ContentLayout)}}"><header><div>"""
            + $$"""<small>GaldaNo Device Care</small><h1>{{HD(template.HeaderTitle)}}</h1><h2>{{HD(template.BusinessName)}}</h2><p>{{HD(template.Address)}}</p><p>Phone: {{HD(template.PhoneNumber)}}{{whatsApp}}</p>{{headerText}}</div>{{qr}}</header>"""
            + $$"""<section class="document-number"><b>{{HD(job.JobsheetNumber)}}</b><span>{{job.ReceivedAt.ToLocalTime():dd MMM yyyy hh:mm tt}}</span></section>"""
            + $$"""<h3>Customer &amp; device</h3><dl><dt>Customer</dt><dd>{{HD(job.CustomerName)}}</dd><dt>Mobile</dt><dd>{{HD(job.Mobile)}}</dd><dt>Device</dt><dd>{{HD($"{job.DeviceType} - {job.Brand} {job.ModelName}")}}</dd><dt>Serial / IMEI</dt><dd>{{HD(job.SerialOrImei)}}</dd><dt>Accessories</dt><dd>{{HD(job.Accessories)}}</dd></dl>"""
            + $$"""<h3>Reported fault</h3><p>{{HD(job.ReportedFault)}}</p><p>{{HD(job.OtherFault)}}</p>"""
            + $$"""<h3>Estimate &amp; delivery</h3><dl><dt>Estimate</dt><dd>{{HD(Money(job.EstimatedAmount))}}</dd><dt>Repair parts</dt><dd>{{HD(Money(flow?.PartsTotal ?? 0))}}</dd><dt>Advance</dt><dd>{{HD(Money(job.AdvanceAmount))}}</dd><dt>Status</dt><dd>{{HD(job.Status)}}</dd><dt>Received by</dt><dd>{{HD(job.ReceivedBy)}}</dd></dl>"""
            + $$"""<h3>Payment summary</h3><dl><dt>Cash paid</dt><dd>{{HD(Money(cash))}}</dd><dt>Online / card</dt><dd>{{HD(Money(online))}}</dd><dt>Refund</dt><dd>{{HD(Money(refund))}}</dd><dt>Balance</dt><dd>{{HD(Money(balance))}}</dd></dl>"""
            + $$"""{{payment}}<h3>Terms &amp; conditions</h3><ol>{{items}}</ol><footer>{{HD(template.FooterText)}}</footer></main></body></html>""";
    }

    /// <summary>
    /// Splits on CR and LF, trims each line and drops empty ones. It then strips a leading number
    /// such as "1." or "2)", or a bullet such as "-", "*" or "•". For example, "1. No
    /// warranty\r\n\r\n- Pay on pickup" gives ["No warranty", "Pay on pickup"]. A line holding only
    /// "3." becomes empty and is dropped.
    /// </summary>
    private static List<string> ParseTerms(string? value) =>
        (value ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).Select(term => Regex.Replace(term, @"^\s*(?:\d+[.)]|[-*•])\s*", string.Empty)).Where(term => !string.IsNullOrWhiteSpace(term)).ToList();

    /// <summary>
    /// Unlike Delivery, this reads flow.Delivery, flow.PartsTotal and flow.TotalDue directly, so
    /// flow must not be null. Terms are printed as their raw text block, without parsing or
    /// numbering.
    /// </summary>
    public static string DeliveryText(JobsheetDto job, JobsheetTemplateSettingsDto template, JobsheetWorkflowDto flow, Func<decimal, string> Money)
    {
        var delivery = flow.Delivery;
        var lines = new[]
        {
            template.BusinessName,
            template.HeaderTitle,
            template.Address,
            "Phone: " + template.PhoneNumber + "  WhatsApp: " + template.WhatsAppNumber,
            string.Empty,
            "JOBSHEET: " + job.JobsheetNumber,
            $"DATE: {job.ReceivedAt.ToLocalTime():dd MMM yyyy hh:mm tt}",
            "Customer: " + job.CustomerName,
            "Mobile: " + job.Mobile,
            $"Device: {job.DeviceType} - {job.Brand} {job.ModelName}",
            "Serial / IMEI: " + job.SerialOrImei,
            "Reported fault: " + job.ReportedFault,
            "Other fault: " + job.OtherFault,
            "Estimate: " + Money(job.EstimatedAmount),
            "Repair parts: " + Money(flow.PartsTotal),
            "Advance: " + Money(job.AdvanceAmount),
            "Status: " + job.Status,
            string.Empty,
            "PAYMENT SUMMARY",
            "Cash: " + Money(delivery?.CashAmount ?? 0),
            "Online / card: " + Money(delivery?.OnlineAmount ?? 0),
            "Refund: " + Money(delivery?.ReturnAmount ?? 0),
            "Balance: " + Money(delivery?.BalanceAmount ?? (job.Status == "Cancelled" ? job.AdvanceAmount : flow.TotalDue)),
            string.Empty,
            template.TermsAndConditions,
            string.Empty,
            template.FooterText
        };
        return string.Join(Environment.NewLine, lines);
    }
    /// <summary>
    /// J, H and HD all HTML-encode and turn null into "". They also encode quote characters, which
    /// matters because the sticker puts values in single-quoted attributes and the documents use
    /// double-quoted ones.
    /// </summary>
    internal static string J(string? value) => WebUtility.HtmlEncode(value ?? string.Empty);
    internal static string H(string? value) => WebUtility.HtmlEncode(value ?? string.Empty);
    internal static string HD(string? value) => WebUtility.HtmlEncode(value ?? string.Empty);
}
