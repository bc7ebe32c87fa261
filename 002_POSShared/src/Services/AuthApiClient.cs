using System.Net.Http.Headers;
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>
/// Sign-in calls through the "POS.Api" client, whose handler picks the Cloud or the outlet Hub. It
/// takes the token as an argument rather than from IClientAuthService, which depends on it.
/// </summary>
public sealed class AuthApiClient
{
    private readonly IHttpClientFactory _httpClientFactory;

    public AuthApiClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public Task<ApiResult<LoginResultDto>> LoginAsync(LoginRequestDto request)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            using var client = _httpClientFactory.CreatePosApiClient();
            using var response = await client.PostAsJsonAsync("api/auth/login", request);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<LoginResultDto>()
                ?? throw new InvalidOperationException("The sign-in response was empty.");
        }, "Sign in");

    public async Task LogoutAsync(string token, CancellationToken cancellationToken)
    {
        using var client = _httpClientFactory.CreatePosApiClient();
        using var request = new HttpRequestMessage(HttpMethod.Post, "api/auth/logout");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        using var response = await client.SendAsync(request, cancellationToken);
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
    }
}
