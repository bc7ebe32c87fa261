/*
 * Classifies relative API paths as Cloud-owned routes or Cloud-managed writes, and chooses the
 * operational base URI from an endpoint profile. Path matching ignores case, the query string and
 * surrounding slashes. Family entries match a path and anything beneath it, while exact entries
 * match only the path itself. ResolveOperationalEndpoint checks the profile in a fixed order:
 * authority transition, Emergency Cloud, Cloud mode, Hub health, then Hub address validity.
 */
using POS.Shared.Dtos;
using POS.Shared.Exceptions;

namespace POS.Shared.Services;

/// <summary>
/// Outlet/Cloud routing invariants. A handler may add authentication, but it must never decide
/// which plane owns a request. Account and system APIs remain Cloud-owned in every outlet mode.
/// </summary>
public static class OutletEndpointRoutingPolicy
{
    /// <summary>
    /// These prefixes are matched at segment boundaries for every HTTP method, so "api/sms/send"
    /// matches "api/sms" but "api/smsx" does not.
    /// </summary>
    private static readonly string[] CloudControlPlaneRouteFamilies =
    [
        "api/outlet-hubs",
        "api/outlet-sync",
        "api/device-sessions",
        "api/payment-providers",
        "api/subscriptions",
        "api/super-admin",
        "api/demo-requests",
        "api/sms",
        "api/shared-expenses",
        "api/account-recovery",
        "api/customer-documents/share",
        "api/customer-documents/invoice-link",
        "api/customer-documents/repair-link",
        "api/customer-links/public",
        "api/customer-links/manage",
        "api/customer-links/response-review",
        "api/outlet-stock-transfers/configuration",
        "api/custom-orders/settings",
        "api/custom-orders/booking",
        "api/custom-orders/customer"
    ];

    public static bool IsCloudControlPlaneRoute(string relative)
        => CloudControlPlaneRouteFamilies.Any(path => IsRoute(relative, path)) || IsCloudAccountingRoute(relative);

    /// <summary>
    /// Only these accounting subtrees are Cloud-owned. For example,
    /// "api/financial-accounts/periods/2/close" matches, while other paths under financial-accounts
    /// stay on the Hub.
    /// </summary>
    public static bool IsCloudAccountingRoute(string relative)
        => new[] { "periods", "governance", "accountant-integrations", "approval-thresholds", "audit-package" }
            .Any(path => IsRoute(relative, "api/financial-accounts/" + path));

    /// <summary>
    /// Only non-read methods under these prefixes are sent to Cloud. Reads of the same paths can
    /// still be served by the Hub.
    /// </summary>
    private static readonly string[] CloudManagedWriteRouteFamilies =
    [
        "api/owner-admin/outlets",
        "api/owner-admin/settings/tax-rules",
        "api/owner-admin/settings/gst-amendments",
        "api/owner-admin/print-routes",
        "api/owner-admin/staff-users",
        "api/shifts/roster",
        "api/super-admin"
    ];

    /// <summary>
    /// These entries match the path itself and nothing beneath it. A POST to "api/products/uoms" is
    /// Cloud-managed, but a POST to "api/products/uoms/5" is not.
    /// </summary>
    private static readonly string[] CloudManagedExactWriteRoutes =
    [
        "api/products/uoms",
        "api/products/compatibility-groups",
        "api/products/barcode-label-settings",
        "api/jobsheets/template",
        "api/jobsheets/fault-definitions",
        "api/owner-admin/settings/currency",
        "api/owner-admin/settings/credit-policy",
        "api/owner-admin/settings/receipt-template",
        "api/owner-admin/roles",
        "api/owner-admin/approval-rules",
        "api/print-jobs/retention-settings",
        "api/custom-orders/settings",
        "api/gst-compliance/periods/transition",
        "api/gst-compliance/gstr2b/import",
        "api/platform/maintenance"
    ];

    public static bool IsCloudManagedWrite(string relative, string method)
    {
        // Method names are compared case-sensitively in upper case, which is the form HttpMethod
        // uses for standard verbs.
        if (method is "GET" or "HEAD" or "OPTIONS")
            return false;
        if (CloudManagedExactWriteRoutes.Any(path => IsExactRoute(relative, path))
            || CloudManagedWriteRouteFamilies.Any(path => IsRoute(relative, path)))
        {
            return true;
        }
        const string couponAdmin = "api/owner-admin/discount-coupons";
        // Coupon administration writes go to Cloud, except the quote subtree. A POST to
        // "api/owner-admin/discount-coupons/quote" returns false.
        return IsRoute(relative, couponAdmin) && !IsRoute(relative, couponAdmin + "/quote");
    }

    public static Uri ResolveOperationalEndpoint(OutletEndpointProfileDto profile)
    {
        // A transition in progress blocks all new work, even when Emergency Cloud is active,
        // because it is checked first.
        if (profile.AuthorityTransitionActive)
            throw new BusinessRuleException(
                "GaldaNo is completing a verified return from Emergency Cloud to the Outlet Hub. New transactions are briefly paused while open shifts and held bills are transferred without closing them. Retry when Outlet Connectivity shows Hub authority restored.",
                "Returning authority to Outlet Hub");
        if (profile.EmergencyCloudActive)
        {
            if (!profile.CloudApiHealthy)
                throw new BusinessRuleException(
                    "Emergency Cloud authority is active, but Cloud is unreachable. The isolated Hub remains read-only until an authorized return is completed.",
                    "Emergency Cloud unavailable");
            return new Uri(profile.CloudApiBaseUrl, UriKind.Absolute);
        }

        // A replica in Cloud mode does not take this branch and instead goes through the Hub
        // health and address checks below.
        if (profile.Mode == "Cloud" && !profile.IsReadOnlyReplica)
            return new Uri(profile.CloudApiBaseUrl, UriKind.Absolute);

        if (!profile.LocalApiHealthy || !profile.LocalOperationsReady)
        {
            // No automatic Cloud failover. Intentional offline Hub mode means the outlet keeps
            // selling, shifting, receiving and printing from its own Hub while the internet is out.
            // Cloud reports/admin remain available from a connected browser.
            throw new BusinessRuleException(
                "The outlet Hub is unavailable or its data is not ready. Reconnect to the outlet network and retry. Existing outlet work remains on the Hub; Cloud reports and administration are still available.",
                "Reconnect to Outlet Hub");
        }

        // The Hub address must be absolute and use HTTP or HTTPS. Anything else is rejected rather
        // than guessed.
        if (!Uri.TryCreate(profile.LocalApiBaseUrl, UriKind.Absolute, out var local)
            || (local.Scheme != Uri.UriSchemeHttp && local.Scheme != Uri.UriSchemeHttps))
            throw new BusinessRuleException("Configure a valid Outlet Hub address.", "Outlet Hub address required");
        return local;
    }

    public static bool IsRoute(string relative, string route)
    {
        // Only the text before the first '?' is compared. For example, "/API/Sms/send?x=1" trims
        // to "API/Sms/send" and matches "api/sms" through the slash-suffixed prefix check.
        var path = relative.Split('?', 2)[0].Trim('/');
        return path.Equals(route.Trim('/'), StringComparison.OrdinalIgnoreCase)
               || path.StartsWith(route.Trim('/') + "/", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsExactRoute(string relative, string route)
        => relative.Split('?', 2)[0].Trim('/').Equals(route.Trim('/'), StringComparison.OrdinalIgnoreCase);
}
