/*
 * Signs a point-of-sale client in and out and keeps its session alive across launches and outages.
 * Login goes straight to the cloud API when it is healthy or the local hub cannot serve.
 * Otherwise, or when the cloud is unreachable, login goes through the hub API client. A stored
 * session is revalidated against the cloud's current-user endpoint; when that fails for reasons
 * other than rejection, it falls back to a time-limited offline session. Session data lives either
 * in the remembered-session store on the shared session state, when one is present, or in secure
 * storage and preferences. A shared epoch counter lets late async results from a superseded login
 * or logout be dropped.
 */
using POS.Shared.Dtos;
using POS.Shared.Services;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace POS.Hybrid.Services;

public class HybridClientAuthService(AuthApiClient authApiClient,
    Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider authenticationStateProvider,
    HybridAuthSessionState sessionState,
    IOutletConnectivityService outletConnectivity,
    HybridAppIdentity appIdentity) : IClientAuthService, IClientSignInPreferences
{
    private readonly AuthApiClient _api = authApiClient;
    private readonly Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider _authProvider = authenticationStateProvider;
    private readonly HybridAuthSessionState _sessionState = sessionState;
    private readonly IOutletConnectivityService _outletConnectivity = outletConnectivity;
    private readonly HybridAppIdentity _identity = appIdentity;
    /// <summary>
    /// These four keys are used only when no remembered-session store exists; the token goes to
    /// secure storage, with preferences as fallback.
    /// </summary>
    private const string TokenKey = "pos.session.token";
    private const string UserKey = "pos.session.user";
    private const string LastValidatedKey = "pos.session.last-validated-utc";
    private const string TokenExpiresKey = "pos.session.expires-utc";
    /// <summary>
    /// Offline access lasts at most this long after the last recorded validation, and less if the
    /// token expires sooner.
    /// </summary>
    private static readonly TimeSpan OfflineAccessWindow = TimeSpan.FromHours(24);
    /// <summary>
    /// Web defaults give camelCase names and case-insensitive reading for the cached user JSON.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    /// <summary>
    /// Once set, GetCurrentUserAsync answers from memory instead of reading storage and calling the
    /// cloud again.
    /// </summary>
    private bool _initialValidationCompleted;
    /// <summary>
    /// Incremented by LoginAsync and LogoutAsync; async methods capture it first and discard their
    /// results if it changed while they awaited.
    /// </summary>
    private int _sessionEpoch;
    /// <summary>
    /// Single permit; RevalidateAsync takes it without waiting, so overlapping revalidations are
    /// skipped rather than queued.
    /// </summary>
    private readonly SemaphoreSlim _revalidationGate = new(1, 1);
    /// <summary>
    /// True once the remembered store was read, or once a fresh login or clear made its contents
    /// irrelevant; stops later restores from overwriting newer state.
    /// </summary>
    private bool _nativeStorageLoaded;
    private RememberedClientSession? _nativeStored;

    /// <summary>
    /// With no remembered-session store the answer is true, so preference-based storage always
    /// behaves as kept signed in.
    /// </summary>
    public bool KeepSignedIn => _sessionState.RememberedSession?.Enabled ?? true;

    public string RememberedLoginIdentifier
        => KeepSignedIn ? _sessionState.LoginIdentifier : string.Empty;

    /// <summary>
    /// Does nothing without a store; the current session, or null when there is no token or user,
    /// is handed over so the store can keep or drop it.
    /// </summary>
    public async Task SetKeepSignedInAsync(bool enabled)
    {
        var store = _sessionState.RememberedSession;
        if (store is null) return;
        await store.SetEnabledAsync(enabled, CurrentRememberedSession());
        // Drops the cached copy so later stored-token and stored-user reads return nothing.
        if (!enabled) _nativeStored = null;
    }

    /// <summary>
    /// Returns null unless both a user and a non-blank token are in memory, so an incomplete
    /// session is never handed to the store.
    /// </summary>
    private RememberedClientSession? CurrentRememberedSession()
    {
        var user = _sessionState.CurrentUser;
        if (user is null || string.IsNullOrWhiteSpace(_sessionState.SessionToken)) return null;
        return new RememberedClientSession(
            _sessionState.SessionToken,
            user,
            _sessionState.LastValidatedAtUtc,
            _sessionState.TokenExpiresAtUtc,
            _sessionState.LoginIdentifier);
    }

    /// <summary>
    /// Restores the remembered session once and copies its validation time, token expiry and login
    /// name into session state; missing values become null or empty.
    /// </summary>
    private async Task EnsureNativeStorageAsync()
    {
        if (_nativeStorageLoaded || _sessionState.RememberedSession is not { } store) return;
        var epoch = _sessionEpoch;
        var loaded = await store.RestoreAsync();
        // A login or logout ran during the restore, so the older restored data must not replace
        // what it set.
        if (epoch != _sessionEpoch) return;
        _nativeStored = loaded;
        _sessionState.LastValidatedAtUtc = _nativeStored?.LastValidatedAtUtc;
        _sessionState.TokenExpiresAtUtc = _nativeStored?.TokenExpiresAtUtc;
        _sessionState.LoginIdentifier = _nativeStored?.LoginIdentifier ?? "";
        _nativeStorageLoaded = true;
    }

    public event Action? SessionChanged;

    public ClientSessionStatusDto SessionStatus { get; } = new();

    /// <summary>
    /// Cached paths come first: after the first check, a complete in-memory session is returned as
    /// is, and an empty one returns null. A partial session falls through to a full check.
    /// </summary>
    public async Task<AuthUserDto?> GetCurrentUserAsync()
    {
        var epoch = _sessionEpoch;
        if (_initialValidationCompleted && _sessionState.CurrentUser is not null
            && !string.IsNullOrWhiteSpace(_sessionState.SessionToken)) return _sessionState.CurrentUser;
        if (_initialValidationCompleted && _sessionState.CurrentUser is null
            && string.IsNullOrWhiteSpace(_sessionState.SessionToken)) return null;

        var storedToken = await GetStoredTokenAsync();
        var storedUser = await GetStoredUserAsync();
        // Stored values only fill gaps, so an in-memory token or user is never cleared by an empty
        // store.
        if (epoch != _sessionEpoch) return _sessionState.CurrentUser;
        _sessionState.SessionToken = storedToken ?? _sessionState.SessionToken;
        _sessionState.CurrentUser = storedUser ?? _sessionState.CurrentUser;
        if (string.IsNullOrWhiteSpace(_sessionState.SessionToken))
        {
            _sessionState.CurrentUser = null;
            NotifyAuthChanged(null);
            SetSessionStatus("SignedOut", false, "Sign in to continue.");
            _initialValidationCompleted = true;
            return null;
        }
        // Publishes the cached user before the network call so the UI can show it while the cloud
        // check runs.
        if (storedUser is not null) NotifyAuthChanged(storedUser);

        var cloudResult = await ValidateCloudSessionAsync(_sessionState.SessionToken);
        if (epoch != _sessionEpoch) return _sessionState.CurrentUser;
        // Only a user with a positive id counts as a live session; any other success falls through
        // to the unauthorized and offline checks.
        if (cloudResult.IsSuccess && cloudResult.Data is { UserId: > 0 } liveUser)
        {
            await AcceptCloudValidationAsync(liveUser);
            if (epoch != _sessionEpoch) return _sessionState.CurrentUser;
            _initialValidationCompleted = true;
            return liveUser;
        }

        // Rejection by the cloud ends the session; other failures such as timeouts or bad
        // addresses fall through to offline access.
        if (IsUnauthorized(cloudResult))
        {
            await InvalidateSessionAsync("Your session expired or was revoked. Sign in again.");
            _initialValidationCompleted = true;
            return null;
        }

        string? offlineMessage = null;
        // Offline access needs a cached user; with only a token the session is signed out.
        if (storedUser is not null && TryActivateOfflineSession(storedUser, out offlineMessage))
        {
            NotifyAuthChanged(storedUser);
            _initialValidationCompleted = true;
            return storedUser;
        }

        _sessionState.CurrentUser = null;
        NotifyAuthChanged(null);
        SetSessionStatus("SignedOut", false,
            offlineMessage ?? "Cloud is unavailable and this device has no valid offline access.");
        _initialValidationCompleted = true;
        return null;
    }

    /// <summary>
    /// Returns the in-memory token if present, else loads the stored one, unless a login or logout
    /// happened meanwhile.
    /// </summary>
    public async Task<string?> GetSessionTokenAsync()
    {
        var epoch = _sessionEpoch;
        if (!string.IsNullOrWhiteSpace(_sessionState.SessionToken)) return _sessionState.SessionToken;
        var token = await GetStoredTokenAsync();
        if (epoch != _sessionEpoch) return _sessionState.SessionToken;
        _sessionState.SessionToken = token;
        return _sessionState.SessionToken;
    }

    public async Task<LoginResultDto> LoginAsync(LoginRequestDto request)
    {
        // Taking a new epoch makes any in-flight restore or validation discard its result.
        var epoch = ++_sessionEpoch;
        // Fills only blank device fields, so a caller-supplied id or name wins; version, app code,
        // platform and hub role are always overwritten.
        request.DeviceId = string.IsNullOrWhiteSpace(request.DeviceId) ? GetOrCreateSessionDeviceId() : request.DeviceId;
        request.DeviceName = string.IsNullOrWhiteSpace(request.DeviceName) ? DeviceInfo.Current.Name : request.DeviceName;
        request.AppCode = _identity.AppCode; request.AppVersion = HybridReleaseVersion.Current;
        request.Platform = DeviceInfo.Current.Platform.ToString();
        request.HubRole = _outletConnectivity.Profile.HubRole;
        // Example: a healthy cloud, or a read-only replica, or a hub whose local operations are
        // not ready each routes login to the cloud first.
        var preferCloudLogin = _outletConnectivity.Profile.IsReadOnlyReplica
            || _outletConnectivity.Profile.CloudApiHealthy
            || !_outletConnectivity.Profile.LocalOperationsReady;
        var checkedCloudDirectly = false;
        var result = preferCloudLogin
            ? await LoginAgainstCloudAsync(request)
            : await _api.LoginAsync(request);
        // Only a successful cloud login counts as cloud validation; a hub login is recorded as a
        // PrimaryOffline session instead.
        if (preferCloudLogin && result.IsSuccess && result.Data?.IsSuccess == true) checkedCloudDirectly = true;
        // Falls back to the hub only when the cloud was unreachable and this device may work
        // locally; a cloud answer that rejects credentials counts as a success result and does not
        // fall back.
        if (!result.IsSuccess && result.IsUnavailable
            && !_outletConnectivity.Profile.IsReadOnlyReplica
            && _outletConnectivity.Profile.LocalOperationsReady)
        {
            result = await _api.LoginAsync(request);
            checkedCloudDirectly = false;
        }
        var loginResult = result.Data ?? new LoginResultDto
        {
            IsSuccess = false,
            Message = result.ErrorMessage ?? "Login failed."
        };

        // A failed or incomplete answer is returned before anything is stored.
        if (!loginResult.IsSuccess || string.IsNullOrWhiteSpace(loginResult.SessionToken) || loginResult.User is null)
            return loginResult;
        if (epoch != _sessionEpoch) return new LoginResultDto { Message = "Sign-in changed. Please try again." };

        _sessionState.LoginIdentifier = request.UserName;
        await SaveStoredTokenAsync(loginResult.SessionToken);
        _sessionState.SessionToken = loginResult.SessionToken;
        _sessionState.CurrentUser = loginResult.User;
        // A missing or past expiry becomes twelve hours from now; for example, a server expiry of
        // yesterday yields now plus 12 h.
        var expiresAt = loginResult.ExpiresAt > DateTime.UtcNow ? loginResult.ExpiresAt : DateTime.UtcNow.AddHours(12);
        if (checkedCloudDirectly) await AcceptCloudValidationAsync(loginResult.User, expiresAt);
        else
        {
            await SaveStoredUserAsync(loginResult.User);
            await SaveValidationMetadataAsync(DateTime.UtcNow, expiresAt);
            if (epoch != _sessionEpoch) return new LoginResultDto { Message = "Sign-in changed. Please try again." };
            NotifyAuthChanged(loginResult.User);
            SetSessionStatus("PrimaryOffline", true, "Signed in through the Primary Hub. Cloud revalidation will run when Internet returns.", GetOfflineAccessExpiry());
        }
        if (epoch != _sessionEpoch) return new LoginResultDto { Message = "Sign-in changed. Please try again." };
        _initialValidationCompleted = true;
        return loginResult;
    }

    /// <summary>
    /// Calls the cloud directly with its own 20-second client instead of the shared API client, so
    /// login works from the profile's cloud address.
    /// </summary>
    private async Task<ApiResult<LoginResultDto>> LoginAgainstCloudAsync(LoginRequestDto request)
    {
        var baseUrl = _outletConnectivity.Profile.CloudApiBaseUrl?.Trim();
        if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out var configured) || configured.Scheme is not ("http" or "https"))
            return ApiResult<LoginResultDto>.Unavailable(
                $"The configured Cloud API address is invalid: '{baseUrl}'. Open Outlet Connectivity and enter https://api.pos-cloud.example/.",
                "Cloud login configuration invalid");

        // Adds a trailing slash so the relative path is appended to the base rather than replacing
        // its last segment.
        var cloudBase = new Uri(configured.ToString().EndsWith('/') ? configured.ToString() : configured + "/");
        var loginUri = new Uri(cloudBase, "api/auth/login");
        try
        {
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
            client.DefaultRequestHeaders.UserAgent.ParseAdd(_identity.HttpProductToken + "/" + HybridReleaseVersion.Current);
            using var response = await client.PostAsJsonAsync(loginUri, request);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<LoginResultDto>();
                return result is not null
                    ? ApiResult<LoginResultDto>.Success(result)
                    : ApiResult<LoginResultDto>.Failure($"Cloud login returned HTTP {(int)response.StatusCode} without a valid response.", "Cloud login response invalid");
            }

            // Non-success responses are searched for a readable message; if one exists it is
            // returned as a successful call carrying a failed login, so LoginAsync shows it and
            // does not fall back to the hub.
            var body = await response.Content.ReadAsStringAsync();
            var loginError = ReadCloudLoginError(body);
            if (!string.IsNullOrWhiteSpace(loginError))
                return ApiResult<LoginResultDto>.Success(new LoginResultDto { IsSuccess = false, Message = loginError });
            return ApiResult<LoginResultDto>.Failure(
                $"Cloud login failed with HTTP {(int)response.StatusCode} ({response.ReasonPhrase}).",
                "Cloud login failed");
        }
        catch (HttpRequestException ex)
        {
            var reason = ex.InnerException?.Message ?? ex.Message;
            return ApiResult<LoginResultDto>.Unavailable($"{_identity.ProductName} could not connect to {loginUri.Host}: {reason}", "Cloud login connection failed");
        }
        catch (TaskCanceledException)
        {
            return ApiResult<LoginResultDto>.Unavailable($"Connection to {loginUri.Host} timed out after 20 seconds. Check DNS, firewall, proxy and Internet access on this PC.", "Cloud login timed out");
        }
        catch (JsonException)
        {
            return ApiResult<LoginResultDto>.Failure($"{loginUri.Host} returned an invalid login response. Confirm that the configured address is the API site, not the Web site.", "Cloud login response invalid");
        }
    }

    /// <summary>
    /// Checks message, detail and title in that order and returns the first non-blank string;
    /// non-JSON bodies, non-object roots and missing fields yield empty.
    /// </summary>
    private static string ReadCloudLoginError(string content)
    {
        if (string.IsNullOrWhiteSpace(content)) return string.Empty;
        try
        {
            using var document = JsonDocument.Parse(content);
            var root = document.RootElement;
            if (root.ValueKind != JsonValueKind.Object) return string.Empty;
            foreach (var name in new[] { "message", "detail", "title" })
            {
                if (root.TryGetProperty(name, out var property)
                    && property.ValueKind == JsonValueKind.String
                    && !string.IsNullOrWhiteSpace(property.GetString()))
                    return property.GetString()!;
            }
        }
        catch (JsonException) { }
        return string.Empty;
    }

    /// <summary>
    /// Local state is cleared and the epoch advanced before the server call, so the device is
    /// signed out even if the server is unreachable.
    /// </summary>
    public async Task LogoutAsync()
    {
        _sessionEpoch++;
        var token = _sessionState.SessionToken;
        await ClearStoredSessionAsync();
        _sessionState.SessionToken = null;
        _sessionState.CurrentUser = null;
        _initialValidationCompleted = true;
        NotifyAuthChanged(null);
        SetSessionStatus("SignedOut", false, "Signed out.");
        try
        {
            // The server logout is best effort: WaitAsync bounds it to three seconds even if the
            // call ignores the token, and every exception is swallowed.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(3));
            if (!string.IsNullOrWhiteSpace(token))
                await _api.LogoutAsync(token, timeout.Token).WaitAsync(timeout.Token);
        }
        catch { }
    }

    /// <summary>
    /// Compared with GetCurrentUserAsync, this skips the cloud call when the profile reports the
    /// cloud unhealthy and goes straight to the offline check.
    /// </summary>
    public async Task RevalidateAsync(CancellationToken cancellationToken = default)
    {
        var epoch = _sessionEpoch;
        // A zero timeout returns false at once if another revalidation holds the gate.
        if (!await _revalidationGate.WaitAsync(0, cancellationToken)) return;
        try
        {
            var token = await GetSessionTokenAsync();
            // Falls back to the stored user when memory has none, such as before the first
            // GetCurrentUserAsync.
            var user = _sessionState.CurrentUser ?? await GetStoredUserAsync();
            if (epoch != _sessionEpoch) return;
            if (string.IsNullOrWhiteSpace(token) || user is null)
            {
                SetSessionStatus("SignedOut", false, "Sign in to continue."); return;
            }
            if (!_outletConnectivity.Profile.CloudApiHealthy)
            {
                if (!TryActivateOfflineSession(user, out var offlineMessage))
                    SetSessionStatus("SignedOut", false, offlineMessage ?? "Cloud is unavailable and offline access is not permitted on this device.");
                return;
            }
            SetSessionStatus("Revalidating", true, "Revalidating your session with GaldaNo Cloud...");
            var cloudResult = await ValidateCloudSessionAsync(token, cancellationToken);
            if (epoch != _sessionEpoch) return;
            if (cloudResult.IsSuccess && cloudResult.Data is { UserId: > 0 } liveUser)
            {
                await AcceptCloudValidationAsync(liveUser);
                return;
            }
            if (IsUnauthorized(cloudResult))
            {
                await InvalidateSessionAsync("Cloud rejected this session. Please sign in again.");
                return;
            }
            if (!TryActivateOfflineSession(user, out var cloudFailureMessage))
                SetSessionStatus("SignedOut", false, cloudFailureMessage ?? "Cloud revalidation failed and offline access is unavailable.");
        }
        finally { _revalidationGate.Release(); }
    }

    /// <summary>
    /// Validates a token by calling the cloud's current-user endpoint with it as a bearer header;
    /// results are Success, Failure or Unavailable, which callers treat differently.
    /// </summary>
    private async Task<ApiResult<AuthUserDto>> ValidateCloudSessionAsync(string token, CancellationToken cancellationToken = default)
    {
        if (!Uri.TryCreate(_outletConnectivity.Profile.CloudApiBaseUrl?.Trim(), UriKind.Absolute, out var configured))
            return ApiResult<AuthUserDto>.Unavailable("Cloud API address is invalid.", "Cloud unavailable");
        var cloudBase = new Uri(configured.ToString().EndsWith('/') ? configured.ToString() : configured + "/");
        var meUri = new Uri(cloudBase, "api/auth/me");
        try
        {
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
            client.DefaultRequestHeaders.UserAgent.ParseAdd(_identity.HttpProductToken + "/" + HybridReleaseVersion.Current);
            using var request = new HttpRequestMessage(HttpMethod.Get, meUri);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            using var response = await client.SendAsync(request, cancellationToken);
            // Both 401 and 403 are reported with the title that IsUnauthorized matches, so either
            // ends the session.
            if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden)
                return ApiResult<AuthUserDto>.Failure("401 Unauthorized", "Unauthorized");
            if (!response.IsSuccessStatusCode)
                return ApiResult<AuthUserDto>.Failure($"Cloud session validation returned HTTP {(int)response.StatusCode}.", "Cloud validation failed");
            var user = await response.Content.ReadFromJsonAsync<AuthUserDto>(cancellationToken);
            return user is null ? ApiResult<AuthUserDto>.Failure("Cloud returned an invalid user response.", "Cloud validation failed")
                                : ApiResult<AuthUserDto>.Success(user);
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            return ApiResult<AuthUserDto>.Unavailable("Cloud session validation timed out.", "Cloud unavailable");
        }
        catch (HttpRequestException ex)
        {
            return ApiResult<AuthUserDto>.Unavailable(ex.Message, "Cloud unavailable");
        }
        catch (JsonException)
        {
            return ApiResult<AuthUserDto>.Failure("Cloud returned an invalid user response.", "Cloud validation failed");
        }
    }

    /// <summary>
    /// Marks the user as cloud-verified: stores the user and the current time as last validation,
    /// then notifies, unless a login or logout ran during the save.
    /// </summary>
    private async Task AcceptCloudValidationAsync(AuthUserDto user, DateTime? tokenExpiresAt = null)
    {
        var epoch = _sessionEpoch;
        _sessionState.CurrentUser = user;
        await SaveStoredUserAsync(user);
        // A null expiry leaves the previously stored token expiry unchanged.
        await SaveValidationMetadataAsync(DateTime.UtcNow, tokenExpiresAt);
        if (epoch != _sessionEpoch) return;
        NotifyAuthChanged(user);
        SetSessionStatus("CloudAuthenticated", true, "Session verified by GaldaNo Cloud.");
    }

    /// <summary>
    /// Order matters: a missing or past offline expiry fails first, then a read replica gets
    /// read-only mode, then a ready and healthy local hub gets full offline mode.
    /// </summary>
    private bool TryActivateOfflineSession(AuthUserDto user, out string message)
    {
        var offlineExpiry = GetOfflineAccessExpiry();
        if (offlineExpiry is null)
        {
            message = "This device has no cloud-validated offline session. Connect to the Internet and sign in once.";
            return false;
        }
        if (DateTime.UtcNow >= offlineExpiry.Value)
        {
            // The expiry is shown in local time, e.g. a 14:00 UTC expiry prints in the device's
            // own zone.
            message = $"Offline access expired at {offlineExpiry.Value.ToLocalTime():dd MMM yyyy, hh:mm tt}. Connect to the Internet and sign in again.";
            return false;
        }

        _sessionState.CurrentUser = user;
        if (_outletConnectivity.Profile.IsReadOnlyReplica)
        {
            message = "Read Replica is offline. Cached data remains available, but new logins and all writes are disabled.";
            SetSessionStatus("ReplicaReadOnly", true, message, offlineExpiry);
            return true;
        }
        if (_outletConnectivity.Profile.LocalApiHealthy && _outletConnectivity.Profile.LocalOperationsReady)
        {
            message = "Primary Hub offline mode is active. Transactions remain local and will sync when Cloud returns.";
            SetSessionStatus("PrimaryOffline", true, message, offlineExpiry);
            return true;
        }
        message = "Neither GaldaNo Cloud nor a ready Primary Hub is available.";
        return false;
    }

    /// <summary>
    /// Example: validated at 10:00 UTC with token expiry 20:00 gives 20:00; with token expiry 12:00
    /// next day it gives 10:00 next day, the 24-hour cap.
    /// </summary>
    private DateTime? GetOfflineAccessExpiry()
    {
        var validatedAt = _sessionState.RememberedSession is not null
            ? _sessionState.LastValidatedAtUtc
            : ReadUtcPreference(LastValidatedKey);
        if (validatedAt is null) return null;
        var cacheExpiry = validatedAt.Value.Add(OfflineAccessWindow);
        var tokenExpiry = _sessionState.RememberedSession is not null
            ? _sessionState.TokenExpiresAtUtc
            : ReadUtcPreference(TokenExpiresKey);
        // An equal token expiry returns the cache expiry, which has the same value.
        return tokenExpiry is null || tokenExpiry.Value >= cacheExpiry ? cacheExpiry : tokenExpiry;
    }

    /// <summary>
    /// Missing or unparsable values return null; round-trip parsing keeps the stored UTC kind
    /// before the conversion.
    /// </summary>
    private static DateTime? ReadUtcPreference(string key)
    {
        var value = Preferences.Default.Get(key, string.Empty);
        return DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.RoundtripKind, out var parsed) ? parsed.ToUniversalTime() : null;
    }

    /// <summary>
    /// In store mode the values go to session state and the whole remembered session is saved;
    /// otherwise they are written as round-trip "O" strings to preferences.
    /// </summary>
    private async Task SaveValidationMetadataAsync(DateTime validatedAtUtc, DateTime? tokenExpiresAt)
    {
        if (_sessionState.RememberedSession is { } store)
        {
            var epoch = _sessionEpoch;
            _sessionState.LastValidatedAtUtc = validatedAtUtc.ToUniversalTime();
            // A null expiry keeps the earlier one in both modes.
            if (tokenExpiresAt is not null) _sessionState.TokenExpiresAtUtc = tokenExpiresAt.Value.ToUniversalTime();
            if (CurrentRememberedSession() is { } remembered)
            {
                try { await store.SaveAsync(remembered); }
                catch (Exception exception) { throw new InvalidOperationException("Couldn’t save sign-in securely. Turn off Keep me signed in to continue.", exception); }
                // With keep-signed-in off the cached copy stays empty, so stored reads return
                // nothing even though the store was called.
                if (epoch == _sessionEpoch) _nativeStored = KeepSignedIn ? remembered : null;
            }
            return;
        }
        Preferences.Default.Set(LastValidatedKey, validatedAtUtc.ToUniversalTime().ToString("O"));
        if (tokenExpiresAt is not null)
            Preferences.Default.Set(TokenExpiresKey, tokenExpiresAt.Value.ToUniversalTime().ToString("O"));
    }

    /// <summary>
    /// Clears storage and memory and reports the reason; unlike LogoutAsync it does not advance the
    /// epoch or call the server.
    /// </summary>
    private async Task InvalidateSessionAsync(string message)
    {
        await ClearStoredSessionAsync();
        _sessionState.SessionToken = null;
        _sessionState.CurrentUser = null;
        NotifyAuthChanged(null);
        SetSessionStatus("SignedOut", false, message);
    }

    /// <summary>
    /// Any of three signs counts: the exact title, or "401" or "Unauthorized" anywhere in the
    /// message, case-insensitively.
    /// </summary>
    private static bool IsUnauthorized<T>(ApiResult<T> result) =>
        string.Equals(result.ErrorTitle, "Unauthorized", StringComparison.OrdinalIgnoreCase)
        || (result.ErrorMessage?.Contains("401", StringComparison.OrdinalIgnoreCase) ?? false)
        || (result.ErrorMessage?.Contains("Unauthorized", StringComparison.OrdinalIgnoreCase) ?? false);

    /// <summary>
    /// The offline expiry is reset to null unless passed, and the status's last-validated time
    /// moves only on a cloud-authenticated status.
    /// </summary>
    private void SetSessionStatus(string mode, bool authenticated, string message, DateTime? offlineExpiresAt = null)
    {
        SessionStatus.Mode = mode;
        SessionStatus.IsAuthenticated = authenticated;
        SessionStatus.Message = message;
        SessionStatus.OfflineAccessExpiresAtUtc = offlineExpiresAt;
        if (mode == "CloudAuthenticated")
            SessionStatus.LastValidatedAtUtc = DateTime.UtcNow;
        SessionChanged?.Invoke();
    }

    /// <summary>
    /// In store mode a disabled keep-signed-in hides the token; otherwise secure storage is tried
    /// first, errors are ignored, and preferences serve as fallback.
    /// </summary>
    private async Task<string?> GetStoredTokenAsync()
    {
        if (_sessionState.RememberedSession is not null)
        {
            await EnsureNativeStorageAsync();
            return KeepSignedIn ? _nativeStored?.Token : null;
        }
        try
        {
            var secureToken = await SecureStorage.Default.GetAsync(TokenKey);
            if (!string.IsNullOrWhiteSpace(secureToken))
                return secureToken;
        }
        catch
        { }

        var token = Preferences.Default.Get(TokenKey, string.Empty);
        return string.IsNullOrWhiteSpace(token) ? null : token;
    }

    /// <summary>
    /// The id is created once and persisted, so every later login from this installation reports
    /// the same id.
    /// </summary>
    private static string GetOrCreateSessionDeviceId()
    {
        const string key = "galdano.outlet.device-id";
        var id = Preferences.Default.Get(key, string.Empty);
        if (!string.IsNullOrWhiteSpace(id)) return id;
        id = $"WIN-{Guid.NewGuid():N}";
        Preferences.Default.Set(key, id);
        return id;
    }

    /// <summary>
    /// Store mode only updates memory and marks storage loaded, so a later restore cannot replace
    /// this new token; the store itself is written by SaveValidationMetadataAsync.
    /// </summary>
    private async Task SaveStoredTokenAsync(string token)
    {
        if (_sessionState.RememberedSession is not null)
        {
            _nativeStorageLoaded = true;
            _sessionState.SessionToken = token;
            return;
        }
        try
        {
            await SecureStorage.Default.SetAsync(TokenKey, token);
            // A successful secure save removes any earlier plain-preference copy; if secure
            // storage throws, the token is kept in preferences instead.
            Preferences.Default.Remove(TokenKey);
        }
        catch
        {
            Preferences.Default.Set(TokenKey, token);
        }
    }

    /// <summary>
    /// Unreadable or corrupt cached JSON is treated as no user.
    /// </summary>
    private async Task<AuthUserDto?> GetStoredUserAsync()
    {
        if (_sessionState.RememberedSession is not null)
        {
            await EnsureNativeStorageAsync();
            return KeepSignedIn ? _nativeStored?.User : null;
        }
        try
        {
            var value = Preferences.Default.Get(UserKey, string.Empty);
            return string.IsNullOrWhiteSpace(value)
                ? null
                : JsonSerializer.Deserialize<AuthUserDto>(value, JsonOptions);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Store mode keeps the user only in memory until the next remembered-session save.
    /// </summary>
    private Task SaveStoredUserAsync(AuthUserDto user)
    {
        if (_sessionState.RememberedSession is not null)
        {
            _sessionState.CurrentUser = user;
            return Task.CompletedTask;
        }
        Preferences.Default.Set(UserKey, JsonSerializer.Serialize(user, JsonOptions));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Marking storage loaded after a clear keeps later reads from restoring anything back.
    /// </summary>
    private async Task ClearStoredSessionAsync()
    {
        if (_sessionState.RememberedSession is { } store)
        {
            await store.ClearAsync();
            _nativeStored = null;
            _nativeStorageLoaded = true;
            _sessionState.LastValidatedAtUtc = null;
            _sessionState.TokenExpiresAtUtc = null;
            _sessionState.LoginIdentifier = string.Empty;
            return;
        }
        SecureStorage.Default.Remove(TokenKey);
        Preferences.Default.Remove(TokenKey);
        Preferences.Default.Remove(UserKey);
        Preferences.Default.Remove(LastValidatedKey);
        Preferences.Default.Remove(TokenExpiresKey);
    }

    /// <summary>
    /// Other authentication state providers are not notified.
    /// </summary>
    private void NotifyAuthChanged(AuthUserDto? user)
    {
        if (_authProvider is HybridAuthenticationStateProvider provider)
            provider.NotifyUserChanged(user);
    }
}
