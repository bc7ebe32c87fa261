// Stands in for the cloud POS API: the platform pages' endpoints (SMS provider, mobile
// announcements) and the subscription billing ones (Endpoints.Billing.cs).
using POS.Shared.Dtos;
using static PosApi.Api;

namespace PosApi;

public static class PlatformEndpoints
{
    public static void MapPlatform(this RouteGroupBuilder secured, Store store)
    {
        // The SMS provider and the announcement schedule are platform settings: SuperAdmin only.
        var platform = secured.MapGroup("").AddEndpointFilter(async (context, next) =>
            CurrentUser(context.HttpContext).IsSuperAdmin
                ? await next(context)
                : Error(StatusCodes.Status403Forbidden, "Only the platform administrator can manage platform settings."));

        secured.MapGet("/sms/setup", (HttpContext http) => Results.Ok(store.SmsSetup(CurrentUser(http))));

        platform.MapGet("/sms/provider", () => Results.Ok(store.SmsProvider()));

        platform.MapPut("/sms/provider", (SmsProviderConfigDto config) => store.SaveSmsProvider(config) is { } error
            ? Error(StatusCodes.Status400BadRequest, error)
            : Results.NoContent());

        platform.MapGet("/mobile-announcements/configuration", () => Results.Ok(store.Announcements()));

        platform.MapPut("/mobile-announcements/configuration", (MobileAnnouncementConfiguration request) =>
        {
            var (saved, status, error) = store.SaveAnnouncements(request);
            return saved is null ? Error(status, error) : Results.Ok(saved);
        });

        secured.MapSubscriptions(platform, store);
    }
}
