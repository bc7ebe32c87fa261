/*
 * Loads the Cloud API address and connection mode from Preferences into one shared Profile, probes
 * that address, and raises Changed whenever profile state is touched, so listeners re-read the
 * same Profile object. InitialiseAsync should run first; before it, Profile holds the default
 * Cloud address and whatever mode the DTO starts with. Mode changes are written to both
 * Preferences and Profile, while the address is only read. Every Hub member answers at once,
 * without a network call: null, an empty list, or a failed ApiResult carrying one shared message.
 */
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Hybrid.Services;

/// <summary>
/// The device's connection profile. The Cloud API address and the mode are kept in Preferences
/// (pos.outlet.cloud-api-base-url, pos.outlet.mode), so a setting can point the app at another
/// Cloud address. This installation has no paired outlet Hub: the Hub members answer as such a
/// device does.
/// </summary>
public sealed class HybridOutletConnectivityService : IOutletConnectivityService
{
    /// <summary>
    /// Read by InitialiseAsync only; nothing in this class writes this key.
    /// </summary>
    private const string CloudUrlKey = "pos.outlet.cloud-api-base-url";
    private const string ModeKey = "pos.outlet.mode";
    /// <summary>
    /// The message carried by every failed ApiResult that NoHubResult builds.
    /// </summary>
    private const string NoHub = "No outlet Hub is paired with this device.";

    /// <summary>
    /// Raised after a refresh, a mode change, a user update, a matching authority state or an
    /// invalidation; handlers run synchronously on the caller's thread.
    /// </summary>
    public event Action? Changed;

    /// <summary>
    /// A single instance mutated in place, so anyone holding it sees later changes without
    /// re-reading the property.
    /// </summary>
    public OutletEndpointProfileDto Profile { get; } = new() { CloudApiBaseUrl = HybridApiDefaults.CloudBaseUrl };

    /// <summary>
    /// There is no local Hub service to recover; RecoverLocalHubServiceAsync returns a failure.
    /// </summary>
    public bool CanRecoverLocalHubService => false;

    public async Task InitialiseAsync(CancellationToken cancellationToken = default)
    {
        // A missing key yields the default address; Trim drops stray whitespace from a stored
        // value.
        var url = Preferences.Default.Get(CloudUrlKey, HybridApiDefaults.CloudBaseUrl).Trim();
        Profile.CloudApiBaseUrl = url.EndsWith('/') ? url : url + "/";
        // The stored mode is not checked here, unlike in SetModeAsync.
        Profile.Mode = Preferences.Default.Get(ModeKey, OutletHubModes.Cloud);
        // The refresh raises Changed, so listeners see the loaded settings and the health result
        // together.
        await RefreshAsync(cancellationToken);
    }

