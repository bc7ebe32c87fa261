using System.Globalization;
using System.Text.RegularExpressions;
using QRCoder;

namespace POS.Shared.Helpers;

/// <summary>
/// UPI payment requests (upi://pay) drawn as PNG QR codes for printed documents.
/// </summary>
public static class UpiPaymentQr
{
    /// <summary>
    /// The handle is 2–256 letters, digits, dots, underscores or hyphens, then @, then a provider
    /// that starts with a letter followed by 1–63 more characters; "ab@bank" matches, "a@bank" does
    /// not.
    /// </summary>
    private static readonly Regex UpiId = new(@"^[A-Za-z0-9._-]{2,256}@[A-Za-z][A-Za-z0-9.-]{1,63}$", RegexOptions.Compiled);

    public static bool IsValidUpiId(string? upiId)
        => !string.IsNullOrWhiteSpace(upiId) && UpiId.IsMatch(upiId.Trim());

    /// <summary>
    /// The note may name the document with {number}; a blank note reads "Payment for {number}".
    /// </summary>
    public static string ExpandNote(string? note, string documentNumber)
        => (string.IsNullOrWhiteSpace(note) ? "Payment for {number}" : note.Trim())
            .Replace("{number}", documentNumber, StringComparison.OrdinalIgnoreCase);

    public static string BuildDataUri(string upiId, string? payeeName, decimal amount, string reference, string note, int pixelsPerModule)
    {
        // The amount always has two decimals and a dot whatever the culture, so 12.5 becomes
        // 12.50; the currency is fixed to INR, and a null payee becomes an empty pn.
        var payload = $"upi://pay?pa={Uri.EscapeDataString(upiId.Trim())}"
            + $"&pn={Uri.EscapeDataString((payeeName ?? string.Empty).Trim())}"
            + $"&am={amount.ToString("0.00", CultureInfo.InvariantCulture)}&cu=INR"
            + $"&tr={Uri.EscapeDataString(reference)}&tn={Uri.EscapeDataString(note)}";
        return BuildDataUriFromPayload(payload, pixelsPerModule);
    }

    public static string BuildDataUriFromPayload(string payload, int pixelsPerModule)
    {
        using var generator = new QRCodeGenerator();
        using var data = generator.CreateQrCode(payload, QRCodeGenerator.ECCLevel.Q);
        var png = new PngByteQRCode(data).GetGraphic(pixelsPerModule);
        return $"data:image/png;base64,{Convert.ToBase64String(png)}";
    }
}
