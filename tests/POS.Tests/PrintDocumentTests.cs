/*
 * Builds invoice, counter-receipt and jobsheet print documents from in-memory DTOs and checks the
 * HTML and plain text they produce. Every invoice test starts from the same two-line invoice made
 * by Invoice. Document wraps that invoice in template settings whose paper profile and line width
 * change from test to test. Every money amount goes through one shared currency formatter.
 * Together the tests pin down the paper-size CSS, HTML encoding of customer text, text line
 * widths, which paper wins between the route and the template, the GST tax summary and jobsheet
 * sticker sizing.
 */
using System.Net;
using POS.Shared.Dtos;
using POS.Shared.Helpers;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>The printable invoice, counter receipt and jobsheet documents for the paper profiles.</summary>
public class PrintDocumentTests
{
    /// <summary>
    /// Shared by every test. Its API client is built on a handler given status OK and an empty JSON
    /// object. Amounts asserted below, such as ₹1,312.50, come from this instance.
    /// </summary>
    private static readonly CurrencyDisplayService Currency = new(new OwnerAdminApiClient(new FakeHttpClientFactory(new FakeHandler(HttpStatusCode.OK, "{}")), new SignedInAuth()));

    /// <summary>
    /// Each call returns a new invoice, so the GST test can change ServiceMode and TaxRate without
    /// touching other tests. The totals agree: 1100 + 2 × 75 = 1250, and 1250 + 62.5 tax = 1312.5.
    /// The customer name holds angle brackets to test encoding. The first product name is 47
    /// characters, longer than a 32-character line.
    /// </summary>
    private static InvoiceDetailDto Invoice() => new()
    {
        InvoiceNumber = "IND-0042", OutletName = "Indiranagar", CustomerName = "Meera <VIP>", SubTotal = 1250, Tax = 62.5m, GrandTotal = 1312.5m, ItemCount = 2,
        Items = [new() { ProductName = "Black forest cake with extra cherries and cream", VariantName = "1 kg", Quantity = 1, UnitPrice = 1100, LineTotal = 1100 },
                 new() { ProductName = "Tea", Quantity = 2, UnitPrice = 75, LineTotal = 150 }],
    };

    /// <summary>
    /// The route, when given, carries its own paper profile, and the theory below shows it
    /// overrides the template's profile.
    /// </summary>
    private static InvoicePrintDocument Document(string templateProfile, PrintRouteDto? route = null, int lineWidth = 32)
        => new(Invoice(), new ReceiptTemplateSettingsDto { BusinessName = "Demo Bakery", DefaultPaperProfile = templateProfile, LineWidthChars = lineWidth, ShowCustomerName = true }, route, new ClientTaxProfileDto(), Currency);

    [Fact]
    public void An_invoice_prints_as_html_and_as_text_sized_to_its_paper()
    {
        var thermal = Document("Thermal58");

        var html = thermal.HtmlDocument();
        // 58mm paper must show up as the CSS page size.
        Assert.Contains("@page{size:58mm auto", html);
        Assert.Contains("receipt-print--thermal58", html);
        // The customer name is HTML-encoded, so <VIP> becomes &lt;VIP&gt;.
        Assert.Contains("Meera &lt;VIP&gt;", html);
        var text = thermal.TextContent().Split(Environment.NewLine);
        // At the default width of 32, no text line may be longer than 32 characters.
        Assert.All(text, line => Assert.True(line.Length <= 32, line));
        // The wrapped name's first line must be exactly these 28 characters. Adding " cherries"
        // would make 37, so the break falls at a word boundary.
        Assert.Contains("Black forest cake with extra", text);
        // The label sits at the start of the line and the formatted amount at its end, so the
        // amount is right-aligned.
        Assert.Contains(text, line => line.StartsWith("GRAND TOTAL") && line.EndsWith("₹1,312.50"));
    }

    [Fact]
    public void A_detailed_gst_invoice_without_stored_line_taxable_values_sums_its_tax_summary_from_the_shared_lines()
    {
        var invoice = Invoice();
        // GST billing mode, together with the GST-registered profile and the detailed legal
        // template below, brings in the tax summary table.
        invoice.ServiceMode = "GST Billing";
        // Both lines are at 5% and neither stores a taxable value, so the summary has to derive it
        // from the line amounts.
        foreach (var item in invoice.Items) item.TaxRate = 5;

        var html = new InvoicePrintDocument(invoice, new ReceiptTemplateSettingsDto { DefaultPaperProfile = "A4", PrintTemplate = "GST Legal Detailed" }, null, new ClientTaxProfileDto { IsGstRegistered = true }, Currency).HtmlDocument();

        Assert.Contains("<td>1,100.00</td>", html);
        // There is one 5% summary row, and its taxable amount is the sum of both lines: 1100 + 150
        // = 1250.
        Assert.Contains("<tr><td>GST 5%</td><td>1,250.00</td>", html);
    }

