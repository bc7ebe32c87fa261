/*
 * Fetches the dashboard summary with a client authorized through the auth service, running the
 * call inside ApiClientHelper.ExecuteAsync under the "Dashboard" label.
 */
using System.Net.Http.Json;

namespace POS.Shared.Services;

public class DashboardApiClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IClientAuthService _authService;

    public DashboardApiClient(IHttpClientFactory httpClientFactory, IClientAuthService authService)
    {
        _httpClientFactory = httpClientFactory;
        _authService = authService;
    }

    public Task<ApiResult<POS.Shared.Dtos.DashboardSummaryDto>> GetSummaryAsync(CancellationToken cancellationToken = default)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            var http = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
            // A null JSON body becomes an empty summary DTO instead of a null result.
            return await http.GetFromJsonAsync<POS.Shared.Dtos.DashboardSummaryDto>("api/dashboard", cancellationToken) ?? new();
        }, "Dashboard");
}
