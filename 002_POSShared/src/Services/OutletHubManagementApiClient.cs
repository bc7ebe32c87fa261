/*
 * Typed client for the Cloud outlet-hub management endpoints under api/outlet-hubs, which the
 * routing policy treats as Cloud-owned. Each call first obtains an authorized HttpClient through
 * ApiClientHelper. Reads return DTOs: a missing body throws for single objects and becomes an
 * empty list for collections. Commands return ApiResult<bool> instead of throwing. Promote and
 * Disable take their failure text from ApiClientHelper, while the shared PostAsync reports the raw
 * status code.
 */
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public sealed class OutletHubManagementApiClient
{
    private readonly IHttpClientFactory _clientFactory;
    private readonly IClientAuthService _authService;

    public OutletHubManagementApiClient(IHttpClientFactory factory, IClientAuthService authService)
    {
        _clientFactory = factory;
        _authService = authService;
    }

    /// <summary>
    /// Each access to this property requests a new authorized client, so every method awaits it
    /// once per call.
    /// </summary>
    private Task<HttpClient> Client
        => ApiClientHelper.CreateAuthorizedClientAsync(_clientFactory, _authService);

    /// <summary>
    /// GetFromJsonAsync throws on a non-success status, so only a null JSON body reaches the
    /// InvalidOperationException.
    /// </summary>
    public async Task<OutletSyncCoverageDto> GetCoverageAsync(CancellationToken ct = default)
        => await (await Client).GetFromJsonAsync<OutletSyncCoverageDto>("api/outlet-hubs/coverage", ct)
           ?? throw new InvalidOperationException("Sync coverage returned no response.");

    public async Task<OutletHubDiagnosticsDto> GetDiagnosticsAsync(int id, CancellationToken ct = default)
        => await (await Client).GetFromJsonAsync<OutletHubDiagnosticsDto>($"{OutletHubsApiPath}/{id}/diagnostics", ct)
           ?? throw new InvalidOperationException("Cloud diagnostics returned no response.");

    /// <summary>
    /// A null body is returned as an empty list, so callers can enumerate the result without a null
    /// check.
    /// </summary>
    public async Task<IReadOnlyList<OutletBrowserTargetDto>> GetBrowserTargetsAsync(CancellationToken ct = default)
        => await (await Client).GetFromJsonAsync<List<OutletBrowserTargetDto>>($"{OutletHubsApiPath}/browser-targets", ct)
           ?? [];

    private const string OutletHubsApiPath = "api/outlet-hubs";
    public async Task<IReadOnlyList<ManagedOutletHubDto>> GetAsync(CancellationToken cancellationToken = default)
        => await (await Client).GetFromJsonAsync<List<ManagedOutletHubDto>>(OutletHubsApiPath, cancellationToken)
           ?? [];

    public async Task<IReadOnlyList<OutletAuthorityStateDto>> GetAuthorityAsync(CancellationToken cancellationToken = default)
        => await (await Client).GetFromJsonAsync<List<OutletAuthorityStateDto>>($"{OutletHubsApiPath}/authority", cancellationToken) ?? [];

    /// <summary>
    /// The caller's epoch is sent as ExpectedAuthorityEpoch, and the isolation confirmation is
    /// always sent as true.
    /// </summary>
    public Task<ApiResult<bool>> ActivateEmergencyCloudAsync(int outletId, long expectedEpoch, string reason, CancellationToken cancellationToken = default)
        => PostAsync($"{OutletHubsApiPath}/authority/{outletId}/emergency-cloud", new EmergencyCloudTakeoverRequestDto{ExpectedAuthorityEpoch=expectedEpoch,ConfirmOriginalWriterIsolated=true,Reason=reason},"Emergency Cloud takeover blocked",cancellationToken);

    public Task<ApiResult<bool>> ReturnToHubAsync(int outletId, long expectedEpoch, int targetHubRegistrationId, CancellationToken cancellationToken = default)
        => PostAsync($"{OutletHubsApiPath}/authority/{outletId}/return-to-hub", new RestoreHubAuthorityRequestDto{ExpectedAuthorityEpoch=expectedEpoch,TargetHubRegistrationId=targetHubRegistrationId},"Return to Hub blocked",cancellationToken);

    /// <summary>
    /// Both confirmations are hard-coded to true. Any exception, including a failed status raised
    /// by the helper, becomes a Failure result carrying the exception message.
    /// </summary>
    public async Task<ApiResult<bool>> PromoteAsync(int id, CancellationToken cancellationToken = default)
    {
        try
        {
            using var response = await (await Client).PostAsJsonAsync($"{OutletHubsApiPath}/{id}/promote",
                new PromoteOutletHubRequestDto
                {
                    ConfirmNoActiveWorkOnPreviousPrimary = true,
                    ConfirmOriginalWriterIsolated = true
                }, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return ApiResult<bool>.Success(true);
        }
        catch (Exception ex)
        {
            return ApiResult<bool>.Failure(ex.Message, "Promotion blocked");
        }
    }

    /// <summary>
    /// Posts with no body, and reports failures the same way Promote does.
    /// </summary>
    public async Task<ApiResult<bool>> DisableAsync(int id, CancellationToken cancellationToken = default)
    {
        try
        {
            using var response = await (await Client).PostAsync($"{OutletHubsApiPath}/{id}/disable", null, cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return ApiResult<bool>.Success(true);
        }
        catch (Exception ex)
        {
            return ApiResult<bool>.Failure(ex.Message, "Disable blocked");
        }
    }

    /// <summary>
    /// A null body makes PostAsync send the request without content instead of JSON.
    /// </summary>
    public async Task<ApiResult<bool>> SyncNowAsync(int id, CancellationToken cancellationToken = default)
        => await PostAsync($"{OutletHubsApiPath}/{id}/sync-now", null, "Sync request failed", cancellationToken);

    public async Task<ApiResult<bool>> SetAutoSyncAsync(int id, bool enabled, CancellationToken cancellationToken = default)
        => await PostAsync($"{OutletHubsApiPath}/{id}/sync-control", new OutletHubSyncControlRequestDto
        {
            AutoSyncEnabled = enabled
        }, "Sync control failed", cancellationToken);

    /// <summary>
    /// Returns Success for any 2xx status. Otherwise it builds a message from the status code; for
    /// example, a 409 gives "Request failed with API status 409 (Conflict).". Because every
    /// exception is caught, cancellation also becomes a Failure result instead of propagating.
    /// </summary>
    private async Task<ApiResult<bool>> PostAsync(string path, object? body, string title, CancellationToken cancellationToken)
    {
        try
        {
            var client = await Client;
            using var response = body is null
                ? await client.PostAsync(path, null, cancellationToken)
                : await client.PostAsJsonAsync(path, body, cancellationToken);
            return response.IsSuccessStatusCode
                ? ApiResult<bool>.Success(true)
                : ApiResult<bool>.Failure($"Request failed with API status {(int)response.StatusCode} ({response.StatusCode}).", title);
        }
        catch (Exception ex)
        {
            return ApiResult<bool>.Failure(ex.Message, title);
        }
    }
}
