/*
 * Wraps API calls so callers get an ApiResult instead of exceptions, builds the POS API client
 * with the session token as a bearer header, and turns non-success responses into exceptions whose
 * message comes from the response body. The extension methods on Task<HttpClient> let a call chain
 * straight off CreateAuthorizedClientAsync without awaiting the client first. Errors flow one way:
 * EnsureSuccessOrThrowFriendlyAsync throws and ExecuteAsync catches and classifies.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace POS.Shared.Services;

/// <summary>
/// Shared plumbing of the API clients: the authorized "POS.Api" client, error bodies turned into
/// readable exceptions, and exceptions turned into ApiResult failures.
/// </summary>
public static class ApiClientHelper
{
    public static async Task<ApiResult<T>> ExecuteAsync<T>(Func<Task<T>> operation, string title)
    {
        try
        {
            return ApiResult<T>.Success(await operation());
        }
        catch (HttpRequestException ex) when (ex.HttpRequestError is HttpRequestError.ConnectionError
            or HttpRequestError.NameResolutionError or HttpRequestError.SecureConnectionError or HttpRequestError.ProxyTunnelError)
        {
            // Only connection-level errors count as unavailable; the exception from
            // EnsureSuccessOrThrowFriendlyAsync carries a status code but none of these errors, so
            // it falls to the last catch as a plain failure.
            return ApiResult<T>.Unavailable($"{title}: the POS API could not be reached. {ex.Message}", title);
        }
        catch (TaskCanceledException)
        {
            // Any TaskCanceledException, whether an HttpClient timeout or a cancelled token, is
            // reported as no answer in time.
            return ApiResult<T>.Unavailable($"{title}: the POS API did not answer in time.", title);
        }
        catch (Exception ex)
        {
            // Failure keeps the exception's own message, so the body text found by ReadError
            // reaches the user.
            return ApiResult<T>.Failure(ex.Message, title);
        }
    }

    public static async Task<HttpClient> CreateAuthorizedClientAsync(IHttpClientFactory factory, IClientAuthService authService)
    {
        var client = factory.CreatePosApiClient();
        var token = await authService.GetSessionTokenAsync();
        // With a blank token no Authorization header is set, and the request goes out without one.
        if (!string.IsNullOrWhiteSpace(token))
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    /// <summary>
    /// Throws an HttpRequestException carrying the status code and the body's message, detail or
    /// title (the first that is not blank), else the fallback.
    /// </summary>
    public static async Task EnsureSuccessOrThrowFriendlyAsync(HttpResponseMessage response, string? fallback = null)
    {
        if (response.IsSuccessStatusCode) return;
        var content = await response.Content.ReadAsStringAsync();
        var message = ReadError(content);
        if (string.IsNullOrWhiteSpace(message))
            message = fallback ?? $"The POS API returned HTTP {(int)response.StatusCode} ({response.StatusCode}).";
        throw new HttpRequestException(message, null, response.StatusCode);
    }

    private static string? ReadError(string content)
    {
        try
        {
            using var document = JsonDocument.Parse(content);
            // A body that is not a JSON object gives null, and text that is not JSON also gives
            // null through the catch below.
            if (document.RootElement.ValueKind != JsonValueKind.Object) return null;
            foreach (var name in new[] { "message", "detail", "title" })
            {
                // Property names must match case exactly; {"detail":"","title":"Bad"} yields "Bad"
                // because the blank detail is skipped.
                if (document.RootElement.TryGetProperty(name, out var value)
                    && value.ValueKind == JsonValueKind.String
                    && !string.IsNullOrWhiteSpace(value.GetString()))
                    return value.GetString();
            }
        }
        catch (JsonException) { }
        return null;
    }

    public static async Task<T?> GetFromJsonAsync<T>(this Task<HttpClient> client, string path, CancellationToken cancellationToken = default)
    {
        // The client is disposed once this call finishes.
        using var http = await client;
        using var response = await http.GetAsync(path, cancellationToken);
        await EnsureSuccessOrThrowFriendlyAsync(response);
        return await response.Content.ReadFromJsonAsync<T>(cancellationToken);
    }

    public static async Task<HttpResponseMessage> PostAsJsonAsync<T>(this Task<HttpClient> client, string path, T value, CancellationToken cancellationToken = default)
        => await (await client).PostAsJsonAsync(path, value, cancellationToken);

    public static async Task<HttpResponseMessage> PutAsJsonAsync<T>(this Task<HttpClient> client, string path, T value, CancellationToken cancellationToken = default)
        => await (await client).PutAsJsonAsync(path, value, cancellationToken);

    public static async Task<HttpResponseMessage> PostAsync(this Task<HttpClient> client, string path, HttpContent? content, CancellationToken cancellationToken = default)
        => await (await client).PostAsync(path, content, cancellationToken);
}
