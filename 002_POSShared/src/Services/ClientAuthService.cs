/*
 * Stores an opted-in remembered sign-in through caller-supplied delegates for the enabled flag, a
 * secure blob and an optional legacy source. Sessions are serialized as JSON with a
 * source-generated context. Every public operation runs under one semaphore, so restore, save,
 * toggle and clear never interleave. Restore returns a session only when the feature is enabled
 * and the session has a non-blank token and a user id above zero; in every other case it clears
 * storage and returns null.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using POS.Shared.Dtos;
using System.Threading;
using System;

namespace POS.Shared.Services;

/// <summary>
/// Snapshot persisted as JSON: the token, the signed-in user, optional validation and expiry times
/// in UTC, and the login identifier, which defaults to empty.
/// </summary>
public sealed record RememberedClientSession(
    string Token,
    AuthUserDto User,
    DateTime? LastValidatedAtUtc,
    DateTime? TokenExpiresAtUtc,
    string LoginIdentifier = "");

/// <summary>
/// Owns the consent state for the operator-approved long-lived sign-in.
/// The token lives in a secure storage blob; an upgraded install can migrate the
/// previous stored token into that blob once, then removes the old key.
/// </summary>
public sealed class ClientRememberedSessionStore
{
    private readonly Func<bool> _readEnabled;
    private readonly Action<bool> _writeEnabled;
    private readonly Func<Task<string?>> _readSecure;
    private readonly Func<string, Task> _writeSecure;
    private readonly Action _clearSecure;
    private readonly Func<Task<RememberedClientSession?>>? _readLegacy;
    private readonly Action? _clearLegacy;
    /// <summary>
    /// Admits one operation at a time. It is not re-entrant, so a method holding it must not call
    /// another public method of this class.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public ClientRememberedSessionStore(
        Func<bool> readEnabled,
        Action<bool> writeEnabled,
        Func<Task<string?>> readSecure,
        Func<string, Task> writeSecure,
        Action clearSecure,
        Func<Task<RememberedClientSession?>>? readLegacy = null,
        Action? clearLegacy = null)
    {
        _readEnabled = readEnabled;
        _writeEnabled = writeEnabled;
        _readSecure = readSecure;
        _writeSecure = writeSecure;
        _clearSecure = clearSecure;
        _readLegacy = readLegacy;
        _clearLegacy = clearLegacy;
    }

    public bool Enabled => _readEnabled();

    public async Task<RememberedClientSession?> RestoreAsync()
    {
        await _gate.WaitAsync();
        try
        {
            // When the feature is disabled, both stores are wiped so nothing survives an opt-out.
            if (!Enabled)
            {
                _clearSecure();
                _clearLegacy?.Invoke();
                return null;
            }

            var json = await _readSecure();
            if (!string.IsNullOrWhiteSpace(json))
            {
                try
                {
                    var session = JsonSerializer.Deserialize(json, ClientSessionJsonContext.Default.RememberedClientSession);
                    // A session is accepted only with a non-blank token and a positive user id;
                    // accepting it also clears the legacy key.
                    if (session is not null && !string.IsNullOrWhiteSpace(session.Token) &&
                        session.User is { UserId: > 0 })
                    {
                        _clearLegacy?.Invoke();
                        return session;
                    }
                }
                catch (JsonException)
                {
                    // Tampered or stale storage remains a signed-out install, never a guessed user.
                }
                // An invalid or unreadable blob is wiped rather than kept for a later attempt.
                _clearSecure();
                _clearLegacy?.Invoke();
                return null;
            }

            // Reached only when the secure blob is empty. A valid legacy session is copied into
            // the blob, and the legacy key is cleared either way, so migration runs at most once.
            var legacy = _readLegacy is null ? null : await _readLegacy();
            if (legacy is not null && !string.IsNullOrWhiteSpace(legacy.Token) &&
                legacy.User is { UserId: > 0 })
            {
                await _writeSecure(JsonSerializer.Serialize(legacy, ClientSessionJsonContext.Default.RememberedClientSession));
            }
            else
            {
                legacy = null;
            }
            _clearLegacy?.Invoke();
            return legacy;
        }
        finally { _gate.Release(); }
    }

    public async Task SaveAsync(RememberedClientSession session)
    {
        await _gate.WaitAsync();
        try
        {
            // Saving while the feature is disabled does nothing and reports no error.
            if (!Enabled) return;
            await _writeSecure(JsonSerializer.Serialize(session, ClientSessionJsonContext.Default.RememberedClientSession));
            _clearLegacy?.Invoke();
        }
        finally { _gate.Release(); }
    }

    public async Task SetEnabledAsync(bool enabled, RememberedClientSession? current)
    {
        await _gate.WaitAsync();
        try
        {
            if (!enabled)
            {
                _writeEnabled(false);
                _clearSecure();
                _clearLegacy?.Invoke();
                return;
            }
            // Enabling without a current session clears the blob, so an older stored session
            // cannot be restored.
            if (current is not null)
                await _writeSecure(JsonSerializer.Serialize(current, ClientSessionJsonContext.Default.RememberedClientSession));
            else
                _clearSecure();
            _clearLegacy?.Invoke();
            // The flag is set only after the blob has been written or cleared.
            _writeEnabled(true);
        }
        finally { _gate.Release(); }
    }

    /// <summary>
    /// Clears both stored sessions but leaves the enabled flag as it is.
    /// </summary>
    public async Task ClearAsync()
    {
        await _gate.WaitAsync();
        try
        {
            _clearSecure();
            _clearLegacy?.Invoke();
        }
        finally { _gate.Release(); }
    }
}
