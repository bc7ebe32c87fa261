/*
 * Lists and revokes device sessions, and each call takes a newly authorized client from the Client
 * property. GetAsync returns the list directly, so HTTP and deserialization errors reach the
 * caller. RevokeAsync turns every exception into a failed ApiResult that carries the exception
 * message.
 */
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public sealed class DeviceSessionsApiClient
{
    private const string DeviceSessionsApiPath = "api/device-sessions";

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IClientAuthService _authService;

    public DeviceSessionsApiClient(IHttpClientFactory factory, IClientAuthService authService)
    {
        _httpClientFactory = factory;
        _authService = authService;
    }

    /// <summary>
    /// The expression is evaluated on every access, so each call starts its own client task.
    /// </summary>
    private Task<HttpClient> Client => ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService);

    public async Task<IReadOnlyList<DeviceSessionDto>> GetAsync(CancellationToken cancellationToken = default)
    {
        var http = await Client;
        // A null JSON body gives an empty list.
        return await http.GetFromJsonAsync<List<DeviceSessionDto>>(DeviceSessionsApiPath, cancellationToken) ?? [];
    }

    public async Task<ApiResult<bool>> RevokeAsync(long id, string reason, CancellationToken cancellationToken = default)
    {
        try
        {
            var http = await Client;
            using var response = await http.PostAsJsonAsync($"{DeviceSessionsApiPath}/{id}/revoke", new RevokeDeviceSessionRequestDto { Reason = reason }, cancellationToken);
            // A refused revocation throws here, so it comes back as a failure with the API's message.
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            // This line is reached only when the response passed the helper's status check.
            return ApiResult<bool>.Success(true);
        }
        catch (Exception ex) { return ApiResult<bool>.Failure(ex.Message, "Session revocation failed"); }
    }
}
