/*
 * Fetches the platform maintenance status from api/platform/maintenance. It uses the plain named
 * POS client from CreatePosApiClient instead of ApiClientHelper.CreateAuthorizedClientAsync.
 */
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>
/// Reads the public maintenance notice; it needs no sign-in, so the request carries no token.
/// </summary>
public sealed class PlatformMaintenanceApiClient
{
    private readonly IHttpClientFactory _httpClientFactory;

    public PlatformMaintenanceApiClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public Task<ApiResult<PlatformMaintenanceStatusDto>> GetStatusAsync(CancellationToken cancellationToken = default)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            using var client = _httpClientFactory.CreatePosApiClient();
            using var response = await client.GetAsync("api/platform/maintenance", cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            // This runs only after the success check. A JSON null body yields a default
            // PlatformMaintenanceStatusDto instead of an error.
            return await response.Content.ReadFromJsonAsync<PlatformMaintenanceStatusDto>(cancellationToken) ?? new();
        }, "Platform maintenance");
}
