/*
 * Calls the custom order endpoints of the POS API and returns every outcome as an ApiResult, so
 * failures arrive as messages rather than exceptions. Signed-in calls build a fresh client with
 * the session token for each call, under api/custom-orders/outlets/{outletId}; order actions post
 * a request whose OrderId goes into the path and read back the updated order. Anonymous calls for
 * the booking page and the customer page use a client with its Authorization header cleared and
 * are addressed by a channel or token Guid. Reads that return no body fail, except the order list,
 * which becomes empty.
 */
using System.Net.Http.Json;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>
/// Custom cake orders: the studio's settings, orders, report and order actions for one outlet
/// (signed in), and the public booking and customer pages (anonymous, by channel or order token).
/// </summary>
public class CustomOrdersApiClient
{
    private const string CustomOrdersApiPath = "api/custom-orders";

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IClientAuthService _authService;

    public CustomOrdersApiClient(IHttpClientFactory httpClientFactory, IClientAuthService authService)
    {
        _httpClientFactory = httpClientFactory;
        _authService = authService;
    }

    /// <summary>
    /// OutletPath(12) gives "api/custom-orders/outlets/12", and every signed-in path starts from
    /// it.
    /// </summary>
    private static string OutletPath(int outletId) => $"{CustomOrdersApiPath}/outlets/{outletId}";

    /// <summary>
    /// The settings and the intake catalogue return the same CustomOrderSettings type from two
    /// endpoints.
    /// </summary>
    public Task<ApiResult<CustomOrderSettings>> SettingsAsync(int outletId)
        => GetAsync<CustomOrderSettings>($"{OutletPath(outletId)}/settings", "Custom order settings");

    /// <summary>The flavours, sizes and prices staff need to take an order, without the settings rights.</summary>
    public Task<ApiResult<CustomOrderSettings>> IntakeCatalogueAsync(int outletId)
        => GetAsync<CustomOrderSettings>($"{OutletPath(outletId)}/intake-catalogue", "Cake catalogue");

