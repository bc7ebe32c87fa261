/*
 * Contract for finding an outlet hub, pairing with it and running it. It covers discovery, probing
 * and selection by a local base URL string, device pairing and revocation, retrying sync failures,
 * backups and data-mode changes. Lookups return nullable DTOs or read-only lists, while commands
 * return an ApiResult wrapper that carries either success or failure. Profile,
 * CanRecoverLocalHubService, ApplyAuthorityStates and GetActiveApiBaseAddress are its only
 * synchronous members, and Changed is its only event.
 */
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public interface IOutletConnectivityService
{
    event Action? Changed;
    OutletEndpointProfileDto Profile { get; }
    Task InitialiseAsync(CancellationToken cancellationToken = default);
    Task<OutletHubStatusDto?> GetHubStatusAsync(CancellationToken cancellationToken = default);
    Task<IReadOnlyList<OutletHubDiscoveryDto>> DiscoverHubsAsync(CancellationToken cancellationToken = default);
    /// <summary>
    /// Both probing and selecting take the base URL as a plain string. Probing yields discovery
    /// data or null, while selecting yields hub status or null.
    /// </summary>
    Task<OutletHubDiscoveryDto?> ProbeHubAsync(string localApiBaseUrl, CancellationToken cancellationToken = default);
    Task<OutletHubStatusDto?> SelectHubAsync(string localApiBaseUrl, CancellationToken cancellationToken = default);
    Task<ApiResult<OutletHubPairingSessionDto>> CreatePairingSessionAsync(
        string appCode,
        CancellationToken cancellationToken = default);
    /// <summary>
    /// The result type is non-nullable, so a failure comes back inside the ApiResult and not as
    /// null.
    /// </summary>
    Task<ApiResult<OutletHubDevicePairResultDto>> PairDeviceAsync(
        string localApiBaseUrl,
        OutletHubDevicePairRequestDto request,
        CancellationToken cancellationToken = default);
    /// <summary>
    /// Every parameter after displayName has a default, so a caller may pass only a user id, which
    /// may be null, and a display name.
    /// </summary>
    Task UpdateCurrentDeviceUserAsync(
        int? userId,
        string? displayName,
        string? userType = null,
        int? staffUserId = null,
        CancellationToken cancellationToken = default);
    /// <summary>
    /// This method gets the outgoing request itself and returns nothing, so anything it adds is
    /// written onto that same request object.
    /// </summary>
    Task AddLocalDeviceAuthenticationAsync(
        HttpRequestMessage request,
        CancellationToken cancellationToken = default);
    Task InvalidateLocalDeviceAuthenticationAsync(CancellationToken cancellationToken = default);
    Task<OutletHubFleetHealthDto?> GetFleetHealthAsync(CancellationToken cancellationToken = default);
    /// <summary>
    /// A device is named by its integer registry id, and because the reason is nullable a
    /// revocation can be asked for without one.
    /// </summary>
    Task<ApiResult<bool>> RevokeDeviceAsync(
        int deviceRegistryId,
        string? reason,
        CancellationToken cancellationToken = default);
    Task<IReadOnlyList<OutletSyncFailureDto>> GetSyncFailuresAsync(
        CancellationToken cancellationToken = default);
    Task<ApiResult<OutletSyncRetryResultDto>> RetrySyncFailuresAsync(
        OutletSyncRetryRequestDto request,
        CancellationToken cancellationToken = default);
    Task<IReadOnlyList<OutletHubBackupItemDto>> GetBackupsAsync(
        CancellationToken cancellationToken = default);
    Task<ApiResult<OutletHubBackupResultDto>> CreateBackupAsync(
        CancellationToken cancellationToken = default);
    Task<ApiResult<OutletHubBackupResultDto>> ValidateBackupAsync(
        string fileName,
        CancellationToken cancellationToken = default);
    /// <summary>
    /// The whole backup file arrives as a single byte array, so all of it is held in memory at
    /// once.
    /// </summary>
    Task<ApiResult<byte[]>> DownloadBackupAsync(
        string fileName,
        CancellationToken cancellationToken = default);
    /// <summary>
    /// Unlike PairDeviceAsync, this call returns hub status and not a device pairing result.
    /// </summary>
    Task<ApiResult<OutletHubStatusDto>> PairAsync(
        string localApiBaseUrl,
        OutletHubPairRequestDto request,
        CancellationToken cancellationToken = default);
    Task<ApiResult<OutletHubStatusDto>> ChangeDataModeAsync(
        OutletDataModeChangeRequestDto request,
        CancellationToken cancellationToken = default);
    Task SetModeAsync(string mode, CancellationToken cancellationToken = default);
    bool CanRecoverLocalHubService { get; }
    Task<ApiResult<bool>> RecoverLocalHubServiceAsync(CancellationToken cancellationToken = default);
    /// <summary>
    /// The states arrive as a read-only list and the method returns void, so applying them cannot
    /// be awaited or cancelled.
    /// </summary>
    void ApplyAuthorityStates(IReadOnlyList<OutletAuthorityStateDto> states);
    Task RefreshAsync(CancellationToken cancellationToken = default);
    /// <summary>
    /// The address is returned synchronously as a Uri, so callers read it without awaiting.
    /// </summary>
    Uri GetActiveApiBaseAddress();
}
