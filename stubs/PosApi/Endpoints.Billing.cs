// Stands in for the cloud POS API: subscription billing under api/subscriptions. A workspace's
// own payments (a ClientUser's tenant, or the one a SuperAdmin names) and the platform's
// collections (SuperAdmin only).
using System.Globalization;
using POS.Shared.Dtos;
using static PosApi.Api;

namespace PosApi;

public static class BillingEndpoints
{
    public static void MapSubscriptions(this RouteGroupBuilder secured, RouteGroupBuilder platform, Store store)
    {
        var payments = secured.MapGroup("/subscriptions/payments");

        payments.MapGet("/portal", () => Results.Ok(new SubscriptionPortalDto { Url = store.PortalUrl() }));

        payments.MapGet("", (HttpContext http, int? clientTenantId) =>
            Tenant(store, CurrentUser(http), clientTenantId, out var tenant) ?? Results.Ok(store.BillingStatus(tenant)));

        payments.MapGet("/{id:guid}", (HttpContext http, Guid id, int? clientTenantId) =>
            Tenant(store, CurrentUser(http), clientTenantId, out var tenant)
            ?? (store.Checkout(tenant, id) is { } checkout ? Results.Ok(checkout) : Error(StatusCodes.Status404NotFound, "The checkout was not found in this workspace.")));

        payments.MapPost("/checkout", (HttpContext http, SubscriptionCheckoutRequest request) =>
        {
            if (Tenant(store, CurrentUser(http), request.ClientTenantId, out var tenant) is { } refused) return refused;
            var (checkout, error) = store.CreateCheckout(tenant, request);
            return checkout is null ? Error(StatusCodes.Status400BadRequest, error) : Results.Ok(checkout);
        });

        payments.MapPost("/reconcile", (HttpContext http, SubscriptionPaymentConfirmation confirmation) =>
        {
            if (Tenant(store, CurrentUser(http), confirmation.ClientTenantId, out var tenant) is { } refused) return refused;
            var (status, error) = store.VerifyPayment(tenant, confirmation);
            return Error(status, error);
        });

        payments.MapGet("/{id:guid}/invoice.pdf", (HttpContext http, Guid id, int? clientTenantId) =>
            Tenant(store, CurrentUser(http), clientTenantId, out var tenant)
            ?? (store.InvoicePdf(tenant, id) is { } invoice
                ? Results.File(invoice.Pdf, "application/pdf", invoice.Number + ".pdf")
                : Error(StatusCodes.Status404NotFound, "No invoice has been issued for this checkout.")));

        payments.MapGet("/locations/countries", () => Results.Ok(store.Countries()));

        payments.MapGet("/locations/states", (string? countryCode) => string.IsNullOrWhiteSpace(countryCode)
            ? Error(StatusCodes.Status400BadRequest, "Choose a country.")
            : Results.Ok(store.States(countryCode)));

        payments.MapGet("/locations/cities", (string? countryCode, string? stateCode) => string.IsNullOrWhiteSpace(stateCode)
            ? Error(StatusCodes.Status400BadRequest, "Choose a state.")
            : Results.Ok(store.Cities(stateCode)));

        var collections = platform.MapGroup("/subscriptions/platform-billing");

        collections.MapGet("", (HttpRequest request) =>
            Filter(request, out var filter) ?? Results.Ok(store.PlatformOverview(filter)));

        collections.MapGet("/export", (HttpRequest request) =>
            Filter(request, out var filter) ?? Results.File(store.PlatformExport(filter), "text/csv", "collections.csv"));

        collections.MapGet("/notification-readiness", () => Results.Ok(store.NotificationReadiness()));

        collections.MapGet("/notifications/{checkoutId:guid}", (Guid checkoutId) => Results.Ok(store.PaymentNotifications(checkoutId)));

        collections.MapPost("/notifications/{id:guid}/retry", (Guid id) =>
        {
            var (notice, status, error) = store.RetryNotice(id);
            return notice is null ? Error(status, error) : Results.Ok(notice);
        });
    }

    /// <summary>
    /// The workspace a request is about: a ClientUser's own (another is refused), or the one a
    /// SuperAdmin names. Null when allowed, else the refusal.
    /// </summary>
    private static IResult? Tenant(Store store, UserRecord user, int? requested, out int tenant)
    {
        tenant = (user.IsSuperAdmin ? requested : user.ClientTenantId) ?? 0;
        if (user.IsSuperAdmin && requested is null)
            return Error(StatusCodes.Status400BadRequest, "Choose a client workspace.");
        if (!user.IsSuperAdmin && requested is { } other && other != user.ClientTenantId)
            return Error(StatusCodes.Status403Forbidden, "You cannot view another workspace's billing.");
        return store.HasClient(tenant) ? null : Error(StatusCodes.Status404NotFound, "The workspace was not found.");
    }

    /// <summary>The query of SubscriptionBillingApiClient.PlatformQuery; null when it can be used, else the refusal.</summary>
    private static IResult? Filter(HttpRequest request, out PlatformBillingFilter filter)
    {
        var q = request.Query;
        string Text(string key) => q[key].ToString().Trim();
        DateOnly? Date(string key) => DateOnly.TryParseExact(Text(key), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
        decimal? Amount(string key) => decimal.TryParse(Text(key), NumberStyles.Number, CultureInfo.InvariantCulture, out var a) ? a : null;
        filter = new PlatformBillingFilter
        {
            From = Date("from"),
            To = Date("to"),
            TestMode = !bool.TryParse(Text("testMode"), out var test) || test,
            Currency = Text("currency") is { Length: > 0 } currency ? currency : "INR",
            ClientTenantId = int.TryParse(Text("clientTenantId"), out var client) ? client : null,
            Search = Text("search"),
            Status = Text("status"),
            PlanCode = Text("planCode"),
            BillingCycle = Text("billingCycle"),
            MinAmount = Amount("minAmount"),
            MaxAmount = Amount("maxAmount"),
            Page = int.TryParse(Text("page"), out var page) && page > 0 ? page : 1,
            PageSize = int.TryParse(Text("pageSize"), out var size) && size > 0 ? size : 25,
        };
        if (filter.From > filter.To)
            return Error(StatusCodes.Status400BadRequest, "Choose a 'Recorded from' date on or before the 'Through' date.");
        return filter.MinAmount > filter.MaxAmount
            ? Error(StatusCodes.Status400BadRequest, "The minimum order amount is above the maximum.")
            : null;
    }
}
