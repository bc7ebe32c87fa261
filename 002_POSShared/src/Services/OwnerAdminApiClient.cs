/*
 * Reads owner administration lists and the currency setting from api/owner-admin, and saves the
 * currency setting. Every call runs inside ApiClientHelper.ExecuteAsync under a title, and gets
 * its client from ApiClientHelper.CreateAuthorizedClientAsync with the injected factory and auth
 * service. List reads share GetListAsync, which turns a JSON null body into an empty list. The
 * currency read falls back to a default CurrencySettingsDto, while the save requires the API to
 * return the stored setting.
 */
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>
/// Owner administration reads used across the pages: outlets, clients, tax rules, locations,
/// subscription plans and the currency setting.
/// </summary>
public class OwnerAdminApiClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IClientAuthService _authService;

    public OwnerAdminApiClient(IHttpClientFactory httpClientFactory, IClientAuthService authService)
    {
        _httpClientFactory = httpClientFactory;
        _authService = authService;
    }

    public Task<ApiResult<List<OutletDto>>> GetOutletsAsync(CancellationToken cancellationToken = default)
        => GetListAsync<OutletDto>("api/owner-admin/outlets", "Outlets", cancellationToken);

    public Task<ApiResult<List<ClientTenantDto>>> GetClientsAsync(CancellationToken cancellationToken = default)
        => GetListAsync<ClientTenantDto>("api/owner-admin/clients", "Clients", cancellationToken);

    /// <summary>
    /// A client id above zero adds a clientId filter. Null, zero or negative ids use the unfiltered
    /// tax-rules path, so GetTaxRulesAsync(0) and GetTaxRulesAsync() send the same request.
    /// </summary>
    public Task<ApiResult<List<TaxRuleDto>>> GetTaxRulesAsync(int? clientId = null, CancellationToken cancellationToken = default)
        => GetListAsync<TaxRuleDto>(
            clientId is > 0 ? $"api/owner-admin/settings/tax-rules?clientId={clientId.Value}" : "api/owner-admin/settings/tax-rules",
            "Tax rules", cancellationToken);

    /// <summary>
    /// The country code is escaped with Uri.EscapeDataString, so "A B" goes out as
    /// countryCode=A%20B. A null code makes EscapeDataString throw ArgumentNullException while the
    /// path is being built, before GetListAsync and its ExecuteAsync wrapper are reached.
    /// </summary>
    public Task<ApiResult<List<LocationStateDto>>> GetStatesAsync(string countryCode, CancellationToken cancellationToken = default)
        => GetListAsync<LocationStateDto>("api/owner-admin/locations/states?countryCode=" + Uri.EscapeDataString(countryCode), "States", cancellationToken);

    public Task<ApiResult<List<LocationCityDto>>> GetCitiesAsync(string stateCode, CancellationToken cancellationToken = default)
        => GetListAsync<LocationCityDto>("api/owner-admin/locations/cities?stateCode=" + Uri.EscapeDataString(stateCode), "Cities", cancellationToken);

    public Task<ApiResult<List<SubscriptionPlanDto>>> GetSubscriptionPlansAsync(CancellationToken cancellationToken = default)
        => GetListAsync<SubscriptionPlanDto>("api/owner-admin/subscription-plans", "Subscription plans", cancellationToken);

    public Task<ApiResult<CurrencySettingsDto>> GetCurrencySettingsAsync(CancellationToken cancellationToken = default)
        => ApiClientHelper.ExecuteAsync(async () =>
            await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .GetFromJsonAsync<CurrencySettingsDto>("api/owner-admin/settings/currency", cancellationToken)
            ?? new CurrencySettingsDto(), "Currency");

    /// <summary>
    /// The status check runs before the body is read, so an error response never reaches
    /// deserialization. A successful response whose body is JSON null becomes an
    /// InvalidOperationException rather than a default setting.
    /// </summary>
    public Task<ApiResult<CurrencySettingsDto>> SaveCurrencySettingsAsync(CurrencySettingsUpsertDto model, CancellationToken cancellationToken = default)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            using var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PutAsJsonAsync("api/owner-admin/settings/currency", model, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<CurrencySettingsDto>(cancellationToken)
                ?? throw new InvalidOperationException("Currency was saved, but the API did not return the setting.");
        }, "Currency");

    /// <summary>
    /// Null from GetFromJsonAsync (a JSON null body) is replaced by an empty list, so a successful
    /// read never hands back null.
    /// </summary>
    private Task<ApiResult<List<T>>> GetListAsync<T>(string path, string title, CancellationToken cancellationToken)
        => ApiClientHelper.ExecuteAsync(async () =>
            await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .GetFromJsonAsync<List<T>>(path, cancellationToken)
            ?? new List<T>(), title);
}
