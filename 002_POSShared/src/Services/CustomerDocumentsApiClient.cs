/*
 * Shareable customer document links are fetched, along with the public documents themselves, from
 * the customer-documents API. Invoice and repair links take two authorised calls. The first
 * resolves the numeric record id to a document token, and the second asks for a share URL for that
 * token. Order links skip the first step because the caller already holds the token. GetAsync
 * reads a document by token on a client with no Authorization header.
 */
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public sealed class CustomerDocumentsApiClient(
    IHttpClientFactory factory,
    IClientAuthService auth)
{
    public Task<ApiResult<string>> InvoiceLinkAsync(int id) => LinkAsync("invoice", id);
    public Task<ApiResult<string>> RepairLinkAsync(int id) => LinkAsync("repair", id);
    /// <summary>
    /// This call throws only when the response body deserialises to null.
    /// </summary>
    public Task<ApiResult<string>> OrderLinkAsync(Guid token) => ApiClientHelper.ExecuteAsync(async () =>
    {
        using var client = await ApiClientHelper.CreateAuthorizedClientAsync(factory, auth);
        using var response = await client.GetAsync($"api/customer-documents/share/order/{token:D}");
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        return (await response.Content.ReadFromJsonAsync<InvoiceLink>())?.Url
            ?? throw new InvalidOperationException("Customer link is unavailable.");
    }, "Customer order link");

    /// <summary>
    /// kind is inserted into both URL paths as given, so it must be a path segment the API
    /// recognises, such as "invoice" or "repair".
    /// </summary>
    private Task<ApiResult<string>> LinkAsync(string kind, int id) => ApiClientHelper.ExecuteAsync(async () =>
    {
        using var client = await ApiClientHelper.CreateAuthorizedClientAsync(factory, auth);
        using var identityResponse = await client.GetAsync($"api/customer-documents/identity/{kind}/{id}");
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(identityResponse);
        var identity = await identityResponse.Content.ReadFromJsonAsync<DocumentIdentity>()
            ?? throw new InvalidOperationException("Customer document identity is unavailable.");
        // An empty Guid token is treated like a missing identity, so no share request is made for
        // it.
        if (identity.Token == Guid.Empty) throw new InvalidOperationException("Customer document identity is unavailable.");
        using var response = await client.GetAsync($"api/customer-documents/share/{kind}/{identity.Token:D}");
        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
        var link = await response.Content.ReadFromJsonAsync<InvoiceLink>();
        // A missing, empty or whitespace URL throws, so callers never receive a blank link as a
        // result.
        return string.IsNullOrWhiteSpace(link?.Url)
            ? throw new InvalidOperationException("Customer link is unavailable.") : link.Url;
    }, "Customer document link");
    public Task<ApiResult<CustomerDocumentDto?>> GetAsync(string kind, Guid token) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            using var client = ServiceCollectionExtensions.CreatePosApiClient(factory);
            // The Authorization header is cleared so the document is requested with no caller
            // credentials attached.
            client.DefaultRequestHeaders.Authorization = null;
            using var response = await client.GetAsync($"api/customer-documents/{kind}/{token:D}");
            // A 404 becomes a null result instead of an error, letting callers tell an unknown
            // token apart from a failed request.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound) return null;
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<CustomerDocumentDto>();
        }, "Customer document");

    private sealed class InvoiceLink { public string Url { get; set; } = ""; }
    private sealed class DocumentIdentity { public Guid Token { get; set; } }
}
