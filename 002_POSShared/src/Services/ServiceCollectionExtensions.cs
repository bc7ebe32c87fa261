using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.JSInterop;
using POS.Shared.Constants;

namespace POS.Shared.Services;

/// <summary>
/// Registers the library's services and API clients. The host calls it last, so every registration
/// here is a TryAdd and what the host registered first wins.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>The named client for the POS API, whose handler routes each request.</summary>
    public static HttpClient CreatePosApiClient(this IHttpClientFactory factory)
        => factory.CreateClient(ApiRoutes.HttpClientName);

    public static IServiceCollection AddPosSharedServices(this IServiceCollection services)
    {
        services.AddHttpClient();
        services.TryAddSingleton<IBarcodeScanner, UnavailableBarcodeScanner>();
        services.TryAddSingleton<IDeviceUpdateService, NoDeviceUpdateService>();

        services.TryAddScoped<CurrencyDisplayService>();
        services.TryAddScoped<WorkspaceIdentityService>();
        services.TryAddScoped<ProductCatalogPageCache>();

        services.TryAddScoped<AuthApiClient>();
        services.TryAddScoped<OwnerAdminApiClient>();
        services.TryAddScoped<DashboardApiClient>();
        services.TryAddScoped<PlatformMaintenanceApiClient>();
        services.TryAddScoped<CategoriesApiClient>();
        services.TryAddScoped<CataloguePhotosApiClient>();
        services.TryAddScoped<CaptainSyncApiClient>();
        services.TryAddScoped<CustomerDocumentsApiClient>();
        services.TryAddScoped<CustomerLinksApiClient>();
        services.TryAddScoped<CustomOrdersApiClient>();
        services.TryAddScoped<DemoRequestsApiClient>();
        services.TryAddScoped<DeviceSessionsApiClient>();
        services.TryAddScoped<DigitalMenusApiClient>();
        services.TryAddScoped<FinancialAccountsApiClient>();
        services.TryAddScoped<GrnApiClient>();
        services.TryAddScoped<GstComplianceApiClient>();
        services.TryAddScoped<InventoryApiClient>();
        services.TryAddScoped<JobsheetsApiClient>();
        services.TryAddScoped<MobileAnnouncementsApiClient>();
        services.TryAddScoped<OutletHubManagementApiClient>();
        services.TryAddScoped<ShiftsApiClient>();
        services.TryAddScoped<ProductsApiClient>();
        services.TryAddScoped<SmsApiClient>();
        services.TryAddScoped<SubscriptionBillingApiClient>();
        services.TryAddScoped<TableOrdersApiClient>();
        services.TryAddScoped<WorkspaceApiClient>();
        // Two constructors take four parameters, so the container cannot choose: a billing command
        // store the host registered is used, otherwise the browser store.
        services.TryAddScoped(sp =>
        {
            var factory = sp.GetRequiredService<IHttpClientFactory>();
            var auth = sp.GetRequiredService<IClientAuthService>();
            var connectivity = sp.GetService<IOutletConnectivityService>();
            return sp.GetService<IBillingCommandStore>() is { } store
                ? new InvoicesApiClient(factory, auth, store, connectivity)
                : new InvoicesApiClient(factory, auth, sp.GetRequiredService<IJSRuntime>(), connectivity);
        });
        return services;
    }
}
