/*
 * Calls the server's GRN, supplier and purchase-return endpoints with JSON over HTTP. Every public
 * method runs its work inside ApiClientHelper.ExecuteAsync, passing an operation label and getting
 * back an ApiResult. Each call first builds an authorized client from the factory and the auth
 * service. Posts and the delete pass the response to EnsureSuccessOrThrowFriendlyAsync before
 * anything is read, while plain reads go through GetFromJsonAsync. List reads replace a null body
 * with an empty list, and the three GRN workflow posts share one private helper.
 */
using System.Net.Http.Json;
using POS.Shared.Dtos;
namespace POS.Shared.Services;
public class GrnApiClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IClientAuthService _authService;
    public GrnApiClient(IHttpClientFactory httpClientFactory, IClientAuthService authService)
    {
        _httpClientFactory = httpClientFactory;
        _authService = authService;
    }
    public Task<ApiResult<List<SupplierDto>>> GetSuppliersAsync(int? outletId = null, CancellationToken cancellationToken = default) => ApiClientHelper.ExecuteAsync(async () =>
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        // The outletId query is added only for positive values, so null, 0 or a negative id all
        // request the unfiltered list; an outletId of 5 gives api/grn/suppliers?outletId=5.
        return await client.GetFromJsonAsync<List<SupplierDto>>($"api/grn/suppliers{(outletId is > 0 ? $"?outletId={outletId.Value}" : string.Empty)}", cancellationToken) ?? [];
    }, "Suppliers");

    public Task<ApiResult<SupplierDto>> SaveSupplierAsync(SupplierUpsertDto request, CancellationToken cancellationToken = default) => ApiClientHelper.ExecuteAsync(async () =>
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        // One route takes the upsert body; the saved supplier is read from the reply only after
        // the status check, and a JSON null body would pass through as a null value.
        var response = await client.PostAsJsonAsync("api/grn/suppliers", request, cancellationToken);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        return await response.Content.ReadFromJsonAsync<SupplierDto>(cancellationToken);
    }, "Save supplier");

    public Task<ApiResult<bool>> DeleteSupplierAsync(int id, CancellationToken cancellationToken = default) => ApiClientHelper.ExecuteAsync(async () =>
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(await client.DeleteAsync($"api/grn/suppliers/{id}", cancellationToken));
        // Returns true once the status check passes; the delete response body is never read.
        return true;
    }, "Delete supplier");

    public Task<ApiResult<List<GrnListDto>>> GetGrnsAsync(GrnFilterDto filter, CancellationToken cancellationToken = default) => ApiClientHelper.ExecuteAsync(async () =>
    {
        // Status, search and take are always sent, with a null status or search sent as an empty
        // value, so a filter with only Take set to 50 yields status=&search=&take=50.
        var query = new List<string>
        {
            $"status={Uri.EscapeDataString(filter.Status ?? string.Empty)}",
            $"search={Uri.EscapeDataString(filter.Search ?? string.Empty)}",
            $"take={filter.Take}"
        };
        // Unlike GetSuppliersAsync, any non-null outletId is sent here, including 0.
        if (filter.OutletId is not null) query.Add($"outletId={filter.OutletId.Value}");
        // Dates use the round-trip O format and are escaped because its colons, and a plus sign in
        // an offset, would otherwise be misread in a query string.
        if (filter.FromDate is not null) query.Add($"fromDate={Uri.EscapeDataString(filter.FromDate.Value.ToString("O"))}");
        if (filter.ToDate is not null) query.Add($"toDate={Uri.EscapeDataString(filter.ToDate.Value.ToString("O"))}");
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        return await client.GetFromJsonAsync<List<GrnListDto>>($"api/grn?{string.Join('&', query)}", cancellationToken) ?? [];
    }, "GRN list");

    public Task<ApiResult<GrnDetailDto>> GetGrnAsync(int id, CancellationToken cancellationToken = default) => ApiClientHelper.ExecuteAsync(async () =>
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        return await client.GetFromJsonAsync<GrnDetailDto>($"api/grn/{id}", cancellationToken);
    }, "GRN detail");

    public Task<ApiResult<List<PurchaseReturnDto>>> GetPurchaseReturnsAsync(PurchaseReturnFilterDto filter, CancellationToken cancellationToken = default) => ApiClientHelper.ExecuteAsync(async () =>
    {
        // Follows the same query rules as the GRN list but sends no status value; supplierId is an
        // extra optional filter.
        var query = new List<string>
        {
            $"search={Uri.EscapeDataString(filter.Search ?? string.Empty)}",
            $"take={filter.Take}"
        };
        if (filter.OutletId is not null) query.Add($"outletId={filter.OutletId.Value}");
        if (filter.SupplierId is not null) query.Add($"supplierId={filter.SupplierId.Value}");
        if (filter.FromDate is not null) query.Add($"fromDate={Uri.EscapeDataString(filter.FromDate.Value.ToString("O"))}");
        if (filter.ToDate is not null) query.Add($"toDate={Uri.EscapeDataString(filter.ToDate.Value.ToString("O"))}");
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        return await client.GetFromJsonAsync<List<PurchaseReturnDto>>($"api/grn/purchase-returns?{string.Join('&', query)}", cancellationToken) ?? [];
    }, "Purchase returns");

    public Task<ApiResult<PurchaseReturnDto>> GetPurchaseReturnAsync(int id, CancellationToken cancellationToken = default) => ApiClientHelper.ExecuteAsync(async () =>
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        return await client.GetFromJsonAsync<PurchaseReturnDto>($"api/grn/purchase-returns/{id}", cancellationToken);
    }, "Purchase return detail");

    /// <summary>
    /// Draft, submit and complete differ only in the path segment after api/grn and the label given
    /// to the wrapper.
    /// </summary>
    public Task<ApiResult<GrnDetailDto>> SaveDraftAsync(GrnUpsertDto request, CancellationToken cancellationToken = default) => PostGrnAsync("draft", request, "Save GRN draft", cancellationToken);
    public Task<ApiResult<GrnDetailDto>> SubmitAsync(GrnUpsertDto request, CancellationToken cancellationToken = default) => PostGrnAsync("submit", request, "Submit GRN for approval", cancellationToken);
    /// <summary>
    /// expectedUpdatedAt comes after the cancellation token, so a caller supplying it must pass a
    /// token first or name the argument; it is posted as the approval body and is null when
    /// omitted.
    /// </summary>
    public Task<ApiResult<GrnDetailDto>> ApproveAsync(int id, CancellationToken cancellationToken = default, DateTime? expectedUpdatedAt = null) => ApiClientHelper.ExecuteAsync(async () =>
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        var response = await client.PostAsJsonAsync($"api/grn/{id}/approve", new GrnApprovalRequestDto { ExpectedUpdatedAt = expectedUpdatedAt }, cancellationToken);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        return await response.Content.ReadFromJsonAsync<GrnDetailDto>(cancellationToken);
    }, "Approve GRN");
    public Task<ApiResult<GrnDetailDto>> CompleteAsync(GrnUpsertDto request, CancellationToken cancellationToken = default) => PostGrnAsync("complete", request, "Complete GRN", cancellationToken);

    /// <summary>
    /// Creation posts to the singular purchase-return route, while both reads use purchase-returns.
    /// </summary>
    public Task<ApiResult<PurchaseReturnDto>> CreatePurchaseReturnAsync(PurchaseReturnCreateDto request, CancellationToken cancellationToken = default) => ApiClientHelper.ExecuteAsync(async () =>
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        var response = await client.PostAsJsonAsync("api/grn/purchase-return", request, cancellationToken);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        return await response.Content.ReadFromJsonAsync<PurchaseReturnDto>(cancellationToken);
    }, "Purchase return");

    /// <summary>
    /// The action is placed into the path without escaping, so it must be a plain route segment
    /// like the three fixed values passed above.
    /// </summary>
    private Task<ApiResult<GrnDetailDto>> PostGrnAsync(string action, GrnUpsertDto request, string operation, CancellationToken cancellationToken) => ApiClientHelper.ExecuteAsync(async () =>
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        var response = await client.PostAsJsonAsync($"api/grn/{action}", request, cancellationToken);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        return await response.Content.ReadFromJsonAsync<GrnDetailDto>(cancellationToken);
    }, operation);
}