    public Task<ApiResult<CustomOrderSettings>> SaveSettingsAsync(int outletId, CustomOrderSettings settings)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            // Sends the settings with PUT and expects them back; an empty reply throws, and
            // ExecuteAsync reports that as a failure with its message.
            using var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PutAsJsonAsync($"{OutletPath(outletId)}/settings", settings);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<CustomOrderSettings>()
                ?? throw new InvalidOperationException("Settings were saved, but the API did not return them.");
        }, "Custom order settings");

    /// <summary>
    /// A null list body becomes an empty list, unlike GetAsync, which fails on null.
    /// </summary>
    public Task<ApiResult<List<CustomOrderSummary>>> ListAsync(int outletId)
        => ApiClientHelper.ExecuteAsync(async () =>
            await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .GetFromJsonAsync<List<CustomOrderSummary>>($"{OutletPath(outletId)}/orders")
            ?? new List<CustomOrderSummary>(), "Custom orders");

    /// <summary>
    /// Dates go out in round-trip "O" form, escaped so colons and a plus sign survive the query
    /// string; they are sent as given and not converted to UTC, so callers must pass UTC values.
    /// </summary>
    public Task<ApiResult<CustomOrderReport>> ReportAsync(int outletId, DateTime fromUtc, DateTime toUtc)
        => GetAsync<CustomOrderReport>(
            $"{OutletPath(outletId)}/report?fromUtc={Uri.EscapeDataString(fromUtc.ToString("O"))}&toUtc={Uri.EscapeDataString(toUtc.ToString("O"))}",
            "Custom order report");

    /// <summary>The outlet's stored order photos and those its retention policy lets cleanup remove.</summary>
    public Task<ApiResult<CustomOrderStoragePreview>> StoragePreviewAsync(int outletId)
        => GetAsync<CustomOrderStoragePreview>($"{OutletPath(outletId)}/storage", "Photo storage");

    /// <summary>Removes the photos the retention policy makes eligible; answers the storage afterwards.</summary>
    public Task<ApiResult<CustomOrderStoragePreview>> CleanupPhotosAsync(int outletId)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            // POST with no body; the path alone names the cleanup.
            using var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PostAsync($"{OutletPath(outletId)}/storage/cleanup", null);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<CustomOrderStoragePreview>()
                ?? throw new InvalidOperationException("Photo storage: the API returned nothing.");
        }, "Photo storage");

    /// <summary>
    /// The :D format writes the Guid as 32 hex digits in hyphenated groups.
    /// </summary>
    public Task<ApiResult<CustomOrderDetail>> DetailsAsync(int outletId, Guid orderId)
        => GetAsync<CustomOrderDetail>($"{OutletPath(outletId)}/orders/{orderId:D}", "Custom order");

    public Task<ApiResult<POS.Shared.Entities.CustomOrder>> CreateAsync(int outletId, CustomOrderCreateRequest request)
        => PostAsync($"{OutletPath(outletId)}/orders", request, "Custom order");

    /// <summary>
    /// Each order action takes the order id from request.OrderId and the outlet from the argument,
    /// so OrderId must be set before the call.
    /// </summary>
    public Task<ApiResult<POS.Shared.Entities.CustomOrder>> QuoteAsync(int outletId, CustomOrderQuoteRequest request)
        => PostAsync($"{OutletPath(outletId)}/orders/{request.OrderId:D}/quote", request, "Quote");

    /// <summary>
    /// Accept and transition send the same request type to different endpoints.
    /// </summary>
    public Task<ApiResult<POS.Shared.Entities.CustomOrder>> AcceptAsync(int outletId, CustomOrderTransitionRequest request)
        => PostAsync($"{OutletPath(outletId)}/orders/{request.OrderId:D}/accept", request, "Acceptance");

    public Task<ApiResult<POS.Shared.Entities.CustomOrder>> TransitionAsync(int outletId, CustomOrderTransitionRequest request)
        => PostAsync($"{OutletPath(outletId)}/orders/{request.OrderId:D}/transition", request, "Order status");

    public Task<ApiResult<POS.Shared.Entities.CustomOrder>> PaymentAsync(int outletId, CustomOrderPaymentRequest request)
        => PostAsync($"{OutletPath(outletId)}/orders/{request.OrderId:D}/payments", request, "Payment");

    public Task<ApiResult<POS.Shared.Entities.CustomOrder>> ProofAsync(int outletId, CustomOrderProofRequest request)
        => PostAsync($"{OutletPath(outletId)}/orders/{request.OrderId:D}/proofs", request, "Design proof");

    public Task<ApiResult<POS.Shared.Entities.CustomOrder>> DeliveryAsync(int outletId, CustomOrderDeliveryRequest request)
        => PostAsync($"{OutletPath(outletId)}/orders/{request.OrderId:D}/delivery", request, "Delivery");

    public Task<ApiResult<POS.Shared.Entities.CustomOrder>> CompleteAsync(int outletId, CustomOrderCompleteRequest request)
        => PostAsync($"{OutletPath(outletId)}/orders/{request.OrderId:D}/complete", request, "Handover");

    // --- Anonymous: the public booking page and the customer's private order page -------------

    public Task<ApiResult<CustomOrderBookingProfile>> BookingProfileAsync(Guid channel)
        => PublicGetAsync<CustomOrderBookingProfile>($"{CustomOrdersApiPath}/booking/{channel:D}", "Cake booking");

    /// <summary>
    /// Answers true once the server accepts the booking; the response body is not read.
    /// </summary>
    public Task<ApiResult<bool>> SubmitPublicAsync(Guid channel, CustomOrderPublicRequest request)
        => PublicPostAsync($"{CustomOrdersApiPath}/booking/{channel:D}", request, "Cake booking");

    /// <summary>
    /// The customer's order page is addressed only by its token Guid, with no outlet in the path.
    /// </summary>
    public Task<ApiResult<CustomOrderCustomerView>> CustomerViewAsync(Guid token)
        => PublicGetAsync<CustomOrderCustomerView>($"{CustomOrdersApiPath}/customer/{token:D}", "Custom order");

    public Task<ApiResult<bool>> CustomerActionAsync(Guid token, CustomOrderCustomerAction action)
        => PublicPostAsync($"{CustomOrdersApiPath}/customer/{token:D}", action, "Custom order response");

    private HttpClient PublicClient()
    {
        var client = ServiceCollectionExtensions.CreatePosApiClient(_httpClientFactory);
        // Setting Authorization to null means no bearer header goes out, even if the client's
        // defaults carry one.
        client.DefaultRequestHeaders.Authorization = null;
        return client;
    }

    /// <summary>An anonymous read; a refusal carries the API's message.</summary>
    private Task<ApiResult<T>> PublicGetAsync<T>(string path, string title)
        => ApiClientHelper.ExecuteAsync(async () =>
            await Task.FromResult(PublicClient()).GetFromJsonAsync<T>(path)
            ?? throw new InvalidOperationException($"{title}: the API returned nothing."), title);

    /// <summary>
    /// Shared by both anonymous posts: it checks the status, ignores the body and answers true.
    /// </summary>
    private Task<ApiResult<bool>> PublicPostAsync<T>(string path, T body, string title)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            using var client = PublicClient();
            using var response = await client.PostAsJsonAsync(path, body);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return true;
        }, title);

    /// <summary>
    /// A null body, such as the JSON literal null, throws, so the ApiResult becomes a failure
    /// titled with the call's name.
    /// </summary>
    private Task<ApiResult<T>> GetAsync<T>(string path, string title)
        => ApiClientHelper.ExecuteAsync(async () =>
            await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService).GetFromJsonAsync<T>(path)
            ?? throw new InvalidOperationException($"{title}: the API returned nothing."), title);

    /// <summary>
    /// The status is checked before the body is read, so a refusal shows the API's message rather
    /// than a parse error.
    /// </summary>
    private Task<ApiResult<POS.Shared.Entities.CustomOrder>> PostAsync<T>(string path, T body, string title)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            using var response = await ApiClientHelper.CreateAuthorizedClientAsync(_httpClientFactory, _authService)
                .PostAsJsonAsync(path, body);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            // Every order action expects the updated order in the reply, and an empty body is a
            // failure.
            return await response.Content.ReadFromJsonAsync<POS.Shared.Entities.CustomOrder>()
                ?? throw new InvalidOperationException($"{title}: the API did not return the order.");
        }, title);
}
