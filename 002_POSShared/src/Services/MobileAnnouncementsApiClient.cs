/*
 * Wraps three authorized calls to the mobile announcements API: reading the feed, reading the
 * configuration and saving the configuration with PUT. Each call builds a fresh authorized client
 * through ApiClientHelper. Each call also runs inside ApiClientHelper.ExecuteAsync with a label,
 * and the caller receives an ApiResult.
 */
using System.Net.Http;
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public sealed class MobileAnnouncementsApiClient
{
    private IHttpClientFactory httpClientFactory;
    private IClientAuthService auth;

    public MobileAnnouncementsApiClient(IHttpClientFactory factory, IClientAuthService auth)
    {
        httpClientFactory = factory;
        this.auth = auth;
    }

    /// <summary>
    /// A JSON null body becomes an empty list rather than a failure.
    /// </summary>
    public Task<ApiResult<List<MobileAnnouncementDto>>> FeedAsync(CancellationToken token = default)
        => ApiClientHelper.ExecuteAsync(async () => await ApiClientHelper.CreateAuthorizedClientAsync(httpClientFactory, auth).GetFromJsonAsync<List<MobileAnnouncementDto>>("api/mobile-announcements", token) ?? [], "Notifications");

    /// <summary>
    /// A JSON null body becomes a default configuration object.
    /// </summary>
    public Task<ApiResult<MobileAnnouncementConfiguration>> ConfigurationAsync(CancellationToken token = default)
        => ApiClientHelper.ExecuteAsync(async () => await ApiClientHelper.CreateAuthorizedClientAsync(httpClientFactory, auth).GetFromJsonAsync<MobileAnnouncementConfiguration>("api/mobile-announcements/configuration", token) ?? new MobileAnnouncementConfiguration(), "Announcement configuration");

    public Task<ApiResult<MobileAnnouncementConfiguration>> SaveAsync(MobileAnnouncementConfiguration request, CancellationToken token = default)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            using var response = await ApiClientHelper.CreateAuthorizedClientAsync(httpClientFactory, auth).PutAsJsonAsync("api/mobile-announcements/configuration", request, token);
            // Runs before the body is read, so a non-success status goes through the helper
            // instead of being parsed as a configuration.
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            // Unlike the two reads, a null body here is treated as an error.
            return await response.Content.ReadFromJsonAsync<MobileAnnouncementConfiguration>(token) ?? throw new InvalidOperationException("Announcement save response is missing.");
        }, "Publish announcements");
}
