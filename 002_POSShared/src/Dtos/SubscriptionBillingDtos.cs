/*
 * Billing contracts for subscription checkout: contact and address checks, checkout requests and
 * payment confirmations, receipts with their tax breakdown, the vendor billing profile, plan
 * catalogue entries and per-application device entitlements. SubscriptionBillingContact and
 * SubscriptionBillingAddress.IsComplete are the validation points; the rest are data carriers,
 * apart from computed members such as ReceiptNumber and RemainingCount. SubscriptionAppCodes
 * supplies the fixed application codes and their display labels, which appear in
 * SubscriptionAppEntitlementDto.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace POS.Shared.Dtos;

public static class SubscriptionBillingContact
{
    /// <summary>
    /// Email must be non-blank, at most 254 characters, free of any whitespace and accepted by
    /// EmailAddressAttribute. Mobile must be '+' followed by a non-zero digit and then 7 to 14 more
    /// digits, giving 8 to 15 digits in all. For example, "+12345678" passes, while "+02345678" and
    /// a 16-digit number fail. A null mobile is treated as empty and fails.
    /// </summary>
    public static bool IsValid(string email, string mobile) =>
        !string.IsNullOrWhiteSpace(email) && email.Length <= 254
        && !email.Any(char.IsWhiteSpace)
        && new EmailAddressAttribute().IsValid(email)
        && Regex.IsMatch(mobile ?? "", @"^\+[1-9][0-9]{7,14}$", RegexOptions.CultureInvariant);
}

public sealed class SubscriptionBillingAddress
{
    public string CountryCode { get; set; } = "";
    public string Country { get; set; } = "";
    public string StateCode { get; set; } = "";
    public string State { get; set; } = "";
    public string City { get; set; } = "";
    /// <summary>
    /// Each of Country, State and City needs at least two characters after trimming, so a value of
    /// "  X " fails; CountryCode and StateCode are not checked.
    /// </summary>
    public bool IsComplete => Country.Trim().Length >= 2 && State.Trim().Length >= 2
        && City.Trim().Length >= 2;
}

public sealed class SubscriptionPortalDto
{
    public string Url { get; set; } = "";
}

/// <summary>
/// A request that omits them gets BillingCycle "Annual" and BillingCountry "India".
/// </summary>
public sealed class SubscriptionCheckoutRequest
{
    public Guid OperationId { get; set; }
    public int? ClientTenantId { get; set; }
    public string PlanCode { get; set; } = "";
    public string BillingCycle { get; set; } = "Annual";
    public string BillingName { get; set; } = "";
    public string BillingAddress { get; set; } = "";
    public string BillingCountry { get; set; } = "India";
    public string BillingState { get; set; } = "";
    public string BillingGstin { get; set; } = "";
    public string BillingCountryCode { get; set; } = "";
    public string BillingStateCode { get; set; } = "";
    public string BillingCity { get; set; } = "";
    public string BillingEmail { get; set; } = "";
    public string BillingMobile { get; set; } = "";
}

public sealed class SubscriptionPaymentConfirmation
{
    public int? ClientTenantId { get; set; }
    public Guid CheckoutId { get; set; }
    public string PaymentId { get; set; } = "";
    public string Signature { get; set; } = "";
}

public sealed class SubscriptionBillingStatus
{
    public SubscriptionBillingProfile Profile { get; set; } = new();
    public List<SubscriptionCheckoutDto> Payments { get; set; } = [];
    public List<PaymentNotificationDto> Notifications { get; set; } = [];
    public bool CanCheckout { get; set; }
    public string ActiveKeyId { get; set; } = "";
    public bool IsTestMode { get; set; }
    public bool InternationalEnabled { get; set; }
    public string Message { get; set; } = "";
    public string PortalUrl { get; set; } = "https://billing.example/subscription";
}

public sealed class SubscriptionCheckoutDto
{
    public Guid Id { get; set; }
    /// <summary>
    /// Derived from Id on every read, formatted as 32 hex digits without hyphens after the prefix,
    /// so it changes whenever Id is reassigned and is never stored separately.
    /// </summary>
    public string ReceiptNumber => $"ZB-{Id:N}";
    public string PlanName { get; set; } = "";
    public string BillingCycle { get; set; } = "";
    public string Currency { get; set; } = "INR";
    public decimal Subtotal { get; set; }
    public decimal Tax { get; set; }
    /// <summary>
    /// Tax and its Cgst, Sgst and Igst parts are independent values; nothing here makes the parts
    /// sum to Tax. StateTaxLabel defaults to "SGST" for labelling the state component.
    /// </summary>
    public decimal Cgst { get; set; }
    public decimal Sgst { get; set; }
    public decimal Igst { get; set; }
    public string StateTaxLabel { get; set; } = "SGST";
    public decimal Total { get; set; }
    public decimal? RefundedTotal { get; set; }
    public long AmountSubunits { get; set; }
    public string KeyId { get; set; } = "";
    public string ProviderOrderId { get; set; } = "";
    public string PaymentId { get; set; } = "";
    public string Status { get; set; } = "Creating";
    public string InvoiceNumber { get; set; } = "";
    public string BillingName { get; set; } = "";
    public string BillingEmail { get; set; } = "";
    public string BillingMobile { get; set; } = "";
    public bool IsTestMode { get; set; }
    public string Message { get; set; } = "";
    public DateTime CreatedAt { get; set; }
    public DateTime ExpiresAt { get; set; }
    public DateTime? PaidAt { get; set; }
    public DateTime? ServiceEndsAt { get; set; }
}

public sealed class SubscriptionBillingProfile
{
    public Guid Revision { get; set; }
    public string LegalName { get; set; } = "Sample Vendor Ltd";
    public string Address { get; set; } = "";
    public string Gstin { get; set; } = "";
    /// <summary>
    /// Defaults to 18 when the profile has not been filled in.
    /// </summary>
    public decimal GstPercent { get; set; } = 18m;
    public string ServiceAccountingCode { get; set; } = "9983";
    public bool Confirmed { get; set; }
    public bool RequiresEInvoice { get; set; }
}

public static class SubscriptionAppCodes
{
    public const string WindowsPos = "WINDOWS_POS";
    public const string Captain = "CAPTAIN";
    public const string PrintBridge = "PRINT_BRIDGE";
    public const string OutletHub = "OUTLET_HUB";
    public const string TabletPos = "TABLET_POS";
    public const string Reports = "REPORTS";
    public const string FutureApp = "FUTURE_APP";
    /// <summary>
    /// Lists the seven codes in declaration order; adding a code means updating both this array and
    /// the DisplayName switch.
    /// </summary>
    public static readonly string[] All =
    {
        WindowsPos, Captain, PrintBridge, OutletHub, TabletPos, Reports, FutureApp
    };

    /// <summary>
    /// Trims and upper-cases the input before matching, so " captain " resolves like CAPTAIN. Null
    /// becomes empty and, like any unknown code, falls to the generic label.
    /// </summary>
    public static string DisplayName(string appCode) => (appCode ?? string.Empty)
        .Trim().ToUpperInvariant() switch
        {
            WindowsPos => "Windows POS",
            Captain => "GaldaNo Captain",
            PrintBridge => "Print Bridge",
            OutletHub => "Outlet Hub",
            TabletPos => "Mobile & Tablet POS",
            Reports => "GaldaNo Reports",
            FutureApp => "Upcoming application",
            _ => "GaldaNo application"
        };
}

public sealed class SubscriptionAppEntitlementDto
{
    public string AppCode { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public int AllowedCount { get; set; }
    public int RegisteredCount { get; set; }
    public int OnlineCount { get; set; }
    /// <summary>
    /// Clamped at zero: 3 allowed with 5 registered gives 0, not -2.
    /// </summary>
    public int RemainingCount => Math.Max(0, AllowedCount - RegisteredCount);
}

/// <summary>
/// Left unsealed, unlike the other types. Each cycle price is nullable, so a plan can leave a cycle
/// unpriced. New instances default to published but inactive.
/// </summary>
public class SubscriptionPlanDto
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public decimal? MonthlyPrice { get; set; }
    public decimal? QuarterlyPrice { get; set; }
    public decimal? AnnualPrice { get; set; }
    public string Currency { get; set; } = "INR";
    public int MaxOutlets { get; set; }
    public int MaxUsers { get; set; }
    public int MaxDevicesPerOutlet { get; set; }
    public bool IsActive { get; set; }
    public bool IsPublished { get; set; } = true;
    public bool IsFeatured { get; set; }
    public bool IsCustomQuote { get; set; }
    public int DisplayOrder { get; set; }
    public string BadgeText { get; set; } = string.Empty;
    public string OfferText { get; set; } = string.Empty;
    public string CallToActionText { get; set; } = "Select plan";
    public string AccentTheme { get; set; } = "teal";
    public List<string> IncludedFeatureCodes { get; set; } = [];
    public List<SubscriptionAppEntitlementDto> AppEntitlements { get; set; } = [];
}

public sealed class SubscriptionPlanCatalogDto
{
    public List<SubscriptionPlanDto> Plans { get; set; } = [];
    public List<SubscriptionCatalogFeatureDto> Features { get; set; } = [];
}

public sealed class PaymentNotificationDto
{
    public Guid Id { get; set; }
    public Guid CheckoutId { get; set; }
    public string Channel { get; set; } = "";
    public string Status { get; set; } = "";
    public string Detail { get; set; } = "";
    public int Attempts { get; set; }
    public DateTime UpdatedAt { get; set; }
    public string ProviderReference { get; set; } = "";
    public string HistoryJson { get; set; } = "";
}

public sealed class SubscriptionCatalogFeatureDto
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
}