    /// <summary>
    /// Case 1: route A4 beats the Thermal58 template. Case 2: an empty route profile falls back to
    /// the template's A5. Case 3: no route and the unknown Letter template give Thermal80 at 80mm.
    /// </summary>
    [Theory]
    [InlineData("Thermal58", "A4", "A4", "210mm")]
    [InlineData("A5", "", "A5", "148mm")]
    [InlineData("Letter", null, "Thermal80", "80mm")]
    public void The_route_paper_wins_over_the_template_and_an_unknown_paper_prints_as_thermal_80(string template, string? route, string expected, string pageWidth)
    {
        // A null route string means no route object at all, which is different from a route whose
        // paper profile is empty.
        var document = Document(template, route is null ? null : new PrintRouteDto { PaperProfile = route });

        Assert.Equal(expected, document.PaperProfile);
        Assert.Contains($"@page{{size:{pageWidth} auto", document.HtmlDocument());
        // Thermal profiles render without the HTML table class and page profiles render with it.
        // This equality checks both directions.
        Assert.Equal(expected.StartsWith("Thermal"), !document.HtmlContent().Contains("receipt-print__table"));
    }

    /// <summary>
    /// The configured width is clamped: 10 rises to 24 and 100 falls to 48.
    /// </summary>
    [Theory]
    [InlineData(10, 24)]
    [InlineData(100, 48)]
    public void Text_receipts_keep_between_24_and_48_characters_a_line(int configured, int width)
    {
        var lines = Document("Thermal80", lineWidth: configured).TextContent().Split(Environment.NewLine);

        // The longest line must equal the clamped width, so at least one line fills it exactly.
        Assert.Equal(width, lines.Max(line => line.Length));
    }

    [Fact]
    public void The_counter_receipt_lists_each_item_and_prints_as_encoded_preformatted_text()
    {
        var text = CounterReceiptDocument.Text(Invoice(), new ReceiptTemplateSettingsDto { BusinessName = "Demo Bakery", DocumentTitle = "TAX INVOICE" }, Currency);

        // Here the counter receipt text holds the full 47-character product name unbroken.
        Assert.Contains("Black forest cake with extra cherries and cream", text);
        Assert.Contains("TOTAL ₹1,312.50", text);
        // Html wraps the given text in a pre element, encoding the markup characters and keeping
        // the trailing newline.
        Assert.Equal("<main class=\"receipt-print\"><pre style=\"white-space:pre-wrap;font-family:monospace\">Meera &lt;VIP&gt;\n</pre></main>", CounterReceiptDocument.Html("Meera <VIP>\n"));
    }

    [Fact]
    public void Jobsheet_documents_carry_the_job_and_size_the_sticker_from_tenths_of_a_millimetre()
    {
        // The advance is 300 against an estimate of 1800. The delivery slip below prints a balance
        // of 300, not the workflow's TotalDue of 999.
        var job = new JobsheetDto { JobsheetNumber = "JS-0007", CustomerName = "Anu", Mobile = "9876543210", Brand = "Acme", ModelName = "X1", ReportedFault = "No display", EstimatedAmount = 1800, Status = "Cancelled", AdvanceAmount = 300 };
        // The Terms list starts with a blank entry that the output drops. TermsAndConditions uses
        // "1)" and "-" line markers.
        var template = new JobsheetTemplateSettingsDto { BusinessName = "Demo Repairs", Terms = ["", "Data is not covered."], TermsAndConditions = "1) Parts are extra\n- Collect within 30 days" };
        // Sticker sizes are in tenths of a millimetre: 505 becomes 50.5mm and 300 becomes 30mm,
        // with no trailing .0.
        var documents = new JobsheetPrintDocuments(template, new BarcodeLabelSettingsDto { JobsheetStickerWidthTenthsMm = 505, JobsheetStickerHeightTenthsMm = 300 }, Currency.Format);

        var sticker = documents.Sticker(job, new JobsheetStickerUnlockDto { UnlockType = "None" });
        Assert.Contains("data-media-width-mm='50.5' data-media-height-mm='30'", sticker);
        Assert.Contains("@page{size:50.5mm 30mm;margin:0}", sticker);
        Assert.Contains("NO LOCK", sticker);
        // With the blank term dropped, the remaining term is the only list item.
        Assert.Contains("<ol><li>Data is not covered.</li></ol>", documents.Html(job));
        // In the text form, the remaining terms are numbered from 1.
        Assert.Contains("1. Data is not covered.", documents.Text(job));

        var delivery = JobsheetPrintDocuments.Delivery(job, template, new ReceiptTemplateSettingsDto(), new JobsheetWorkflowDto { TotalDue = 999 }, Currency.Format);
        // The delivery slip lists TermsAndConditions instead of the Terms list, with the "1)" and
        // "- " markers removed.
        Assert.Contains("<ol><li>Parts are extra</li><li>Collect within 30 days</li></ol>", delivery);
        Assert.Contains("<dt>Balance</dt><dd>₹300.00</dd>", delivery);
    }
}
