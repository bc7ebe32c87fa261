/*
 * Defines a fixed catalog of nine SMS modules. Each module groups a code, display name,
 * description, icon name and the template event codes it covers.
 */
using System.Collections.Generic;

namespace POS.Shared.Utilities;

/// <summary>
/// Events lists the ZB_ template codes that belong to the module. It is an array, so its contents
/// stay writable even inside the shared catalog.
/// </summary>
public sealed record SmsModuleDefinition(string Code, string Name, string Description, string Icon, string[] Events);

public static class SmsModuleCatalog
{
    /// <summary>
    /// The list is built once, when the class is first used, and is shared by every caller. Each
    /// event code appears in exactly one module.
    /// </summary>
    public static readonly IReadOnlyList<SmsModuleDefinition> All =
    [
        new("CUSTOM_ORDERS", "Custom cake orders", "Quotes, confirmations, design approval, collection, delivery and payments.", "cake", ["ZB_ORDER_QUOTE", "ZB_ORDER_CONFIRMED", "ZB_ORDER_PROOF", "ZB_ORDER_READY", "ZB_ORDER_DISPATCHED", "ZB_ORDER_COMPLETED", "ZB_ORDER_CANCELLED", "ZB_ORDER_PAYMENT"]),
        new("REPAIRS", "Repairs & jobsheets", "Device received, approval requested, ready, delivered and cancelled.", "build", ["ZB_DEVICE_RECEIVED", "ZB_REPAIR_APPROVAL_REQUIRED", "ZB_REPAIR_READY", "ZB_DEVICE_DELIVERED", "ZB_REPAIR_CANCELLED"]),
        new("SALES", "Sales & invoices", "Send customers a link to their invoice.", "receipt_long", ["ZB_SALE_INVOICE"]),
        new("PAYMENTS", "Payments & refunds", "Payment receipts, balance reminders and refund updates.", "payments", ["ZB_PAYMENT_RECEIVED", "ZB_PAYMENT_REMINDER", "ZB_REFUND_COMPLETED"]),
        new("CREDIT", "Credit approvals", "Verification codes and amounts for credit sale approvals.", "verified_user", ["ZB_CREDIT_APPROVAL_AMOUNT_OTP", "ZB_CREDIT_APPROVAL_OTP"]),
        new("ACCOUNTS", "Account security", "Login codes, password recovery and password change alerts.", "lock", ["ZB_LOGIN_OTP", "ZB_PASSWORD_RESET_OTP", "ZB_PASSWORD_CHANGED"]),
        new("SUBSCRIPTIONS", "Subscriptions", "Expiry reminders and renewal confirmations.", "autorenew", ["ZB_SUBSCRIPTION_EXPIRY", "ZB_SUBSCRIPTION_RENEWED"]),
        new("DOCUMENTS", "Customer document access", "Verify customers before showing their private documents.", "description", ["ZB_DOCUMENT_ACCESS_OTP"]),
        new("TEST", "Service testing", "Send a test to the registered client owner.", "sms", ["ZB_SMS_TEST"])
    ];
}
