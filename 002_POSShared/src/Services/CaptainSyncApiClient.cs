/*
 * Posts a captain sync request to the POS API and returns the parsed result wrapped in an
 * ApiResult labelled "Captain sync". Unlike the catalogue and category clients, it builds its
 * client with CreatePosApiClient rather than CreateAuthorizedClientAsync.
 */
using POS.Shared.Dtos;
using System.Net.Http.Json;

namespace POS.Shared.Services;

public sealed class CaptainSyncApiClient
{
    private readonly IHttpClientFactory _httpClientFactory;

    public CaptainSyncApiClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public Task<ApiResult<CaptainSyncResultDto>> ValidateAsync(
        CaptainSyncRequestDto request,
        CancellationToken cancellationToken = default)
    {
        return ApiClientHelper.ExecuteAsync(async () =>
        {
            var client = _httpClientFactory.CreatePosApiClient();
            var response = await client.PostAsJsonAsync("api/captain-sync", request, cancellationToken);
            // A non-success response raises the helper's friendly error, with "Invalid outlet sync
            // code." as the message passed in for that case.
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response, "Invalid outlet sync code.");
            return await response.Content.ReadFromJsonAsync<CaptainSyncResultDto>(cancellationToken);
        }, "Captain sync");
    }
}
