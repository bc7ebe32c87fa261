/*
 * Calls api/products for catalogue lists and lookups, saves, bulk import, copying to another
 * outlet, per-outlet stock and deletion. Reads share GetListAsync, which maps a JSON null body to
 * an empty list. Writes share ReadAsync, which checks the status before reading the body and
 * refuses a null body. PostAsync pairs a POST with ReadAsync under one title. Every call except
 * DeleteAsync runs inside ApiClientHelper.ExecuteAsync, so DeleteAsync is the one that passes its
 * exceptions straight to the caller.
 */
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>
/// The product catalogue: products by client and outlet, their lookups (variant names, units,
/// compatibility groups), saves, bulk import, copy between outlets, stock by outlet and delete.
/// </summary>
public class ProductsApiClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IClientAuthService _authService;

    public ProductsApiClient(IHttpClientFactory httpClientFactory, IClientAuthService authService)
    {
        _httpClientFactory = httpClientFactory;
        _authService = authService;
    }

    public Task<ApiResult<List<ProductDto>>> GetAllAsync(
        string? search = null,
        int? categoryId = null,
        int? clientId = null,
        int? outletId = null,
        CancellationToken cancellationToken = default)
    {
        var query = new List<string>();
        // Blank text and zero or negative ids are left out, so the server applies its default scope.
        if (!string.IsNullOrWhiteSpace(search))
            query.Add("search=" + Uri.EscapeDataString(search.Trim()));
        if (categoryId is > 0)
            query.Add($"categoryId={categoryId.Value}");
        if (clientId is > 0)
            query.Add($"clientId={clientId.Value}");
        if (outletId is > 0)
            query.Add($"outletId={outletId.Value}");
        // Example: search " tea ", categoryId 0 and outletId 5 give
        // api/products?search=tea&outletId=5. The category is dropped, and the search text is
        // trimmed and then escaped.
        var path = query.Count == 0 ? "api/products" : "api/products?" + string.Join("&", query);
        return GetListAsync<ProductDto>(path, "Products", cancellationToken);
    }

    public Task<ApiResult<List<ProductVariantNameDto>>> GetVariantNamesAsync(CancellationToken cancellationToken = default)
        => GetListAsync<ProductVariantNameDto>("api/products/variant-names", "Variant names", cancellationToken);

    public Task<ApiResult<List<ProductUomDto>>> GetUomsAsync(CancellationToken cancellationToken = default)
        => GetListAsync<ProductUomDto>("api/products/uoms", "Units", cancellationToken);

    /// <summary>
    /// This follows the same rule as GetAllAsync: only a client id above zero is sent as a filter,
    /// and anything else requests the unfiltered path.
    /// </summary>
    public Task<ApiResult<List<ProductCompatibilityGroupDto>>> GetCompatibilityGroupsAsync(
        int? clientId = null,
        CancellationToken cancellationToken = default)
        => GetListAsync<ProductCompatibilityGroupDto>(
            clientId is > 0 ? $"api/products/compatibility-groups?clientId={clientId.Value}" : "api/products/compatibility-groups",
            "Compatibility groups", cancellationToken);

    public Task<ApiResult<ProductDto>> SaveAndReturnAsync(ProductUpsertDto model, CancellationToken cancellationToken = default)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            // Id 0 creates through POST; any other id updates that product through PUT.
            using var response = model.Id == 0
                ? await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                    .PostAsJsonAsync("api/products", model, cancellationToken)
                : await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                    .PutAsJsonAsync($"api/products/{model.Id}", model, cancellationToken);
            // ReadAsync does the status check. This message is what the caller gets if a
            // successful response carries a JSON null body.
            return await ReadAsync<ProductDto>(response, "Product was saved, but the API did not return product details.", cancellationToken);
        }, "Product");

    public Task<ApiResult<ProductBulkImportResultDto>> BulkImportAsync(
        ProductBulkImportRequestDto request,
        CancellationToken cancellationToken = default)
        => PostAsync<ProductBulkImportRequestDto, ProductBulkImportResultDto>("api/products/bulk-import", request, "Bulk import", cancellationToken);

    public Task<ApiResult<ProductCatalogCopyResultDto>> CopyToOutletAsync(
        ProductCatalogCopyRequestDto request,
        CancellationToken cancellationToken = default)
        => PostAsync<ProductCatalogCopyRequestDto, ProductCatalogCopyResultDto>("api/products/copy-to-outlet", request, "Catalogue sharing", cancellationToken);

    /// <summary>
    /// The product id is placed in the path exactly as given. No check for zero or negative ids is
    /// made here.
    /// </summary>
    public Task<ApiResult<List<ProductOutletAvailabilityDto>>> GetOutletAvailabilityAsync(
        int productId,
        CancellationToken cancellationToken = default)
        => GetListAsync<ProductOutletAvailabilityDto>($"api/products/{productId}/outlet-availability", "Outlet stock", cancellationToken);

    /// <summary>
    /// Unlike the other calls, this one is not wrapped in ApiClientHelper.ExecuteAsync. Whatever
    /// the HTTP call or EnsureSuccessOrThrowFriendlyAsync throws reaches the caller as an exception
    /// rather than an ApiResult, so callers must catch it themselves.
    /// </summary>
    public async Task DeleteAsync(int id, CancellationToken cancellationToken = default)
    {
        using var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        using var response = await client.DeleteAsync($"api/products/{id}", cancellationToken);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
    }

    /// <summary>
    /// The title serves both as the ExecuteAsync label and inside the empty-body message. For
    /// example, BulkImportAsync reports "Bulk import finished, but the API returned no result."
    /// </summary>
    private Task<ApiResult<TResult>> PostAsync<TRequest, TResult>(string path, TRequest request, string title, CancellationToken cancellationToken)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            using var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PostAsJsonAsync(path, request, cancellationToken);
            return await ReadAsync<TResult>(response, $"{title} finished, but the API returned no result.", cancellationToken);
        }, title);

    /// <summary>
    /// The status is checked before the body: an error response is raised by
    /// EnsureSuccessOrThrowFriendlyAsync before deserialization is tried. A success with a JSON
    /// null body throws InvalidOperationException carrying emptyMessage.
    /// </summary>
    private static async Task<T> ReadAsync<T>(HttpResponseMessage response, string emptyMessage, CancellationToken cancellationToken)
    {
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        return await response.Content.ReadFromJsonAsync<T>(cancellationToken)
            ?? throw new InvalidOperationException(emptyMessage);
    }

    /// <summary>
    /// The body is read as List&lt;T&gt;. A JSON null becomes an empty list, so callers never
    /// receive null on success.
    /// </summary>
    private Task<ApiResult<List<T>>> GetListAsync<T>(string path, string title, CancellationToken cancellationToken)
        => ApiClientHelper.ExecuteAsync(async () =>
            await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .GetFromJsonAsync<List<T>>(path, cancellationToken)
            ?? new List<T>(), title);
}
