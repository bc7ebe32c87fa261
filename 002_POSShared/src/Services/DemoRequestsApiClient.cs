/*
 * Calls the demo-request endpoints to page through requests, load a request's activity history,
 * save edits, retry the acknowledgement and send demo details. Each method builds a fresh
 * authorized client, makes one request and runs that work through ApiClientHelper.ExecuteAsync
 * with a label that names the operation. Reads return the deserialized JSON body, while writes
 * report only whether the status code was a success.
 */
using System.Net.Http.Json;

namespace POS.Shared.Services;

public sealed class DemoRequestsApiClient
{
    private readonly IHttpClientFactory _factory; private readonly IClientAuthService _authService;
    public DemoRequestsApiClient(IHttpClientFactory factory, IClientAuthService authService) { _factory = factory; _authService = authService; }
    /// <summary>
    /// Text filters are URI-escaped, so a search of "a&amp;b" is sent as a%26b and cannot add
    /// another query parameter. The defaults send status and emailDelivery as All and ask for page
    /// 1 of 20, and a null body yields an empty page.
    /// </summary>
    public Task<ApiResult<POS.Shared.Dtos.DemoRequestPageDto>> ListAsync(string search = "", string status = "All", string emailDelivery = "All", int pageNumber = 1, int pageSize = 20, CancellationToken token = default) => ApiClientHelper.ExecuteAsync(async () => await (await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _authService)).GetFromJsonAsync<POS.Shared.Dtos.DemoRequestPageDto>($"api/demo-requests?search={Uri.EscapeDataString(search)}&status={Uri.EscapeDataString(status)}&emailDelivery={Uri.EscapeDataString(emailDelivery)}&pageNumber={pageNumber}&pageSize={pageSize}", token) ?? new(), "Demo requests");
    public Task<ApiResult<List<POS.Shared.Dtos.DemoRequestActivityDto>>> ActivitiesAsync(int id, CancellationToken token = default) => ApiClientHelper.ExecuteAsync(async () => await (await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _authService)).GetFromJsonAsync<List<POS.Shared.Dtos.DemoRequestActivityDto>>($"api/demo-requests/{id}/activities", token) ?? [], "Demo request history");
    /// <summary>
    /// Unlike GetFromJsonAsync in the reads, a failing status code here does not throw; the lambda
    /// just returns false. RetryAsync and SendDemoAsync work the same way.
    /// </summary>
    public Task<ApiResult<bool>> UpdateAsync(int id, POS.Shared.Dtos.DemoRequestUpdateDto dto, CancellationToken token = default) => ApiClientHelper.ExecuteAsync(async () => (await (await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _authService)).PutAsJsonAsync($"api/demo-requests/{id}", dto, token)).IsSuccessStatusCode, "Demo request save");
    public Task<ApiResult<bool>> RetryAsync(int id, CancellationToken token = default) => ApiClientHelper.ExecuteAsync(async () => (await (await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _authService)).PostAsync($"api/demo-requests/{id}/acknowledgement", null, token)).IsSuccessStatusCode, "Retry acknowledgement");
    public Task<ApiResult<bool>> SendDemoAsync(int id, POS.Shared.Dtos.DemoDetailsEmailDto dto, CancellationToken token = default) => ApiClientHelper.ExecuteAsync(async () => (await (await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _authService)).PostAsJsonAsync($"api/demo-requests/{id}/send-demo", dto, token)).IsSuccessStatusCode, "Demo details email");
}
