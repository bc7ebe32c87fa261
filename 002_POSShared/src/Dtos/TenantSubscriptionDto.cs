/*
 * Describes a tenant's subscription for display and for change requests, and turns plan feature
 * codes into readable names. TenantSubscriptionDto combines the plan, billing terms, limits and
 * current usage counts. It derives DaysRemaining and IsOperational from the UTC clock each time
 * they are read. SubscriptionChangeDto is the write shape, with nullable limits and a Reason.
 * Features takes a SubscriptionPlanDto and lists names in three groups: the plan's default codes
 * first, then the remaining known capabilities in catalog order, then unrecognized codes in title
 * case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace POS.Shared.Dtos;

public class TenantSubscriptionDto
{
    public int Id { get; set; }
    public int ClientTenantId { get; set; }
    public string ClientCode { get; set; } = string.Empty;
    public string ClientName { get; set; } = string.Empty;
    public string PlanCode { get; set; } = string.Empty;
    public string PlanName { get; set; } = string.Empty;
    public string Status { get; set; } = "Trial";
    public string BillingCycle { get; set; } = "Trial";
    public string Currency { get; set; } = "INR";
    public decimal? Amount { get; set; }
    public DateTime StartsAt { get; set; }
    public DateTime? EndsAt { get; set; }
    public DateTime? GraceEndsAt { get; set; }
    public bool AutoRenew { get; set; }
    public bool CancelAtPeriodEnd { get; set; }
    public DateTime? CancelledAt { get; set; }
    public string CancellationReason { get; set; } = string.Empty;
    public int MaxOutlets { get; set; }
    public int MaxUsers { get; set; }
    public int MaxDevicesPerOutlet { get; set; }
    public int OutletCount { get; set; }
    public int UserCount { get; set; }
    public int RegisteredDeviceCount { get; set; }
    public string ExternalReference { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;
    public DateTime UpdatedAt { get; set; }
    /// <summary>
    /// Both collections start empty through collection expressions.
    /// </summary>
    public List<SubscriptionFeatureDto> Features { get; set; } = [];
    public List<SubscriptionAppEntitlementDto> AppEntitlements { get; set; } = [];

    /// <summary>
    /// Returns null when EndsAt is unset. Otherwise it rounds any partial day up and never goes
    /// below zero. For example, an end 36 hours ahead gives 1.5, which becomes 2, and an end
    /// already passed gives 0. A Local or Unspecified EndsAt is treated as local time and converted
    /// to UTC first.
    /// </summary>
    public int? DaysRemaining => EndsAt.HasValue ? Math.Max(0, (int)Math.Ceiling((EndsAt.Value.ToUniversalTime() - DateTime.UtcNow).TotalDays)) : null;
    /// <summary>
    /// Trial and Active count as operational until EndsAt passes, or indefinitely if EndsAt is
    /// unset. GracePeriod and PastDue count until GraceEndsAt passes. Any other status is false,
    /// and matching is case-sensitive, so "active" is false. For example, PastDue with EndsAt
    /// passed and GraceEndsAt tomorrow is true.
    /// </summary>
    public bool IsOperational => ((Status is "Trial" or "Active") && (!EndsAt.HasValue || EndsAt.Value.ToUniversalTime() >= DateTime.UtcNow))
        || ((Status is "GracePeriod" or "PastDue") && (!GraceEndsAt.HasValue || GraceEndsAt.Value.ToUniversalTime() >= DateTime.UtcNow));
}

public class SubscriptionChangeDto
{
    public int ClientTenantId { get; set; }
    public string PlanCode { get; set; } = "TRIAL";
    public string Status { get; set; } = "Trial";
    public string BillingCycle { get; set; } = "Trial";
    public string Currency { get; set; } = "INR";
    public decimal? Amount { get; set; }
    public DateTime? StartsAt { get; set; }
    public DateTime? EndsAt { get; set; }
    public DateTime? GraceEndsAt { get; set; }
    public bool AutoRenew { get; set; }
    public bool CancelAtPeriodEnd { get; set; }
    /// <summary>
    /// These limits are nullable here, unlike the int limits on TenantSubscriptionDto, so a change
    /// request can leave them absent.
    /// </summary>
    public int? MaxOutlets { get; set; }
    public int? MaxUsers { get; set; }
    public int? MaxDevicesPerOutlet { get; set; }
    public List<SubscriptionAppEntitlementDto> AppEntitlements { get; set; } = [];
    public string Reason { get; set; } = string.Empty;
    public string ExternalReference { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;
}

public static class SubscriptionPlanPresentation
{
    /// <summary>
    /// Maps each known code to its friendly name. For codes that are not plan defaults, this
    /// array's order sets the display order.
    /// </summary>
    private static readonly (string Code, string Name)[] Capabilities =
    [
        ("BILLING", "Billing & Invoicing"), ("GST_REPORTS", "GST & Tax Reports"), ("INVENTORY", "Inventory Control"),
        ("CUSTOMER_CRM", "Customer CRM"), ("SALES_RETURNS", "Sales Returns & Refunds"), ("SHIFT_MANAGEMENT", "Shift Management"),
        ("PRINT_BRIDGE", "Local Print Bridge"), ("DEVICE_CONTROL", "Device & App Control"), ("RECEIPT_DESIGNER", "Receipt Designer"),
        ("PURCHASING", "Purchasing"), ("ACCOUNTING", "Accounts & Expenses"), ("PURCHASE_RETURNS", "Purchase Returns"),
        ("PRODUCT_VARIANTS", "Product Variants"), ("BATCH_EXPIRY", "Batch & Expiry"), ("SERIAL_IMEI", "Serial / IMEI Tracking"),
        ("WEIGHTED_UOM", "Weighted Units"), ("STOCK_LEDGER", "Stock Ledger & Audit"), ("DISCOUNTS_COUPONS", "Discounts & Coupons"),
        ("MULTI_OUTLET", "Multi-outlet Operations"), ("ADVANCED_REPORTS", "Advanced Reports"), ("APPROVAL_CONTROLS", "Approval Controls"),
        ("TABLES_KOT", "Tables & KOT"), ("KITCHEN", "Kitchen Routing"), ("RECIPES_BOM", "Recipes & BOM"),
        ("OFFLINE_OUTLET_HUB", "Offline Outlet Hub"), ("JOBSHEETS", "Jobsheets"), ("JOBSHEET_STICKER", "Jobsheet Device Stickers"),
        ("CUSTOM_ORDERS", "Custom Order Studio"), ("SALES_COMMISSIONS", "Sales Commissions"), ("SHIFT_ROSTER", "Employee Shift Roster"),
        ("SMS_NOTIFICATIONS", "SMS Notifications (requires setup)"), ("SMS_SCHEDULED", "Scheduled SMS (requires setup)")
    ];

    public static IReadOnlyList<string> Features(SubscriptionPlanDto plan)
    {
        // Case-insensitive, so "billing" in the plan still matches BILLING.
        var included = plan.IncludedFeatureCodes.ToHashSet(StringComparer.OrdinalIgnoreCase);
        var known = Capabilities.Select(x => x.Code).ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Any plan code other than these three gets no defaults. Defaults only move codes to the
        // front: each is still filtered by the included set. For example, a BUSINESS plan that
        // includes BILLING and JOBSHEETS lists "Jobsheets" before "Billing & Invoicing".
        var planDefaults = plan.Code.ToUpperInvariant() switch
        {
            "STARTER" => new[] { "PURCHASING", "ACCOUNTING", "PRODUCT_VARIANTS", "BATCH_EXPIRY", "SERIAL_IMEI", "STOCK_LEDGER" },
            "BUSINESS" => new[] { "MULTI_OUTLET", "ADVANCED_REPORTS", "OFFLINE_OUTLET_HUB", "APPROVAL_CONTROLS", "JOBSHEETS", "CUSTOM_ORDERS" },
            "ENTERPRISE" => new[] { "SALES_COMMISSIONS", "SMS_SCHEDULED", "MULTI_OUTLET", "ADVANCED_REPORTS", "APPROVAL_CONTROLS", "CUSTOM_ORDERS" },
            _ => Array.Empty<string>()
        };
        // Codes in Capabilities must stay unique, because ToDictionary throws on a duplicate key.
        var friendlyNames = Capabilities.ToDictionary(x => x.Code, x => x.Name, StringComparer.OrdinalIgnoreCase);
        // Distinct keeps the first occurrence, so included defaults come before the rest in
        // Capabilities order. Every default code is also in Capabilities, so the friendlyNames
        // lookup finds each included one; a new default code missing from Capabilities would throw
        // KeyNotFoundException here once a plan includes it.
        var standard = planDefaults.Concat(Capabilities.Select(x => x.Code))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Where(included.Contains)
            .Select(code => friendlyNames[code]).ToList();
        // Keeps only included codes that are not in Capabilities and do not start with NAV_ or
        // SMS_MODULE_. They are sorted with the default string comparer, then split on underscores
        // with each word title-cased; for example, "LOYALTY_POINTS" becomes "Loyalty Points".
        var custom = included.Where(x => !known.Contains(x) && !x.StartsWith("NAV_", StringComparison.OrdinalIgnoreCase) && !x.StartsWith("SMS_MODULE_", StringComparison.OrdinalIgnoreCase))
            .OrderBy(x => x)
            .Select(x => string.Join(" ", x.Split('_').Select(word => System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToTitleCase(word.ToLowerInvariant()))));
        // Known capability names come first, in the order built above, followed by the sorted
        // custom names.
        return standard.Concat(custom).ToList();
    }
}

public class SubscriptionFeatureDto
{
    public bool IsEnabled { get; set; }
}

