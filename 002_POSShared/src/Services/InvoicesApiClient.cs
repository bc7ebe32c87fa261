/*
 * Sends invoice, payment, quote, report and lookup requests to the invoices API with an authorized
 * HTTP client, wrapping each call in ApiClientHelper.ExecuteAsync so results come back as
 * ApiResult values. Invoice creation and payment collection go through SendBillingCommandAsync,
 * which saves the command in a per-user store before posting and removes it once the server
 * answers. A command left in the store can be resent later with RetryPendingBillingAsync, but only
 * to the same API authority it was first stamped with. A semaphore lets one billing send run at a
 * time, and PendingCommandChanged tells listeners when that send starts and ends.
 */
using System.Net;
using POS.Shared.Dtos;
using POS.Shared.Enums;
using System.Net.Http.Json;

namespace POS.Shared.Services;

/// <summary>
/// Client-side API service for invoice operations.
/// </summary>
public class InvoicesApiClient(
    IHttpClientFactory factory,
    IClientAuthService auth,
    IBillingCommandStore store,
    IOutletConnectivityService? connection = null)
{
    private readonly IHttpClientFactory httpClientFactory = factory;
    private readonly IClientAuthService authService = auth;
    private readonly IBillingCommandStore commandStore = store;
    private readonly IOutletConnectivityService? connectivity = connection;

    /// <summary>
    /// Overload for browser hosts that builds a BrowserBillingCommandStore on the JS runtime as the
    /// command store.
    /// </summary>
    public InvoicesApiClient(
        IHttpClientFactory httpClientFactory,
        IClientAuthService authService,
        Microsoft.JSInterop.IJSRuntime jsRuntime,
        IOutletConnectivityService? connectivity = null)
        : this(httpClientFactory, authService,
            new BrowserBillingCommandStore(jsRuntime), connectivity) { }

    /// <summary>
    /// Single-slot gate that serializes SendBillingCommandAsync calls on this instance, so only one
    /// stored command is read, sent and cleared at a time.
    /// </summary>
    private readonly SemaphoreSlim commandGate = new(1, 1);

    public event Action? PendingCommandChanged;

    /// <summary>
    /// Quotes are only previews, so they skip the command store and the gate and post straight to
    /// the quote endpoint.
    /// </summary>
    public Task<ApiResult<CounterCheckoutQuote>> QuoteCounterCheckoutAsync(
        CounterCheckoutQuoteRequest request,
        CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            using var response = await ApiClientHelper.CreateAuthorizedClientAsync(
                httpClientFactory, authService).PostAsJsonAsync(
                    "api/invoices/counter-checkout-quote",
                    request,
                    cancellationToken);
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
            return await response.Content.ReadFromJsonAsync<
                CounterCheckoutQuote>(cancellationToken);
        }, "Checkout quote");

    /// <summary>
    /// True only between the stored command being saved and the send finishing, whether it
    /// succeeded or failed.
    /// </summary>
    public bool IsSendingCommand { get; private set; }

    /// <summary>
    /// Holds the id of a command the server rejected with 400 or 422 and that was then dropped from
    /// the store; each new send clears it first.
    /// </summary>
    public Guid? LastRolledBackCommandId { get; private set; }

    /// <summary>
    /// Builds the store key from tenant, user type and user id, so tenant 5 and user 12 give
    /// "5:&lt;type&gt;:12" and users on a shared device keep separate pending commands.
    /// </summary>
    private async Task<string> RecoveryScopeAsync()
    {
        var user = await authService.GetCurrentUserAsync()
            ?? throw new UnauthorizedAccessException(
                "Sign in to recover billing requests.");
        return $"{user.ClientTenantId}:{user.UserType}:{user.UserId}";
    }

    public async Task<PendingBillingCommand?> GetPendingBillingAsync()
    {
        // Returns null when signed out instead of letting RecoveryScopeAsync throw.
        if (await authService.GetCurrentUserAsync() is null) return null;
        return await commandStore.ReadAsync(await RecoveryScopeAsync());
    }

    public Task<ApiResult<InvoiceDetailDto>> RetryPendingBillingAsync(
        CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            var pending = await GetPendingBillingAsync()
                ?? throw new InvalidOperationException(
                    "There is no billing request awaiting confirmation.");
            // Passing true marks this as a recovery, so the stored command is resent as saved and
            // is never compared with new input.
            return await SendBillingCommandAsync(pending, true, cancellationToken);
        }, "Billing recovery");

    private static string Contents(PendingBillingCommand command)
    {
        // Invoices leave out CommandId and InvoiceDate, and payments leave out CommandId, so a
        // resubmitted identical bill with a fresh id or timestamp still matches the saved one.
        var body = command.Invoice is not null
            ? BillingRequestFingerprint.CanonicalJson(command.Invoice, "CommandId", "InvoiceDate")
            : BillingRequestFingerprint.CanonicalJson(command.Payment!, "CommandId");
        // The InvoiceId prefix makes the same payment body aimed at two different invoices compare
        // as different.
        return $"{command.InvoiceId}:{body}";
    }

    private async Task<InvoiceDetailDto> SendBillingCommandAsync(
        PendingBillingCommand command,
        bool recovery,
        CancellationToken ct)
    {
        // The wait sits before the try, so a cancelled wait never reaches the finally block that
        // releases the gate.
        await commandGate.WaitAsync(ct);
        try
        {
            LastRolledBackCommandId = null;

            string scope = await RecoveryScopeAsync();
            var existing = await commandStore.ReadAsync(scope);
            if (existing is not null)
            {
                // A new submission that differs from the stored one is refused until the stored
                // one is resolved. A matching one is replaced by the stored command, so the send
                // reuses the original command id.
                if (!recovery && Contents(existing) != Contents(command))
                {
                    throw new POS.Shared.Exceptions.BusinessRuleException(
                        "A previous bill or payment is awaiting confirmation. Use Retry saved request before submitting another bill.");
                }
                command = existing;
            }
            else if (recovery)
            {
                // A recovery with nothing stored means an earlier send already cleared the
                // command.
                throw new InvalidOperationException(
                    "This billing request was already resolved.");
            }

            using var client = await ApiClientHelper.CreateAuthorizedClientAsync(
                httpClientFactory, authService);

            // The connectivity service's active address takes precedence over the client's base
            // address, and a trailing slash is trimmed so both forms compare equal.
            var authority = connectivity?.GetActiveApiBaseAddress()?
                .AbsoluteUri.TrimEnd('/') ?? client.BaseAddress?.AbsoluteUri.TrimEnd('/')
                ?? throw new InvalidOperationException(
                    "The billing endpoint is not configured.");
            // A command stamped with another authority can't be sent here, so a retry reaches only
            // the endpoint that may already have recorded it.
            if (!string.IsNullOrEmpty(command.Authority)
                && command.Authority != authority)
            {
                throw new POS.Shared.Exceptions.BusinessRuleException(
                    "Reconnect to the original outlet endpoint to recover this saved billing request.");
            }
            command.Authority = authority;
            // Sends the authority the client expects alongside the command.
            client.DefaultRequestHeaders.Add(
                "X-GaldaNo-Expected-Authority", authority);
            // Saving before the post means a dropped connection or a closed page still leaves the
            // command available to Retry saved request.
            await commandStore.SaveAsync(scope, command);

            IsSendingCommand = true;
            PendingCommandChanged?.Invoke();
            using var response = command.Invoice is not null
                ? await client.PostAsJsonAsync(
                    "api/invoices", command.Invoice, ct)
                : await client.PostAsJsonAsync(
                    $"api/invoices/{command.InvoiceId}/payments",
                    command.Payment, ct);

            // Only 400 and 422 count as definite rejections. The command is dropped and its id
            // recorded, and the next line still throws the friendly error. Other failures keep the
            // command for retry.
            if (response.StatusCode is HttpStatusCode.BadRequest
                or HttpStatusCode.UnprocessableEntity)
            {
                await commandStore.RemoveAsync(scope, command.Id);
                LastRolledBackCommandId = command.Id;
            }
            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);

            var invoice = await response.Content
                .ReadFromJsonAsync<InvoiceDetailDto>(ct);
            // An unreadable body keeps the stored command, so a retry can fetch the result.
            if (invoice is null)
            {
                throw new InvalidOperationException(
                    "The billing response was incomplete. Retry the saved request to recover its result.");
            }
            // The command is removed only after a complete invoice is read.
            await commandStore.RemoveAsync(scope, command.Id);
            return invoice;
        }
        catch (Microsoft.JSInterop.JSException exception)
        {
            // A JS interop failure raised in this block is rethrown with a message pointing at
            // browser storage.
            throw new InvalidOperationException(
                "Billing recovery storage is unavailable on this device. Restore browser storage and retry.",
                exception);
        }
        finally
        {
            // Clearing the flag before releasing the gate and then notifying means listeners see
            // IsSendingCommand already false.
            IsSendingCommand = false;
            commandGate.Release();
            PendingCommandChanged?.Invoke();
        }
    }

    /// <summary>
    /// Gets all invoices.
    /// </summary>
    public Task<ApiResult<List<InvoiceListDto>>> GetAllAsync(
        CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            // A null body becomes an empty list, so callers never get a null list on success.
            return await ApiClientHelper.CreateAuthorizedClientAsync(httpClientFactory, authService)
                       .GetFromJsonAsync<List<InvoiceListDto>>("api/invoices", cancellationToken)
                   ?? [];
        }, "Invoices");

    public Task<ApiResult<List<InvoiceListDto>>> GetByShiftAsync(
        int shiftId,
        CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            return await ApiClientHelper.CreateAuthorizedClientAsync(httpClientFactory, authService)
                       .GetFromJsonAsync<List<InvoiceListDto>>(
                           $"api/invoices/shift/{shiftId}",
                           cancellationToken)
                   ?? [];
        }, "Shift invoices");

    /// <summary>
    /// Gets a single invoice by id.
    /// </summary>
    public Task<ApiResult<InvoiceDetailDto?>> GetByIdAsync(
        int id, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            // There is no fallback here, so a null body yields a null invoice.
            return await ApiClientHelper.CreateAuthorizedClientAsync(httpClientFactory, authService)
                .GetFromJsonAsync<InvoiceDetailDto>(
                    $"api/invoices/{id}", cancellationToken);
        }, "Invoice detail");

    public Task<ApiResult<SalesReportDto>> GetSalesReportAsync(
        SalesReportRequestDto request,
        CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            // Falls back to an empty report when the body is null, and likewise for the profit and
            // loss report.
            return await ApiClientHelper.CreateAuthorizedClientAsync(httpClientFactory, authService)
                       .GetFromJsonAsync<SalesReportDto>(
                           "api/invoices/reports/sales?" + BuildReportQuery(request),
                           cancellationToken)
                   ?? new SalesReportDto();
        }, "Sales report");

    public Task<ApiResult<ProfitLossReportDto>> GetProfitLossReportAsync(
        SalesReportRequestDto request,
        CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            return await ApiClientHelper.CreateAuthorizedClientAsync(httpClientFactory, authService)
                       .GetFromJsonAsync<ProfitLossReportDto>(
                           "api/invoices/reports/profit-loss?" + BuildReportQuery(request),
                           cancellationToken)
                   ?? new ProfitLossReportDto();
        }, "Profit loss report");

    /// <summary>
    /// Creates a new invoice from a local order.
    /// </summary>
    public Task<ApiResult<InvoiceDetailDto?>> CreateAsync(
        CreateInvoiceDto request, CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(() => SendBillingCommandAsync(
            new PendingBillingCommand { Id = request.CommandId, Invoice = request },
            false,
            cancellationToken), "Invoice creation");

    /// <summary>
    /// Reports tenant invoice/order accounting readiness before a sale.
    /// </summary>
    public Task<ApiResult<InvoiceAccountingReadinessDto>> GetAccountingReadinessAsync(
        int outletId,
        DateTime invoiceDate,
        IEnumerable<PaymentMethod> paymentMethods,
        CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(async () =>
        {
            // The date goes in round-trip "O" format and is escaped, and the payment methods
            // fragment adds its own leading ampersand or nothing at all.
            return await ApiClientHelper.CreateAuthorizedClientAsync(httpClientFactory, authService)
                       .GetFromJsonAsync<InvoiceAccountingReadinessDto>(
                           $"api/invoices/accounting-readiness?outletId={outletId}&invoiceDate={Uri.EscapeDataString(invoiceDate.ToString("O"))}{BuildPaymentMethodsQuery(paymentMethods)}",
                           cancellationToken)
                   ?? new InvoiceAccountingReadinessDto();
        }, "Invoice accounting readiness");

    private static string BuildPaymentMethodsQuery(IEnumerable<PaymentMethod> paymentMethods)
    {
        // Duplicates are removed before joining, so methods A, B and A give "A,B", and the comma
        // is later escaped to %2C.
        var value = string.Join(
            ',',
            paymentMethods.Distinct());
        // An empty sequence joins to an empty string, so the parameter is left out entirely.
        return string.IsNullOrWhiteSpace(value)
            ? string.Empty
            : "&paymentMethods=" + Uri.EscapeDataString(value);
    }

    /// <summary>
    /// Records a payment collection on an existing invoice.
    /// </summary>
    public Task<ApiResult<InvoiceDetailDto?>> CollectPaymentAsync(
        int invoiceId,
        CollectInvoicePaymentDto request,
        CancellationToken cancellationToken = default) =>
        ApiClientHelper.ExecuteAsync(() => SendBillingCommandAsync(
            new PendingBillingCommand
            {
                Id = request.CommandId,
                InvoiceId = invoiceId,
                Payment = request
            },
            false,
            cancellationToken), "Invoice settlement");

    private static string BuildReportQuery(SalesReportRequestDto request)
    {
        // Period is always sent and the other parameters only when set. For example, period
        // "daily" with outlet 3 and no dates gives "period=daily&outletId=3".
        var parameters = new List<string>
        {
            "period=" + Uri.EscapeDataString(request.Period)
        };

        if (request.FromDate is not null)
            parameters.Add("fromDate=" + Uri.EscapeDataString(request.FromDate.Value.ToString("O")));

        if (request.ToDate is not null)
            parameters.Add("toDate=" + Uri.EscapeDataString(request.ToDate.Value.ToString("O")));

        // The pattern is false for null and for zero or negative ids, so those send no outlet
        // filter.
        if (request.OutletId is > 0)
            parameters.Add($"outletId={request.OutletId.Value}");

        return string.Join("&", parameters);
    }
}