    /// <summary>The Cloud counts as healthy when its address answers HTTP at all within 5 seconds.</summary>
    public async Task RefreshAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // A new client for each probe, disposed afterwards; exceeding the 5-second Timeout
            // surfaces as TaskCanceledException.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
            // Any status code, even 404 or 500, counts as healthy because only an exception marks
            // failure; the body is never read.
            using var response = await http.GetAsync(Profile.CloudApiBaseUrl, cancellationToken);
            Profile.CloudApiHealthy = true;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or InvalidOperationException or UriFormatException)
        {
            // A malformed stored address, a timeout or a cancelled token lands here and marks the
            // Cloud unhealthy instead of failing initialisation.
            Profile.CloudApiHealthy = false;
        }
        // Raised on both the healthy and the unhealthy path.
        Changed?.Invoke();
    }

    /// <summary>
    /// The choice of endpoint is left to the shared routing policy, which receives the whole
    /// profile.
    /// </summary>
    public Uri GetActiveApiBaseAddress() => OutletEndpointRoutingPolicy.ResolveOperationalEndpoint(Profile);

    public Task SetModeAsync(string mode, CancellationToken cancellationToken = default)
    {
        // Only the three mode constants are accepted; anything else throws before Preferences or
        // Profile change.
        if (mode is not (OutletHubModes.Cloud or OutletHubModes.LanPreferred or OutletHubModes.LanOnly))
            throw new ArgumentException($"Unknown connection mode '{mode}'.", nameof(mode));
        // Persisted first, so the choice survives a restart and InitialiseAsync reloads it.
        Preferences.Default.Set(ModeKey, mode);
        Profile.Mode = mode;
        Changed?.Invoke();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Nothing about the user is stored; listeners are only notified.
    /// </summary>
    public Task UpdateCurrentDeviceUserAsync(int? userId, string? displayName, string? userType = null, int? staffUserId = null, CancellationToken cancellationToken = default)
    {
        Changed?.Invoke();
        return Task.CompletedTask;
    }

    public void ApplyAuthorityStates(IReadOnlyList<OutletAuthorityStateDto> states)
    {
        // States for other outlets are ignored; with no match, Profile stays unchanged and Changed
        // is not raised.
        var state = states.FirstOrDefault(s => s.OutletId == Profile.OutletId);
        if (state is null) return;
        Profile.AuthorityEpoch = state.AuthorityEpoch;
        // True only for CloudEmergency, so any other authority mode clears the flag.
        Profile.EmergencyCloudActive = state.Mode == OutletAuthorityModes.CloudEmergency;
        Profile.AuthorityTransitionActive = state.TransitionActive;
        Changed?.Invoke();
    }

    /// <summary>Without a paired Hub this device holds no Hub credential, so nothing is added.</summary>
    public Task AddLocalDeviceAuthenticationAsync(HttpRequestMessage request, CancellationToken cancellationToken = default) => Task.CompletedTask;

    /// <summary>
    /// No credential is held, so there is nothing to clear beyond notifying listeners.
    /// </summary>
    public Task InvalidateLocalDeviceAuthenticationAsync(CancellationToken cancellationToken = default)
    {
        Changed?.Invoke();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Hub queries report no Hub: null for single results and empty lists for collections.
    /// </summary>
    public Task<OutletHubStatusDto?> GetHubStatusAsync(CancellationToken cancellationToken = default) => Task.FromResult<OutletHubStatusDto?>(null);
    public Task<IReadOnlyList<OutletHubDiscoveryDto>> DiscoverHubsAsync(CancellationToken cancellationToken = default) => Task.FromResult<IReadOnlyList<OutletHubDiscoveryDto>>([]);
    public Task<OutletHubDiscoveryDto?> ProbeHubAsync(string localApiBaseUrl, CancellationToken cancellationToken = default) => Task.FromResult<OutletHubDiscoveryDto?>(null);
    public Task<OutletHubStatusDto?> SelectHubAsync(string localApiBaseUrl, CancellationToken cancellationToken = default) => Task.FromResult<OutletHubStatusDto?>(null);
    public Task<OutletHubFleetHealthDto?> GetFleetHealthAsync(CancellationToken cancellationToken = default) => Task.FromResult<OutletHubFleetHealthDto?>(null);
    public Task<IReadOnlyList<OutletSyncFailureDto>> GetSyncFailuresAsync(CancellationToken cancellationToken = default) => Task.FromResult<IReadOnlyList<OutletSyncFailureDto>>([]);
    public Task<IReadOnlyList<OutletHubBackupItemDto>> GetBackupsAsync(CancellationToken cancellationToken = default) => Task.FromResult<IReadOnlyList<OutletHubBackupItemDto>>([]);
    /// <summary>
    /// Hub actions fail softly through NoHubResult instead of throwing, with "Outlet Hub" as the
    /// failure's second argument.
    /// </summary>
    public Task<ApiResult<OutletHubPairingSessionDto>> CreatePairingSessionAsync(string appCode, CancellationToken cancellationToken = default) => NoHubResult<OutletHubPairingSessionDto>();
    public Task<ApiResult<OutletHubDevicePairResultDto>> PairDeviceAsync(string localApiBaseUrl, OutletHubDevicePairRequestDto request, CancellationToken cancellationToken = default) => NoHubResult<OutletHubDevicePairResultDto>();
    public Task<ApiResult<bool>> RevokeDeviceAsync(int deviceRegistryId, string? reason, CancellationToken cancellationToken = default) => NoHubResult<bool>();
    public Task<ApiResult<OutletSyncRetryResultDto>> RetrySyncFailuresAsync(OutletSyncRetryRequestDto request, CancellationToken cancellationToken = default) => NoHubResult<OutletSyncRetryResultDto>();
    public Task<ApiResult<OutletHubBackupResultDto>> CreateBackupAsync(CancellationToken cancellationToken = default) => NoHubResult<OutletHubBackupResultDto>();
    public Task<ApiResult<OutletHubBackupResultDto>> ValidateBackupAsync(string fileName, CancellationToken cancellationToken = default) => NoHubResult<OutletHubBackupResultDto>();
    public Task<ApiResult<byte[]>> DownloadBackupAsync(string fileName, CancellationToken cancellationToken = default) => NoHubResult<byte[]>();
    public Task<ApiResult<OutletHubStatusDto>> PairAsync(string localApiBaseUrl, OutletHubPairRequestDto request, CancellationToken cancellationToken = default) => NoHubResult<OutletHubStatusDto>();
    public Task<ApiResult<OutletHubStatusDto>> ChangeDataModeAsync(OutletDataModeChangeRequestDto request, CancellationToken cancellationToken = default) => NoHubResult<OutletHubStatusDto>();
    public Task<ApiResult<bool>> RecoverLocalHubServiceAsync(CancellationToken cancellationToken = default) => NoHubResult<bool>();

    /// <summary>
    /// Builds a new completed task for each call.
    /// </summary>
    private static Task<ApiResult<T>> NoHubResult<T>() => Task.FromResult(ApiResult<T>.Failure(NoHub, "Outlet Hub"));
}
