/*
 * Calls the subscription-billing endpoints of the API for the signed-in user and returns every
 * result through ApiClientHelper.ExecuteAsync under a short label. JSON calls go through Send,
 * which picks GET or POST by whether a body is given, while the export and invoice downloads open
 * their own authorized client to read raw bytes. Scope supplies the optional clientTenantId pair
 * and PlatformQuery turns a PlatformBillingFilter into a query string. Two static helpers sit
 * beside the client: one renders billing instants at a fixed +05:30 offset, the other validates a
 * portal address and builds a checkout return URL.
 */
using System.Net.Http.Json;
using System.Globalization;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>
/// Empty record posted as the retry body so that Send takes its POST branch; System.Text.Json
/// writes it as an empty JSON object.
/// </summary>
internal record KnownPaymentRequest();

/// <summary>
/// Remote-safe client for the active merchant's subscription and Cashfree checkout state.
/// </summary>
public sealed class SubscriptionBillingApiClient
{
    private readonly IHttpClientFactory _clients;
    private readonly IClientAuthService _auth;

    public SubscriptionBillingApiClient(IHttpClientFactory clients, IClientAuthService auth)
    {
        _clients = clients;
        _auth = auth;
    }

    /// <summary>
    /// Shared path for JSON calls: a null body means GET, any other body is serialized and POSTed.
    /// The client and response are disposed when the method returns, so the content is read before
    /// then, and a non-success status goes through EnsureSuccessOrThrowFriendlyAsync with a billing
    /// message before any parsing.
    /// </summary>
    private async Task<T> Send<T>(string path, object? body, CancellationToken token)
    {
        using var client = await ApiClientHelper.CreateAuthorizedClientAsync(_clients, _auth);
        using var response = body is null
            ? await client.GetAsync(path, token)
            : await client.PostAsJsonAsync(path, body, token);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(
            response,
            "Subscription billing could not be completed.");
        // A JSON null deserializes to null and is turned into an exception here, so callers of
        // Send never receive a null T.
        return await response.Content.ReadFromJsonAsync<T>(cancellationToken: token)
            ?? throw new InvalidOperationException("The billing response is empty.");
    }

    /// <summary>
    /// Gives an empty string when there is no tenant, so paths built with it end in a bare '?' or
    /// '&amp;'; tenant 42 gives clientTenantId=42.
    /// </summary>
    private static string Scope(int? tenant) =>
        tenant is null ? string.Empty : $"clientTenantId={tenant.Value}";

