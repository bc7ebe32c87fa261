namespace POS.Shared.Helpers;

/// <summary>
/// Wraps printable invoice markup in a whole HTML document sized to the paper width.
/// </summary>
public static class PrintHtmlPreview
{
    public static string BuildInvoice(string html, string paperPageWidth, string accent)
        => "<!doctype html><html><head><meta charset=\"utf-8\"><title>Invoice</title><style>"
            + $"@page{{size:{paperPageWidth} auto;margin:4mm}}:root{{--zb-accent:{accent}}}"
            + "body{margin:0;font-family:Arial,sans-serif;color:#17251f;background:#fff}"
            + "h1,h2,h3{color:var(--zb-accent)}"
            + $"</style></head><body><div style=\"max-width:{paperPageWidth};margin:0 auto\">{html}</div></body></html>";
}
