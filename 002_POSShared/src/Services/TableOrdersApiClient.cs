/*
 * Sends the POS's dining-table and digital-order requests to the table-orders API with an
 * authorized client from ApiClientHelper, and wraps every call in ApiClientHelper.ExecuteAsync
 * with a label. Table codes are escaped into a single path segment, and an outlet id is added only
 * when it is positive. POST and PUT calls check the status with EnsureSuccessOrThrowFriendlyAsync
 * before reading the returned TableOrderDto, token or success flag. Digital orders can be accepted
 * or rejected either by table code or by order id, each through its own route.
 */
using POS.Shared.Constants;
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>
/// Remote-safe client for server-persisted dining tables and food-court token orders.
/// </summary>
public class TableOrdersApiClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IClientAuthService _authService;

    public TableOrdersApiClient(IHttpClientFactory httpClientFactory, IClientAuthService authService)
    {
        _httpClientFactory = httpClientFactory;
        _authService = authService;
    }

    /// <summary>GET /api/table-orders</summary>
    public Task<ApiResult<List<DiningTableDto>>> GetTablesAsync(CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
            await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .GetFromJsonAsync<List<DiningTableDto>>("api/table-orders", cancellationToken)
            ?? [], "Table view");

    /// <summary>GET /api/table-orders/external?take={take}</summary>
    public Task<ApiResult<List<DigitalOrderQueueItemDto>>> GetExternalOrdersAsync(
        string status = "", int take = 200, CancellationToken cancellationToken = default) => ApiClientHelper.ExecuteAsync(async () =>
        {
            // take is always sent; status is trimmed, escaped and added only when it has non-blank
            // text. Example: status " ready " with take 200 builds take=200&status=ready, and an
            // empty status builds take=200.
            var query = new List<string> { $"take={take}" };
            if (!string.IsNullOrWhiteSpace(status)) query.Add("status=" + Uri.EscapeDataString(status.Trim()));
            // A null JSON body becomes an empty list.
            return await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .GetFromJsonAsync<List<DigitalOrderQueueItemDto>>("api/table-orders/external?" + string.Join('&', query), cancellationToken)
                ?? [];
        }, "Digital orders");

    /// <summary>POST /api/table-orders/kot-token/{outletId}</summary>
    public Task<ApiResult<string>> GetNextKotTokenAsync(int outletId, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            // POST with no request body; the token comes back inside a SeriesTokenDto.
            var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PostAsync($"{ApiRoutes.TableOrders}/kot-token/{outletId}", null, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            // A null body or a null Token yields an empty string instead of an exception.
            return (await response.Content.ReadFromJsonAsync<SeriesTokenDto>(cancellationToken))?.Token ?? string.Empty;
        }, "KOT token");

    /// <summary>POST /api/table-orders/{tableCode}/open?outletId={outletId}</summary>
    public Task<ApiResult<TableOrderDto>> OpenAsync(string tableCode, int? outletId = null, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            // outletId is > 0 is false for null, zero and negative ids, so those leave the query
            // empty; 7 gives ?outletId=7.
            var query = outletId is > 0 ? $"?outletId={outletId.Value}" : string.Empty;
            // Escaping keeps a code containing '/' or spaces in one path segment; for example, "T
            // 1" becomes T%201.
            var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PostAsync($"{ApiRoutes.TableOrders}/{Uri.EscapeDataString(tableCode)}/open{query}", null, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<TableOrderDto>(cancellationToken);
        }, "Table order");

    /// <summary>PUT /api/table-orders/{tableCode}</summary>
    public Task<ApiResult<TableOrderDto>> SaveAsync(string tableCode, UpsertTableOrderDto request, int? outletId = null, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            // Same outlet rule as OpenAsync, with the query placed after the escaped table code.
            var query = outletId is > 0 ? $"?outletId={outletId.Value}" : string.Empty;
            var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PutAsJsonAsync(ApiRoutes.TableOrders + "/" + Uri.EscapeDataString(tableCode) + query, request, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<TableOrderDto>(cancellationToken);
        }, "Table order save");

    /// <summary>
    /// Accepts a digital order through its table code; the int overload below reaches the accept
    /// action through the external/{orderId} route.
    /// </summary>
    public Task<ApiResult<TableOrderDto>> AcceptExternalAsync(string tableCode, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PostAsync(ApiRoutes.TableOrders + "/" + Uri.EscapeDataString(tableCode) + "/accept-external", null, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<TableOrderDto>(cancellationToken);
        }, "Digital order accept");

    /// <summary>
    /// Order-id form of accept; the numeric id goes into the path without escaping.
    /// </summary>
    public Task<ApiResult<TableOrderDto>> AcceptExternalAsync(int orderId, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PostAsync($"{ApiRoutes.TableOrders}/external/{orderId}/accept", null, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<TableOrderDto>(cancellationToken);
        }, "Digital order accept");

    public Task<ApiResult<TableOrderDto>> RejectExternalAsync(string tableCode, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PostAsync(ApiRoutes.TableOrders + "/" + Uri.EscapeDataString(tableCode) + "/reject-external", null, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<TableOrderDto>(cancellationToken);
        }, "Digital order reject");

    public Task<ApiResult<TableOrderDto>> RejectExternalAsync(int orderId, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PostAsync($"{ApiRoutes.TableOrders}/external/{orderId}/reject", null, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<TableOrderDto>(cancellationToken);
        }, "Digital order reject");

    /// <summary>
    /// Marks a digital order food-ready by id and returns the updated order from the response body.
    /// </summary>
    public Task<ApiResult<TableOrderDto>> MarkExternalFoodReadyAsync(int orderId, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PostAsync($"{ApiRoutes.TableOrders}/external/{orderId}/food-ready", null, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<TableOrderDto>(cancellationToken);
        }, "Kitchen food ready");

    /// <summary>POST /api/table-orders/{tableCode}/close?outletId={outletId}</summary>
    public Task<ApiResult<bool>> CloseAsync(string tableCode, int? outletId = null, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            var query = outletId is > 0 ? $"?outletId={outletId.Value}" : string.Empty;
            var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PostAsync($"{ApiRoutes.TableOrders}/{Uri.EscapeDataString(tableCode)}/close{query}", null, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            // true is reached only after a success status, because a failed close throws from
            // EnsureSuccessOrThrowFriendlyAsync; the response body is never read.
            return true;
        }, "Table close");
}
