/*
 * A plain-text receipt is built from an invoice, the receipt template settings and the current
 * currency formatter. A thin HTML wrapper is put around that same text for printing. The text runs
 * from the business header through invoice and customer details, one block per item, then the
 * totals and tax breakdown, each payment, and finally the terms and footer. Every amount goes
 * through CurrencyDisplayService.Format, so receipts use whichever currency that service currently
 * holds.
 */
using System.Net;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public static class CounterReceiptDocument
{
    public static string Text(InvoiceDetailDto invoice, ReceiptTemplateSettingsDto settings,
        CurrencyDisplayService currency)
    {
        var text = new System.Text.StringBuilder();
        text.AppendLine(settings.BusinessName).AppendLine(settings.AddressLine1)
            .AppendLine(settings.AddressLine2).AppendLine(settings.PhoneNumber)
            .AppendLine($"{settings.TaxNumberLabel}: {settings.TaxNumber}")
            .AppendLine(invoice.GstDocumentType == "Non-GST" ? "INVOICE" : settings.DocumentTitle)
            .AppendLine(invoice.InvoiceNumber).AppendLine(invoice.InvoiceDate.ToString("yyyy-MM-dd HH:mm 'UTC'"))
            .AppendLine(invoice.OutletName).AppendLine(invoice.CustomerName)
            .AppendLine(invoice.CustomerGstin)
            .AppendLine($"Place of supply: {invoice.PlaceOfSupply} {invoice.PlaceOfSupplyStateCode}");
        foreach (var line in invoice.Items)
            text.AppendLine(string.IsNullOrWhiteSpace(line.ReceiptItemName) ? line.ProductName : line.ReceiptItemName)
                .AppendLine($"HSN {line.HsnCode} · {line.Quantity} {line.Uom} × {currency.Format(line.UnitPrice)}")
                .AppendLine($"Taxable {currency.Format(line.TaxableAmount)} · GST {line.TaxRate}% · Cess {line.CessRate}%")
                .AppendLine(currency.Format(line.LineTotal + line.TaxAmount));
        text.AppendLine($"Subtotal {currency.Format(invoice.SubTotal)}")
            .AppendLine($"Discount {currency.Format(invoice.Discount)}")
            .AppendLine($"CGST {currency.Format(invoice.CgstAmount)} · SGST {currency.Format(invoice.SgstAmount)}")
            .AppendLine($"UTGST {currency.Format(invoice.UtgstAmount)} · IGST {currency.Format(invoice.IgstAmount)}")
            .AppendLine($"Cess {currency.Format(invoice.CessAmount)} · Tax {currency.Format(invoice.Tax)}")
            .AppendLine($"TOTAL {currency.Format(invoice.GrandTotal)}")
            .AppendLine($"Paid {currency.Format(invoice.PaidAmount)}")
            .AppendLine($"Due {currency.Format(invoice.BalanceDue)}");
        foreach (var payment in invoice.Payments)
            text.AppendLine($"{payment.Method} {currency.Format(payment.Amount)} {payment.ReferenceNumber}");
        return text.AppendLine(settings.TermsAndConditions).AppendLine(settings.FooterText).ToString();
    }

    /// <summary>
    /// The text is HTML-encoded, so characters such as &lt; or &amp; in names show as text instead
    /// of markup, and pre-wrap keeps each line break while letting long lines wrap.
    /// </summary>
    public static string Html(string text)
        => "<main class=\"receipt-print\"><pre style=\"white-space:pre-wrap;font-family:monospace\">"
           + WebUtility.HtmlEncode(text) + "</pre></main>";
}
