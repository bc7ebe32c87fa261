/*
 * Reads an outlet's digital menu and submits orders for it. The client comes from
 * ServiceCollectionExtensions.CreatePosApiClient, not from the auth service the other clients use.
 * Both calls run inside ApiClientHelper.ExecuteAsync under a label. The menu read can be narrowed
 * to one table, and an order response goes through the helper's status check before its body is
 * read as the result.
 */
using System.Net.Http.Json;

namespace POS.Shared.Services;

public class DigitalMenusApiClient
{
    private const string DigitalMenuApiPath = "api/digital-menus";

    private readonly IHttpClientFactory _httpClientFactory;

    public DigitalMenusApiClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public Task<ApiResult<POS.Shared.Dtos.DigitalMenuDto>> GetMenuAsync(
        int outletId,
        string tableCode,
        CancellationToken cancellationToken = default)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            // A null, empty or whitespace table code adds no query string, while "  T 4 " is
            // trimmed and escaped to ?table=T%204.
            var tableQuery = string.IsNullOrWhiteSpace(tableCode)
                ? string.Empty
                : "?table=" + Uri.EscapeDataString(tableCode.Trim());

            var client = ServiceCollectionExtensions.CreatePosApiClient(_httpClientFactory);
            return await client.GetFromJsonAsync<POS.Shared.Dtos.DigitalMenuDto>(
                       $"{DigitalMenuApiPath}/outlets/{outletId}{tableQuery}",
                       cancellationToken)
                   ?? new POS.Shared.Dtos.DigitalMenuDto();
        }, "Digital menu");

    public Task<ApiResult<POS.Shared.Dtos.DigitalMenuOrderResultDto>> SubmitOrderAsync(
        int outletId,
        POS.Shared.Dtos.DigitalMenuOrderRequestDto request,
        CancellationToken cancellationToken = default)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            var client = ServiceCollectionExtensions.CreatePosApiClient(_httpClientFactory);
            var response = await client.PostAsJsonAsync(
                $"{DigitalMenuApiPath}/outlets/{outletId}/orders",
                request,
                cancellationToken);
            // The status is checked before the body is read, so an error response is raised
            // instead of being parsed as an order result.
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response, null);

            return await response.Content.ReadFromJsonAsync<POS.Shared.Dtos.DigitalMenuOrderResultDto>(cancellationToken);
        }, "Digital menu order");
}
