/*
 * Routes each outgoing API request either to the Cloud API or to the local outlet Hub, based on
 * the shared connectivity profile and on route rules from OutletEndpointRoutingPolicy. Before
 * routing, it rejects requests the current outlet state forbids: local-only mode, read-only
 * replica writes, an unhealthy replica, an unpaired device, or an authority mismatch. Every
 * request is stamped with client mode, hub role and authority epoch headers, and Hub-bound
 * requests also get device authentication. Sign-in requests may be retried once against the other
 * endpoint, and Hub reads rejected with 401 may be re-sent to Cloud. Copies of the request are
 * taken before the first send, because the alternate attempt needs its own message.
 */
using System.Net.Http.Headers;
using POS.Shared.Dtos;
using POS.Shared.Exceptions;
using System.Net;

namespace POS.Shared.Services;

public class OutletEndpointHandler : DelegatingHandler
{
    private readonly IOutletConnectivityService _connectivity;

    public OutletEndpointHandler(IOutletConnectivityService connectivity)
    {
        _connectivity = connectivity;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var relative = request.RequestUri?.IsAbsoluteUri == true
            ? request.RequestUri.PathAndQuery.TrimStart('/')
            : request.RequestUri?.ToString().TrimStart('/') ?? string.Empty;
        var isRead = request.Method == HttpMethod.Get || request.Method == HttpMethod.Head || request.Method == HttpMethod.Options;
        // Sign-in calls are recognised by a case-insensitive prefix and are exempt from most
        // replica and pairing blocks below.
        var cloudAuth = relative.StartsWith("api/auth/", StringComparison.OrdinalIgnoreCase);
        // A request is Cloud-owned if its route family always belongs to Cloud, or if it is a
        // write to a Cloud-managed setting. Reads of those settings can still go to the Hub.
        var cloudControlPlane = OutletEndpointRoutingPolicy.IsCloudControlPlaneRoute(relative)
                                || OutletEndpointRoutingPolicy.IsCloudManagedWrite(relative, request.Method.Method);
        // Local-only mode rejects every Cloud-owned request before any routing happens, so nothing
        // reaches the Cloud base.
        if (_connectivity.Profile.IsPermanentLocalOnly && cloudControlPlane)
            throw new BusinessRuleException(
                "This outlet is configured for permanent local-only operation. Cloud administration and Cloud-owned settings are unavailable until an authorized administrator starts Cloud activation from Outlet Connectivity.",
                "Permanent local-only mode");
        // A replica may only read unless Emergency Cloud is active. Sign-in and Cloud-owned calls
        // pass through here because they are handled by their own rules.
        if (_connectivity.Profile.IsReadOnlyReplica && !_connectivity.Profile.EmergencyCloudActive && !isRead && !cloudAuth && !cloudControlPlane)
            throw new BusinessRuleException(
                "This Read Replica is permanently read-only. Open a Primary outlet device to create or change transactions.",
                "Read Replica blocks writes");
        var cloudBase = new Uri(_connectivity.Profile.CloudApiBaseUrl, UriKind.Absolute);
        // The Hub counts as an alternate sign-in target only when the profile is not in Cloud
        // mode, not a replica, paired, healthy and has its operational data ready.
        var cloudFallbackAvailable = _connectivity.Profile.Mode != "Cloud"
                                     && !_connectivity.Profile.IsReadOnlyReplica
                                     && _connectivity.Profile.IsDevicePaired
                                     && _connectivity.Profile.LocalApiHealthy
                                     && _connectivity.Profile.LocalOperationsReady;
        if (_connectivity.Profile.IsReadOnlyReplica && !_connectivity.Profile.EmergencyCloudActive && !cloudAuth && !cloudControlPlane
            && (!_connectivity.Profile.LocalApiHealthy || !_connectivity.Profile.LocalOperationsReady))
            throw new BusinessRuleException(
                "The Read Replica cannot serve its synchronized outlet snapshot right now. Check the local Hub service and wait until Offline data is ready.",
                "Read Replica unavailable");
        // Cloud-owned calls always use Cloud. Sign-in uses Cloud unless the outlet is local-only,
        // or Cloud is unhealthy while the Hub fallback is available. For example, in LanPreferred
        // mode with Cloud down and a healthy paired Hub, sign-in goes to the Hub. All other calls
        // take the base address the connectivity service chooses.
        var activeBase = cloudControlPlane ? cloudBase
            : cloudAuth ? (!_connectivity.Profile.IsPermanentLocalOnly && (_connectivity.Profile.CloudApiHealthy || !cloudFallbackAvailable) ? cloudBase : new Uri(_connectivity.Profile.LocalApiBaseUrl, UriKind.Absolute))
            : _connectivity.GetActiveApiBaseAddress();

        if (!cloudAuth && !cloudControlPlane && activeBase != cloudBase && !_connectivity.Profile.IsDevicePaired)
        {
            // This POS can intentionally show synchronized catalogue/customer/report data before an
            // operator pairs it. Writes and secret-bearing local calls remain blocked; a reachable Cloud
            // API takes priority so opening a feature never spins against an outlet Hub that cannot
            // authenticate an unpaired POS and therefore cannot supply the fresh outlet credentials.
            if (isRead && _connectivity.Profile.Mode == "LanPreferred" && _connectivity.Profile.CloudApiHealthy)
                activeBase = cloudBase;
            else
                throw new BusinessRuleException(
                    "This POS can see the Outlet Hub, but this installation is not a trusted Hub device. Create a Windows POS device pass in Outlet Connectivity, then pair it from the sign-in screen.",
                    "Pair this Windows POS");
        }

        // A billing/custom-order request may already have left the nearest POS. Never retarget its
        // idempotency key to another node just because an explicit reconnect/retry pressed the button.
        var hasExpectedAuthority = request.Headers.TryGetValues("X-GaldaNo-Expected-Authority", out var expectedAuthority);
        // The header holds the endpoint a pending billing request was first sent to. It is
        // compared against the active base with the trailing slash removed. If the header has more
        // than one value, SingleOrDefault throws instead of matching.
        if (hasExpectedAuthority && expectedAuthority?.SingleOrDefault() != activeBase.AbsoluteUri.TrimEnd('/'))
            throw new BusinessRuleException(
                "Reconnect to the original outlet endpoint to recover this billing request.");

        // A retry target exists only for sign-in. A Cloud attempt can fall back to an available
        // Hub, and a Hub attempt can fall back to a healthy Cloud. In every other case there is no
        // retry.
        var retryBase = cloudAuth
            ? activeBase == cloudBase && cloudFallbackAvailable
                ? new Uri(_connectivity.Profile.LocalApiBaseUrl, UriKind.Absolute)
                : activeBase != cloudBase && _connectivity.Profile.CloudApiHealthy ? cloudBase : null
            : null;
        var retryRequest = retryBase is not null
            ? await CloneAsync(request, cancellationToken)
            : null;
        // The Cloud read fallback applies only to Hub-bound reads that are not tied to an expected
        // authority, so pinned billing requests are never moved.
        var readFallbackAvailable = activeBase != cloudBase && isRead && !hasExpectedAuthority;
        var cloudReadFallbackRequest = readFallbackAvailable
                                       && _connectivity.Profile.Mode == "LanPreferred"
                                       && _connectivity.Profile.CloudApiHealthy
            ? await CloneAsync(request, cancellationToken)
            : null;
        // Caller-supplied values of the routing headers are removed before new ones are added, so
        // each header carries exactly one value, taken from the profile.
        request.RequestUri = new Uri(activeBase, relative);
        request.Headers.Remove("X-GaldaNo-Client-Mode");
        request.Headers.TryAddWithoutValidation("X-GaldaNo-Client-Mode", _connectivity.Profile.Mode);
        request.Headers.Remove("X-GaldaNo-Hub-Role");
        request.Headers.TryAddWithoutValidation("X-GaldaNo-Hub-Role", _connectivity.Profile.HubRole);
        request.Headers.Remove("X-GaldaNo-Authority-Epoch");
        // The epoch is formatted with the invariant culture, so the digits are the same on every
        // machine locale.
        request.Headers.TryAddWithoutValidation(
            "X-GaldaNo-Authority-Epoch",
            _connectivity.Profile.AuthorityEpoch.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // Uri equality compares values, so a Hub-chosen base that equals the Cloud URL is treated
        // as Cloud and gets no device credential.
        if (activeBase != cloudBase)
            await _connectivity.AddLocalDeviceAuthenticationAsync(request, cancellationToken);
        try
        {
            var response = await base.SendAsync(request, cancellationToken);
            // A 401 from the Hub outside sign-in means the device credential is stale. The cached
            // credential is dropped first, so the next request fetches a new one.
            if (!cloudAuth && activeBase != cloudBase && response.StatusCode == HttpStatusCode.Unauthorized)
            {
                await _connectivity.InvalidateLocalDeviceAuthenticationAsync(cancellationToken);
                response.Dispose();
                // Without a prepared Cloud clone, a rejected device credential can only be
                // resolved by pairing again.
                if (cloudReadFallbackRequest is null)
                    throw new BusinessRuleException(
                        "This POS device credential is no longer accepted by the Outlet Hub. Create a new Windows POS device pass and pair this installation again.",
                        "Pair this Windows POS");
                // The clone was taken before the routing headers were stamped. It therefore
                // carries the caller's headers plus this mode label, and no device credential.
                cloudReadFallbackRequest.RequestUri = new Uri(cloudBase, relative);
                cloudReadFallbackRequest.Headers.Remove("X-GaldaNo-Client-Mode");
                cloudReadFallbackRequest.Headers.TryAddWithoutValidation(
                    "X-GaldaNo-Client-Mode",
                    "Cloud read fallback - Hub device pairing required");
                return await base.SendAsync(cloudReadFallbackRequest, cancellationToken);
            }
            // Only sign-in calls with a retry target reach the alternate endpoint, and only after
            // a 5xx response. A 4xx response is returned to the caller unchanged.
            if (retryRequest is null || (int)response.StatusCode < 500) return response;
            response.Dispose();
        }
        catch (HttpRequestException) when (retryRequest is not null)
        {
            // Fall through to the alternate endpoint only when the first one cannot even accept the request.
        }
        catch (TaskCanceledException) when (retryRequest is not null && !cancellationToken.IsCancellationRequested)
        {
            // HttpClient can time out while establishing a dead route. Retry via the alternate
            // endpoint, but propagate ordinary user/app cancellation differently.
        }
        // Reached after a 5xx response, a transport failure or a timeout, and only when a retry
        // target exists. The retry message is re-addressed and re-labelled as an authentication
        // fallback.
        retryRequest!.RequestUri = new Uri(retryBase!, relative);
        retryRequest.Headers.Remove("X-GaldaNo-Client-Mode");
        retryRequest.Headers.TryAddWithoutValidation("X-GaldaNo-Client-Mode", "Authentication fallback");
        retryRequest.Headers.Remove("X-GaldaNo-Hub-Role");
        retryRequest.Headers.TryAddWithoutValidation("X-GaldaNo-Hub-Role", _connectivity.Profile.HubRole);
        // Device authentication is added only when the retry goes to the Hub.
        if (retryBase != cloudBase)
            await _connectivity.AddLocalDeviceAuthenticationAsync(retryRequest, cancellationToken);
        return await base.SendAsync(retryRequest, cancellationToken);
    }

    /// <summary>
    /// Builds an independent copy of the request with the same method, URI, HTTP version policy and
    /// headers. The body is read fully into memory and re-wrapped with its content headers, so both
    /// messages can be sent separately.
    /// </summary>
    private static async Task<HttpRequestMessage> CloneAsync(HttpRequestMessage source, CancellationToken cancellationToken)
    {
        var clone = new HttpRequestMessage(source.Method, source.RequestUri)
        {
            Version = source.Version,
            VersionPolicy = source.VersionPolicy
        };
        foreach (var header in source.Headers)
            clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
        if (source.Content is not null)
        {
            var bytes = await source.Content.ReadAsByteArrayAsync(cancellationToken);
            clone.Content = new ByteArrayContent(bytes);
            foreach (var header in source.Content.Headers)
                clone.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
        }
        return clone;
    }
}
