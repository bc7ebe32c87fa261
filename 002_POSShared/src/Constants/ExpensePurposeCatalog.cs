/*
 * Maps each expense purpose code to a display label and to a coarser report category, and lets
 * callers look entries up by either key. All is a fixed, ordered list. ReportCategories is built
 * from it once, when the type is initialized. Both lookups are linear, case-insensitive scans that
 * return the first match, or null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace POS.Shared.Constants;

/// <summary>
/// Code is the lookup key and Label is the text shown to users. ReportCategory groups several
/// codes; for example, six codes share "Other".
/// </summary>
public sealed record ExpensePurposeOption(string Code, string Label, string ReportCategory);

public static class ExpensePurposeCatalog
{
    /// <summary>
    /// Order matters because FindByReportCategory returns the first entry in the category. "Other"
    /// therefore resolves to OPERATING_EXPENSE, "Staff Meal" to TEA_SNACKS and "Transport" to
    /// TRAVEL_CONVEYANCE.
    /// </summary>
    public static readonly IReadOnlyList<ExpensePurposeOption> All =
    [
        new("OPERATING_EXPENSE", "General operating expense", "Other"),
        new("TEA_SNACKS", "Tea, snacks & staff refreshments", "Staff Meal"),
        new("STAFF_WELFARE", "Staff welfare", "Staff Meal"),
        new("TRAVEL_CONVEYANCE", "Travel & local conveyance", "Transport"),
        new("FUEL", "Fuel expense", "Transport"),
        new("RENT", "Rent", "Rent"),
        new("UTILITIES", "Electricity, water & utilities", "Utilities"),
        new("INTERNET_PHONE", "Internet & telephone", "Internet"),
        new("SOFTWARE_SUBSCRIPTION", "Software & subscriptions", "Other"),
        new("REPAIR_MAINTENANCE", "Repairs & maintenance", "Maintenance"),
        new("STATIONERY_PRINTING", "Stationery & printing", "Other"),
        new("HOUSEKEEPING", "Housekeeping & cleaning", "Cleaning"),
        new("PACKAGING", "Packing material", "Packaging"),
        new("COURIER_DELIVERY", "Courier & delivery", "Delivery Commission"),
        new("MARKETING_ADVERTISING", "Marketing & advertising", "Marketing"),
        new("PROFESSIONAL_FEES", "Professional / consultancy fees", "Other"),
        new("BANK_CHARGES", "Bank & payment gateway charges", "Bank Charges"),
        new("LICENSE_RENEWAL", "Licences & renewals", "Other"),
        new("INSURANCE", "Business insurance", "Other"),
        new("COMMISSION", "Sales commission", "Commission"),
        new("MARKETPLACE_COMMISSION", "Marketplace commission", "Marketplace Commission"),
        new("WASTAGE", "Wastage / spoilage", "Wastage"),
        new("OTHER_EXPENSE", "Other expense", "Other")
    ];

    /// <summary>
    /// This must stay declared after All, because static initializers run in textual order and All
    /// would otherwise still be null here. Distinct keeps the first occurrence of each category, so
    /// the list starts Other, Staff Meal, Transport, Rent.
    /// </summary>
    public static IReadOnlyList<string> ReportCategories { get; } = All
        .Select(x => x.ReportCategory)
        .Distinct(StringComparer.OrdinalIgnoreCase)
        .ToArray();

    /// <summary>
    /// Matching ignores case, so "fuel" finds FUEL; a code that is not in the list returns null.
    /// </summary>
    public static ExpensePurposeOption? FindByCode(string code) =>
        All.FirstOrDefault(x => x.Code.Equals(code, StringComparison.OrdinalIgnoreCase));

    public static ExpensePurposeOption? FindByReportCategory(string category) =>
        All.FirstOrDefault(x => x.ReportCategory.Equals(category, StringComparison.OrdinalIgnoreCase));
}
