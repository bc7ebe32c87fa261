/*
 * A fixed table of the SMS texts the app sends. Each entry is keyed by a code and carries a
 * display name, a body with ##name## placeholders, and the ordered names of those placeholders.
 * All is built once, when the class is first used, and never changes, and Get scans it for an
 * exact code match. The placeholders come in a few shapes: shop name with a link, a lone one-time
 * code, a credit-approval code with a request reference and an amount, and a validity date with a
 * link. The password-changed notice takes none.
 */
using System.Collections.Generic;
using System.Linq;

namespace POS.Shared.Utilities;

/// <summary>
/// Content shows the message with its variables as ##name##; Variables lists them in the order of
/// the provider route's VariableNames.
/// </summary>
public sealed record SmsTemplateDefinition(string Code, string Name, string Content, string[] Variables);

/// <summary>The notification messages, one for each route in Msg91ApprovedMappings.</summary>
public static class SmsTemplateCatalog
{
    /// <summary>
    /// Each code appears once, so Get can stop at the first match; an entry added with a code
    /// already used above would never be returned. Every name in an entry's Variables occurs in its
    /// Content, and every placeholder in Content is listed in Variables. For example,
    /// ZB_CREDIT_APPROVAL_AMOUNT_OTP lists otp, request_ref and amount, in the order they appear in
    /// the text, so replacing each listed name leaves no placeholder behind.
    /// </summary>
    public static readonly IReadOnlyList<SmsTemplateDefinition> All =
    [
        new("ZB_ORDER_QUOTE", "Custom order quote", "##shop_name## has sent the quote for your order: ##url##", ["shop_name", "url"]),
        new("ZB_ORDER_CONFIRMED", "Custom order confirmed", "Your order with ##shop_name## is confirmed: ##url##", ["shop_name", "url"]),
        new("ZB_ORDER_PROOF", "Design proof sent", "##shop_name## has shared a design proof for your approval: ##url##", ["shop_name", "url"]),
        new("ZB_ORDER_READY", "Custom order ready", "Your order from ##shop_name## is ready: ##url##", ["shop_name", "url"]),
        new("ZB_ORDER_DISPATCHED", "Custom order dispatched", "Your order from ##shop_name## is on its way: ##url##", ["shop_name", "url"]),
        new("ZB_ORDER_COMPLETED", "Custom order completed", "Thank you for ordering from ##shop_name##: ##url##", ["shop_name", "url"]),
        new("ZB_ORDER_CANCELLED", "Custom order cancelled", "Your order with ##shop_name## was cancelled: ##url##", ["shop_name", "url"]),
        new("ZB_ORDER_PAYMENT", "Custom order payment", "##shop_name## received your order payment: ##url##", ["shop_name", "url"]),
        new("ZB_DOCUMENT_ACCESS_OTP", "Document access code", "Your code to view your document is ##otp##.", ["otp"]),
        new("ZB_SMS_TEST", "Test message", "This is a test message from ##shop_name##.", ["shop_name"]),
        new("ZB_LOGIN_OTP", "Login code", "Your login code is ##otp##.", ["otp"]),
        new("ZB_PASSWORD_RESET_OTP", "Password reset code", "Your password reset code is ##otp##.", ["otp"]),
        new("ZB_PASSWORD_CHANGED", "Password changed", "Your password was changed. Contact your administrator if this was not you.", []),
        new("ZB_DEVICE_RECEIVED", "Device received", "##shop_name## has received your device: ##url##", ["shop_name", "url"]),
        new("ZB_REPAIR_APPROVAL_REQUIRED", "Repair approval required", "##shop_name## needs your approval for the repair estimate: ##url##", ["shop_name", "url"]),
        new("ZB_REPAIR_READY", "Repair ready", "Your device at ##shop_name## is ready: ##url##", ["shop_name", "url"]),
        new("ZB_DEVICE_DELIVERED", "Device delivered", "##shop_name## has delivered your device: ##url##", ["shop_name", "url"]),
        new("ZB_REPAIR_CANCELLED", "Repair cancelled", "Your repair at ##shop_name## was cancelled: ##url##", ["shop_name", "url"]),
        new("ZB_SALE_INVOICE", "Sale invoice", "Your invoice from ##shop_name##: ##url##", ["shop_name", "url"]),
        new("ZB_PAYMENT_RECEIVED", "Payment received", "##shop_name## received your payment: ##url##", ["shop_name", "url"]),
        new("ZB_PAYMENT_REMINDER", "Payment reminder", "A balance is due at ##shop_name##: ##url##", ["shop_name", "url"]),
        new("ZB_CREDIT_APPROVAL_AMOUNT_OTP", "Credit approval code", "Code ##otp## approves credit request ##request_ref## for ##amount##.", ["otp", "request_ref", "amount"]),
        new("ZB_REFUND_COMPLETED", "Refund completed", "##shop_name## has completed your refund: ##url##", ["shop_name", "url"]),
        new("ZB_SUBSCRIPTION_EXPIRY", "Subscription expiry", "Your subscription is valid until ##valid_until##. Renew: ##url##", ["valid_until", "url"]),
        new("ZB_SUBSCRIPTION_RENEWED", "Subscription renewed", "Your subscription is renewed until ##valid_until##: ##url##", ["valid_until", "url"])
    ];

    /// <summary>
    /// The match is ordinal and case-sensitive, so "zb_login_otp" finds nothing. An unknown or null
    /// code makes First throw InvalidOperationException rather than return null, so callers must
    /// pass a code listed in All. The lookup is a linear scan over the 25 entries.
    /// </summary>
    public static SmsTemplateDefinition Get(string code) => All.First(x => x.Code == code);
}
