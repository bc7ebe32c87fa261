/*
 * Reads the current tenant's workspace capabilities through an authorized client from
 * ApiClientHelper, and wraps each call in ApiClientHelper.ExecuteAsync with a label. Both calls
 * are plain GETs whose JSON body is parsed directly: one returns a WorkspaceExperienceDto, the
 * other a bare bool telling whether an outlet has an active invoice series.
 */
using POS.Shared.Constants;
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>
/// Global, remote-safe client for tenant workspace capabilities.
/// </summary>
public sealed class WorkspaceApiClient
{
    /// <summary>
    /// The factory and the auth service are kept only so that every call can build a fresh
    /// authorized client through ApiClientHelper.
    /// </summary>
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IClientAuthService _authService;

    public WorkspaceApiClient(IHttpClientFactory httpClientFactory, IClientAuthService authService)
    {
        _httpClientFactory = httpClientFactory;
        _authService = authService;
    }

    /// <summary>GET /api/workspace/experience</summary>
    public Task<ApiResult<WorkspaceExperienceDto>> GetExperienceAsync(
        CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
            await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .GetFromJsonAsync<WorkspaceExperienceDto>("api/workspace/experience", cancellationToken),
            "POS experience");

    /// <summary>GET /api/workspace/outlets/{outletId}/invoice-series-ready</summary>
    public Task<ApiResult<bool>> HasActiveInvoiceSeriesAsync(
        int outletId, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
            await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .GetFromJsonAsync<bool>($"{ApiRoutes.Workspace}/outlets/{outletId}/invoice-series-ready",
                    cancellationToken),
            "Invoice series readiness");
}
