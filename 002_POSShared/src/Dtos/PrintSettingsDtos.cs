/*
 * Settings for printed receipts and jobsheet barcode labels. The receipt type groups business
 * header text, paper and layout numbers, section show-flags, a QR code, bank details and a payment
 * QR. The label type holds sticker size, fonts and field switches, then the printer's roll gap,
 * resolution, rotation, offsets, speed and density. Defaults come from the property initializers.
 */
namespace POS.Shared.Dtos;

/// <summary>
/// FontScale is a percentage (85-130), PrintDensity 1-5, SafeWidthMm 0 for no fixed width,
/// LineWidthChars 24-48; the print documents clamp to these ranges.
/// </summary>
public class ReceiptTemplateSettingsDto
{
    public string BusinessName { get; set; } = string.Empty;
    public string BusinessSpecialization { get; set; } = string.Empty;
    public string AddressLine1 { get; set; } = string.Empty;
    public string AddressLine2 { get; set; } = string.Empty;
    public string PhoneNumber { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Website { get; set; } = string.Empty;
    public string TaxNumberLabel { get; set; } = "GSTIN";
    public string TaxNumber { get; set; } = string.Empty;
    public string DocumentTitle { get; set; } = "Tax Invoice";
    public string TermsAndConditions { get; set; } = string.Empty;
    public string FooterText { get; set; } = string.Empty;
    public string PromotionFooter { get; set; } = string.Empty;

    public string DefaultPaperProfile { get; set; } = "Thermal80";
    public string PrintTemplate { get; set; } = string.Empty;
    public string ContentStyle { get; set; } = string.Empty;
    /// <summary>
    /// Starts at 100, inside the 85-130 range; a stored 150 would be clamped to 130 by the print
    /// documents.
    /// </summary>
    public int FontScale { get; set; } = 100;
    public int PrintDensity { get; set; } = 3;
    public int SafeWidthMm { get; set; }
    /// <summary>
    /// Starts at 42, within 24-48; a stored 20 would be raised to 24.
    /// </summary>
    public int LineWidthChars { get; set; } = 42;

    public bool ShowReprintLabel { get; set; }
    public bool ShowCustomerName { get; set; }
    public bool ShowOutletName { get; set; }
    public bool ShowServiceMode { get; set; }
    public bool ShowHsnCode { get; set; }
    public bool ShowTaxBreakdown { get; set; }
    public bool ShowAmountInWords { get; set; }
    public bool ShowPaymentDetails { get; set; }
    public bool ShowSignatureBlocks { get; set; }

    public bool ShowQrCode { get; set; }
    public string QrCodeMode { get; set; } = string.Empty;
    public string QrCodeValue { get; set; } = string.Empty;

    public bool ShowBankDetails { get; set; }
    public string BankName { get; set; } = string.Empty;
    public string BankAccountName { get; set; } = string.Empty;
    public string BankAccountNumber { get; set; } = string.Empty;
    public string BankIfsc { get; set; } = string.Empty;

    public bool ShowPaymentQr { get; set; }
    /// <summary>
    /// PaymentQrOnInvoice and PaymentQrOnJobsheet are flags separate from ShowPaymentQr, and each
    /// is false by default.
    /// </summary>
    public bool PaymentQrOnInvoice { get; set; }
    public bool PaymentQrOnJobsheet { get; set; }
    public string PaymentQrUpiId { get; set; } = string.Empty;
    public string PaymentQrPayeeName { get; set; } = string.Empty;
    public string PaymentQrNote { get; set; } = string.Empty;
}

/// <summary>
/// Sizes and offsets ending in TenthsMm are tenths of a millimetre (500 = 50 mm); font sizes are
/// points.
/// </summary>
public class BarcodeLabelSettingsDto
{
    /// <summary>
    /// The defaults give a 50 mm by 30 mm sticker (500 by 300 tenths) with a 9.5 mm pattern and a
    /// 15 mm QR.
    /// </summary>
    public int JobsheetStickerWidthTenthsMm { get; set; } = 500;
    public int JobsheetStickerHeightTenthsMm { get; set; } = 300;
    public int JobsheetStickerPatternSizeTenthsMm { get; set; } = 95;
    public int JobsheetStickerQrSizeTenthsMm { get; set; } = 150;
    /// <summary>
    /// Defaults to an empty JSON object rather than an empty string, so a new instance holds text
    /// that parses as JSON.
    /// </summary>
    public string JobsheetStickerFieldOffsetsJson { get; set; } = "{}";
    public string JobsheetStickerFontFamily { get; set; } = "Arial";
    /// <summary>
    /// Point sizes default to 12 for the number, 9 for the device, and 7 for the detail and unlock
    /// text.
    /// </summary>
    public int JobsheetStickerNumberFontSize { get; set; } = 12;
    public int JobsheetStickerDeviceFontSize { get; set; } = 9;
    public int JobsheetStickerDetailFontSize { get; set; } = 7;
    public int JobsheetStickerUnlockFontSize { get; set; } = 7;
    /// <summary>
    /// Each section switch defaults to true, so a new instance shows the estimate, mobile, faults,
    /// unlock and QR.
    /// </summary>
    public bool JobsheetStickerShowEstimate { get; set; } = true;
    public bool JobsheetStickerShowMobile { get; set; } = true;
    public bool JobsheetStickerShowFaults { get; set; } = true;
    public bool JobsheetStickerShowUnlock { get; set; } = true;
    public bool JobsheetStickerShowQrCode { get; set; } = true;

    /// <summary>
    /// 20 tenths is a 2 mm roll gap.
    /// </summary>
    public int RollGapTenthsMm { get; set; } = 20;
    public int PrinterDpi { get; set; } = 203;
    public int PrintRotation { get; set; }
    /// <summary>
    /// Offsets default to 0 and are in tenths of a millimetre, so a value of 15 shifts the print by
    /// 1.5 mm.
    /// </summary>
    public int PrintOffsetXTenthsMm { get; set; }
    public int PrintOffsetYTenthsMm { get; set; }
    public int PrintSpeed { get; set; } = 4;
    /// <summary>
    /// The label PrintDensity defaults to 8, so it is not bound by the 1-5 range documented for the
    /// receipt type's PrintDensity.
    /// </summary>
    public int PrintDensity { get; set; } = 8;
    public string MediaTracking { get; set; } = "Gap";
    public string PrinterLanguage { get; set; } = string.Empty;
}
