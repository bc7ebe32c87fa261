/*
 * Lists, creates, updates and deletes categories through the API, with every request sent through
 * an authorized client. GetAllAsync returns its list wrapped in an ApiResult, while the save and
 * delete methods throw on a non-success response. SaveAsync awaits SaveAndReturnAsync and discards
 * the category it returns.
 */
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public class CategoriesApiClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IClientAuthService _authService;

    public CategoriesApiClient(IHttpClientFactory httpClientFactory, IClientAuthService authService)
    {
        _httpClientFactory = httpClientFactory;
        _authService = authService;
    }

    public Task<ApiResult<List<CategoryDto>>> GetAllAsync(
        int? clientId = null,
        int? outletId = null,
        CancellationToken cancellationToken = default)
    {
        return ApiClientHelper.ExecuteAsync(async () =>
        {
            var query = new List<string>();
            // Filters are added only when positive, so zero and negative values are dropped just
            // like null. For example, clientId 3 with no outletId becomes
            // "api/categories?clientId=3".
            if (clientId.HasValue && clientId.Value > 0)
                query.Add($"clientId={clientId.Value}");
            if (outletId.HasValue && outletId.Value > 0)
                query.Add($"outletId={outletId.Value}");
            var path = query.Count == 0 ? "api/categories" : "api/categories?" + string.Join("&", query);

            var result = await ApiClientHelper
                .CreateAuthorizedClientAsync(_httpClientFactory, _authService)
               .GetFromJsonAsync<List<CategoryDto>>(path, cancellationToken);
            // A null JSON body becomes an empty list, so callers never receive null on success.
            return result ?? new List<CategoryDto>();
        }, "Categories");
    }

    public async Task SaveAsync(CategoryUpsertDto model, CancellationToken cancellationToken = default)
        => await SaveAndReturnAsync(model, cancellationToken);

    public async Task<CategoryDto> SaveAndReturnAsync(CategoryUpsertDto model, CancellationToken cancellationToken = default)
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);
        // Id 0 marks a new category and is sent with POST; any other id is sent with PUT to that
        // category's route.
        var response = model.Id == 0
            ? await client.PostAsJsonAsync("api/categories", model, cancellationToken)
            : await client.PutAsJsonAsync($"api/categories/{model.Id}", model, cancellationToken);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        // A success response without a body still throws, even though the server has already
        // stored the category.
        return await response.Content.ReadFromJsonAsync<CategoryDto>(cancellationToken)
            ?? throw new InvalidOperationException("Category was saved, but the API did not return category details.");
    }

    public async Task DeleteAsync(int id, CancellationToken cancellationToken = default)
    {
        // Sends the id as given with no range check; a failed response throws through the helper.
        var response = await (await ApiClientHelper
            .CreateAuthorizedClientAsync(_httpClientFactory, _authService))
            .DeleteAsync($"api/categories/{id}", cancellationToken);

        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
    }
}
