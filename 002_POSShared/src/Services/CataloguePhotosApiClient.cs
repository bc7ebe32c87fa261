/*
 * Reads and writes product and category photos through the API and caches downloaded photos in
 * memory. GetAsync keys its cache by tenant, user type, user, item and expected hash, so a new
 * hash or a different user always misses. A lock guards the dictionary and a semaphore allows four
 * downloads at a time. SaveAsync returns the new image hash reported by the server, and
 * IsSupportedAsync checks whether the server reports photo capability version 1.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public sealed class CataloguePhotosApiClient
{
    private readonly IHttpClientFactory _factory;
    private readonly IClientAuthService _auth;
    /// <summary>
    /// Guards every read and write of _cache, a plain Dictionary shared by concurrent GetAsync
    /// calls.
    /// </summary>
    private readonly object _gate = new();
    private readonly Dictionary<string, CataloguePhotoDto> _cache = new();
    /// <summary>
    /// Allows at most four downloads in flight; the slot is released in finally, so a failed or
    /// cancelled download still frees it.
    /// </summary>
    private readonly SemaphoreSlim _downloads = new(4);

    public CataloguePhotosApiClient(IHttpClientFactory factory, IClientAuthService auth)
        => (_factory, _auth) = (factory, auth);

    public async Task<bool> IsSupportedAsync(CancellationToken ct = default)
    {
        var client = await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _auth);
        using var response = await client.GetAsync("api/products/photo-capabilities", ct);
        // A 404 counts as "not supported" instead of an error; other failures throw.
        if (response.StatusCode == HttpStatusCode.NotFound) return false;
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        var stream = await response.Content.ReadAsStreamAsync(ct);
        using var doc = await JsonDocument.ParseAsync(stream, cancellationToken: ct);
        // Only version exactly 1 counts. A missing property gives false, and a non-integer value
        // makes GetInt32 throw.
        return doc.RootElement.TryGetProperty("version", out var version) && version.GetInt32() == 1;
    }

    private static string Route(string kind, int id)
    {
        // Accepts only "products" or "categories" (case-sensitive) with a positive id. For
        // example, ("products", 12) becomes "api/products/12/photo".
        if ((kind != "products" && kind != "categories") || id <= 0)
            throw new ArgumentException("Choose a valid catalogue item.");
        return $"api/{kind}/{id}/photo";
    }

    public Task<ApiResult<CataloguePhotoDto?>> GetAsync(
        string kind,
        int id,
        string expectedHash,
        CancellationToken ct = default)
    {
        return ApiClientHelper.ExecuteAsync<CataloguePhotoDto?>(async () =>
        {
            var client = await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _auth);
            var user = await _auth.GetCurrentUserAsync()
                       ?? throw new UnauthorizedAccessException("Sign in to view catalogue photos.");
            var cacheKey = $"{user.ClientTenantId}:{user.UserType}:{user.UserId}:{kind}:{id}:{expectedHash}";
            lock (_gate)
                if (_cache.TryGetValue(cacheKey, out var hit)) return hit;
            await _downloads.WaitAsync(ct);
            try
            {
                // Checks again after the wait, because another call for the same key may have
                // finished the download while this one was queued.
                lock (_gate)
                    if (_cache.TryGetValue(cacheKey, out var hit)) return hit;
                using var response = await client.GetAsync(Route(kind, id), ct);
                // A 204 means the item has no photo. Null is returned and not cached, so the next
                // call asks the server again.
                if (response.StatusCode == HttpStatusCode.NoContent) return null;
                await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
                var photo = await response.Content.ReadFromJsonAsync<CataloguePhotoDto>(ct)
                            ?? throw new InvalidOperationException("The photo response is empty.");
                photo.VerifiedBytes();
                // A hash that differs from the one the caller expected throws, and nothing is
                // cached.
                if (!photo.Sha256.Equals(expectedHash, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("The photo changed. Refresh the catalogue.");
                // Checked before caching so that a call cancelled at this point stores nothing.
                ct.ThrowIfCancellationRequested();
                lock (_gate)
                {
                    // Caps the cache at 96 entries. When it is full, the key that enumeration
                    // yields first is removed, which is not necessarily the oldest or least-used
                    // entry.
                    if (_cache.Count >= 96) _cache.Remove(_cache.Keys.First());
                    _cache[cacheKey] = photo;
                }
                return photo;
            }
            finally { _downloads.Release(); }
        }, "Catalogue photo");
    }

    public Task<ApiResult<string?>> SaveAsync(
        string kind,
        int id,
        CataloguePhotoChangeDto request,
        CancellationToken ct = default)
    {
        return ApiClientHelper.ExecuteAsync<string?>(async () =>
        {
            var client = await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _auth);
            using var response = await client.PutAsJsonAsync(Route(kind, id), request, ct);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            var stream = await response.Content.ReadAsStreamAsync(ct);
            using var document = await JsonDocument.ParseAsync(stream, cancellationToken: ct);
            // Returns the new hash so callers can use it as the expectedHash for GetAsync, or null
            // when the response omits it.
            return document.RootElement.TryGetProperty("imageSha256", out var hash) ? hash.GetString() : null;
        }, "Catalogue photo");
    }
}
