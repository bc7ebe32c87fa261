using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>
/// The product catalogue of a client or outlet.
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
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            var query = new List<string>();
            if (!string.IsNullOrWhiteSpace(search)) query.Add("search=" + Uri.EscapeDataString(search.Trim()));
            if (categoryId is > 0) query.Add($"categoryId={categoryId.Value}");
            if (clientId is > 0) query.Add($"clientId={clientId.Value}");
            if (outletId is > 0) query.Add($"outletId={outletId.Value}");
            var path = query.Count == 0 ? "api/products" : "api/products?" + string.Join("&", query);
            return await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .GetFromJsonAsync<List<ProductDto>>(path, cancellationToken)
                ?? new List<ProductDto>();
        }, "Products");
}
