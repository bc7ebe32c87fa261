/*
 * Reads and saves the SMS setup and the provider configuration under api/sms. The two reads treat
 * a JSON null body differently: the setup read falls back to a default SmsSetupDto, while the
 * provider read throws an InvalidOperationException that ExecuteAsync receives. The save only
 * reports success after the status check passes.
 */
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>
/// The platform's SMS setup and provider connection under api/sms. Each call builds a fresh
/// authorized client and wraps the work in ApiClientHelper.ExecuteAsync.
/// </summary>
public sealed class SmsApiClient
{
    private readonly IHttpClientFactory _factory;
    private readonly IClientAuthService _auth;

    public SmsApiClient(IHttpClientFactory factory, IClientAuthService auth)
    {
        _factory = factory;
        _auth = auth;
    }

    public Task<ApiResult<SmsSetupDto>> GetAsync(CancellationToken token = default)
        => ApiClientHelper.ExecuteAsync(async () => await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _auth).GetFromJsonAsync<SmsSetupDto>("api/sms/setup", token) ?? new SmsSetupDto(), "SMS setup");

    public Task<ApiResult<SmsProviderConfigDto>> GetProviderAsync(CancellationToken token = default)
        => ApiClientHelper.ExecuteAsync(async () => await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _auth).GetFromJsonAsync<SmsProviderConfigDto>("api/sms/provider", token) ?? throw new InvalidOperationException("The SMS provider response is empty."), "SMS provider");

    /// <summary>
    /// Returns true once EnsureSuccessOrThrowFriendlyAsync passes. The response body is never read,
    /// so the saved configuration is not handed back to the caller.
    /// </summary>
    public Task<ApiResult<bool>> SaveProviderAsync(SmsProviderConfigDto value, CancellationToken token = default)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            using var response = await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _auth).PutAsJsonAsync("api/sms/provider", value, token);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return true;
        }, "SMS provider");
}
