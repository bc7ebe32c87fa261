/*
 * Maps outlet-admin section keys and standalone page keys to module codes, then decides whether a
 * section or page is shown by looking for that code among the caller's enabled modules. Both maps
 * and the enabled-module check ignore case. A key missing from its map needs no module, so it is
 * always shown. The super-admin flag shows everything regardless of modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace POS.Shared.Services;

/// <summary>
/// Single source of truth for the outlet-admin cards and service pages.
/// </summary>
public static class BusinessProfilePagePolicy
{
    /// <summary>
    /// Section key to module code for the outlet-admin area, for example "shift" needs
    /// "NAV_SHIFTS"; any key not listed here is treated as needing no module.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> OwnerAdminModules =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["dashboard"] = "NAV_DASHBOARD",
            ["clients"] = "NAV_CLIENTS",
            ["outlets"] = "NAV_OUTLETS",
            ["tables"] = "NAV_TABLES",
            ["menus"] = "NAV_MENUS",
            ["categories"] = "NAV_CATEGORIES",
            ["products"] = "NAV_PRODUCTS",
            ["access"] = "NAV_ACCESS",
            ["shift"] = "NAV_SHIFTS",
            ["grn"] = "NAV_GRN",
            ["accounts"] = "NAV_ACCOUNTS",
            ["configuration"] = "NAV_CONFIGURATION",
            ["finance"] = "NAV_FINANCE",
            ["reports"] = "NAV_REPORTS",
            ["integrations"] = "NAV_INTEGRATIONS",
        };

    /// <summary>
    /// Page key to module code for standalone pages. Some keys such as "products" also appear in
    /// the owner-admin map with the same code, but the two maps are looked up separately.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> StandaloneModules =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["products"] = "NAV_PRODUCTS",
            ["product-search"] = "NAV_PRODUCT_SEARCH",
            ["categories"] = "NAV_CATEGORIES",
            ["tables"] = "NAV_TABLES",
            ["menus"] = "NAV_MENUS",
            ["gst-billing"] = "NAV_GST_BILLING",
            ["gst-readiness"] = "NAV_GST_READINESS",
            ["dashboard"] = "NAV_DASHBOARD",
            ["sales"] = "NAV_SALES",
            ["reports"] = "NAV_REPORTS",
            ["expenses"] = "NAV_EXPENSES",
            ["accounts"] = "NAV_ACCOUNTS",
            ["inventory"] = "NAV_INVENTORY",
            ["customers"] = "NAV_CUSTOMERS",
        };

    public static string? OwnerAdminModule(string sectionKey)
        => OwnerAdminModules.TryGetValue(sectionKey, out var module) ? module : null;

    public static string? StandaloneModule(string pageKey)
        => StandaloneModules.TryGetValue(pageKey, out var module) ? module : null;

    /// <summary>
    /// Example: with enabled modules ["nav_tables"], the section key "Tables" resolves to
    /// "NAV_TABLES", which matches ignoring case, so the section is shown.
    /// </summary>
    public static bool ShowOwnerAdminSection(
        IEnumerable<string>? enabledModules,
        string sectionKey,
        bool isSuperAdmin = false)
        => isSuperAdmin || IsEnabled(enabledModules, OwnerAdminModule(sectionKey));

    public static bool ShowStandalonePage(
        IEnumerable<string>? enabledModules,
        string pageKey,
        bool isSuperAdmin = false)
        => isSuperAdmin || IsEnabled(enabledModules, StandaloneModule(pageKey));

    /// <summary>
    /// Returns true when no module is required. When one is required, a null enabled list makes the
    /// null-conditional Contains yield null, and null == true is false, so the item is hidden.
    /// </summary>
    private static bool IsEnabled(IEnumerable<string>? enabledModules, string? requiredModule)
        => requiredModule == null
           || enabledModules?.Contains(requiredModule, StringComparer.OrdinalIgnoreCase) == true;
}