    private static string PlatformQuery(PlatformBillingFilter f)
    {
        // TestMode, Page and PageSize always produce text, while the other fields may be null.
        // Amounts use the invariant culture, so the decimal separator is '.' whatever the current
        // culture.
        var parts = new Dictionary<string, string?>
        {
            ["from"] = f.From?.ToString("yyyy-MM-dd"),
            ["to"] = f.To?.ToString("yyyy-MM-dd"),
            ["testMode"] = f.TestMode.ToString(),
            ["currency"] = f.Currency,
            ["clientTenantId"] = f.ClientTenantId?.ToString(),
            ["search"] = f.Search,
            ["status"] = f.Status,
            ["planCode"] = f.PlanCode,
            ["billingCycle"] = f.BillingCycle,
            ["minAmount"] = f.MinAmount?.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["maxAmount"] = f.MaxAmount?.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["page"] = f.Page.ToString(),
            ["pageSize"] = f.PageSize.ToString()
        };
        // Null or empty values are dropped, and only values are escaped. Example: Search "a b",
        // TestMode false, Page 1, PageSize 50 and everything else null yield the pairs
        // testMode=False, search=a%20b, page=1 and pageSize=50 joined by '&'.
        return string.Join("&", parts.Where(x => !string.IsNullOrEmpty(x.Value))
            .Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value!)));
    }

    public Task<ApiResult<PlatformBillingOverview>> PlatformOverviewAsync(PlatformBillingFilter filter, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<PlatformBillingOverview>("api/subscriptions/platform-billing?" + PlatformQuery(filter), null, token), "Platform billing");

    public Task<ApiResult<PaymentNotificationReadiness>> NotificationReadinessAsync(CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<PaymentNotificationReadiness>("api/subscriptions/platform-billing/notification-readiness", null, token), "Notification setup");

    public Task<ApiResult<List<PaymentNotificationDto>>> PaymentNotificationsAsync(Guid checkout, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<List<PaymentNotificationDto>>($"api/subscriptions/platform-billing/notifications/{checkout}", null, token), "Payment notifications");

    public Task<ApiResult<object>> RetryNoticeAsync(Guid id, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<object>($"api/subscriptions/platform-billing/notifications/{id}/retry", new KnownPaymentRequest(), token), "Payment notification retry");

    /// <summary>
    /// Returns the raw response bytes with no content check, and builds its query with the same
    /// PlatformQuery as PlatformOverviewAsync.
    /// </summary>
    public Task<ApiResult<byte[]>> PlatformExportAsync(PlatformBillingFilter filter, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            using var client = await ApiClientHelper.CreateAuthorizedClientAsync(_clients, _auth);
            using var response = await client.GetAsync("api/subscriptions/platform-billing/export?" + PlatformQuery(filter), token);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadAsByteArrayAsync(token);
        }, "Payment export");

    /// <summary>GET /api/subscriptions/payments/portal — Cashfree configuration, checkout currency and ready plans.</summary>
    public Task<ApiResult<SubscriptionPortalDto>> GetPortalAsync(CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<SubscriptionPortalDto>("api/subscriptions/payments/portal", null, token), "Subscription billing");

    /// <summary>GET /api/subscriptions/payments — current status and saved checkout history.</summary>
    public Task<ApiResult<SubscriptionBillingStatus>> GetStatusAsync(int? tenant = null, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<SubscriptionBillingStatus>("api/subscriptions/payments?" + Scope(tenant), null, token), "Subscription billing");

    /// <summary>GET /api/subscriptions/payments/{id}?clientTenantId={tenant} — reconciled checkout detail.</summary>
    public Task<ApiResult<SubscriptionCheckoutDto>> GetCheckoutAsync(Guid id, int? tenant = null, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<SubscriptionCheckoutDto>($"api/subscriptions/payments/{id}?{Scope(tenant)}", null, token), "Checkout");

    /// <summary>POST /api/subscriptions/payments/checkout — create a Cashfree checkout.</summary>
    public Task<ApiResult<SubscriptionCheckoutDto>> CreateAsync(SubscriptionCheckoutRequest request, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<SubscriptionCheckoutDto>("api/subscriptions/payments/checkout", request, token), "Checkout");

    /// <summary>Confirms the single payment link/order returned for the workspace at the return URL.</summary>
    public Task<ApiResult<SubscriptionCheckoutDto>> ReconcileAsync(SubscriptionPaymentConfirmation request, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<SubscriptionCheckoutDto>("api/subscriptions/payments/reconcile", request, token), "Payment verification");

    public Task<ApiResult<List<LocationCountryDto>>> CountriesAsync(int? tenant = null, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<List<LocationCountryDto>>("api/subscriptions/payments/locations/countries?" + Scope(tenant), null, token), "Countries");

    /// <summary>
    /// Country and state codes are escaped before they go into the query, and Scope follows an
    /// '&amp;', so the tenant pair stays optional.
    /// </summary>
    public Task<ApiResult<List<LocationStateDto>>> StatesAsync(string country, int? tenant = null, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<List<LocationStateDto>>("api/subscriptions/payments/locations/states?countryCode=" + Uri.EscapeDataString(country) + "&" + Scope(tenant), null, token), "States");

    public Task<ApiResult<List<LocationCityDto>>> CitiesAsync(string country, string state, int? tenant = null, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(() => Send<List<LocationCityDto>>($"api/subscriptions/payments/locations/cities?countryCode={Uri.EscapeDataString(country)}&stateCode={Uri.EscapeDataString(state)}&{Scope(tenant)}", null, token), "Cities");

    /// <summary>Downloads the tenant-scoped PDF invoice for a saved checkout.</summary>
    public Task<ApiResult<byte[]>> InvoiceAsync(Guid id, int? tenant = null, CancellationToken token = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            using var client = await ApiClientHelper.CreateAuthorizedClientAsync(_clients, _auth);
            using var response = await client.GetAsync($"api/subscriptions/payments/{id}/invoice.pdf?{Scope(tenant)}", token);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            var bytes = await response.Content.ReadAsByteArrayAsync(token);
            // Checks for the five-byte "%PDF-" header that PDF files begin with; an empty or
            // non-PDF body is rejected here instead of being returned as an invoice.
            if (!bytes.AsSpan().StartsWith("%PDF-"u8))
                throw new InvalidOperationException("The invoice response is not a valid PDF. Refresh and try again.");
            return bytes;
        }, "Invoice PDF");
}

/// <summary>Formats API billing instants for the merchant's India-office timezone.</summary>
public static class SubscriptionBillingDate
{
    /// <summary>
    /// 330 minutes is a fixed UTC+05:30 offset with no daylight-saving rule.
    /// </summary>
    private static readonly TimeSpan Offset = TimeSpan.FromMinutes(330);

    public static string Format(DateTime? value, string format = "dd MMM yyyy")
    {
        // A null value renders as an em dash instead of a date.
        if (value is not DateTime raw)
            return "—";
        // Local values are converted to UTC; Utc and Unspecified values are both taken as already
        // UTC. Example: 20:00 UTC plus 5:30 is 01:30, so that instant formats as the next calendar
        // day.
        var utc = raw.Kind == DateTimeKind.Local
            ? raw.ToUniversalTime()
            : DateTime.SpecifyKind(raw, DateTimeKind.Utc);
        return new DateTimeOffset(utc).ToOffset(Offset).ToString(format, CultureInfo.InvariantCulture);
    }
}

/// <summary>Builds the tenant-scoped Portal return URL for a saved checkout.</summary>
public static class SubscriptionBillingLinks
{
    public static string Checkout(string portal, Guid checkout, int? tenant = null)
    {
        // The portal must be an absolute http or https address with no user info, query or
        // fragment, and plain http is accepted only for a loopback host.
        if (!Uri.TryCreate(portal, UriKind.Absolute, out var uri) || uri.UserInfo.Length > 0 || uri.Fragment.Length > 0 || uri.Query.Length > 0 ||
            (uri.Scheme is not ("https" or "http") || (uri.Scheme == "http" && !uri.IsLoopback)))
            throw new InvalidOperationException("Configure a secure subscription portal without query parameters.");
        if (checkout == Guid.Empty)
            throw new ArgumentException("A saved checkout is required.");
        // A null tenant does not match this pattern, so only zero or negative tenants are
        // rejected.
        if (tenant is <= 0)
            throw new ArgumentException("Choose a valid workspace.");
        // AbsoluteUri is the normalized form, so a bare host gains a trailing '/' before the
        // query; the Guid uses the hyphenated "D" format.
        return uri.AbsoluteUri + "?checkoutId=" + checkout.ToString("D") +
               (tenant is null ? "" : "&clientTenantId=" + tenant.Value);
    }
}
