/*
 * Sends jobsheet reads and writes to the outlet API, and makes each write command recoverable by
 * saving it before it is sent and removing it only after the response has been checked. Writes
 * built by NewCommand go through SendSavedAsync. It holds commandGate and reads the single pending
 * command for the signed-in user's scope, from either IJobsheetCommandStore or the
 * billing-recovery.js browser module. It then pins that command to the endpoint it was first sent
 * to, saves it, sends it, and removes it after a checked success. While a command stays saved, a
 * different write is refused until RetryPendingAsync replays it or ConfirmPendingAsync finds that
 * the server already holds a saved new jobsheet. Reads, settings, deletes and fault definitions go
 * straight to the API.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using POS.Shared.Dtos;
using POS.Shared.Exceptions;

namespace POS.Shared.Services
{
    public class JobsheetsApiClient
    {
        /// <summary>
        /// One-slot semaphore that serializes SendSavedAsync and ConfirmPendingAsync, so only one
        /// of them reads, saves or removes the pending command at a time. It is not re-entrant:
        /// code that holds it must not call either method.
        /// </summary>
        private readonly SemaphoreSlim commandGate = new(1, 1);
        private IHttpClientFactory _factory;
        private IClientAuthService _authService;
        private IJSRuntime _jsRuntime;
        /// <summary>
        /// Optional. When null, the authority falls back to the HTTP client's BaseAddress and
        /// GetAuthorityKey returns the URL itself.
        /// </summary>
        private IOutletConnectivityService? _connectivity;
        /// <summary>
        /// When set, it replaces the billing-recovery.js browser module for every read, save and
        /// remove, and the JS runtime is never touched.
        /// </summary>
        private IJobsheetCommandStore? _commandStore;

        /// <summary>
        /// Raised once SendSavedAsync has saved a command, and again on each exit of SendSavedAsync
        /// after the gate is held. ConfirmPendingAsync raises it only after it has removed a
        /// command.
        /// </summary>
        public event Action? PendingCommandChanged;
        public bool IsSendingCommand { get; private set; }

        /// <summary>
        /// Serializes the request and takes the command Id from its "OperationId" property.
        /// GetProperty throws KeyNotFoundException if the serialized request lacks that exact
        /// property name, and GetGuid throws if the value is not a GUID. Authority is left unset,
        /// so the first SendSavedAsync stamps it.
        /// </summary>
        private static PendingJobsheetCommand NewCommand(
            string path,
            string method,
            object request)
        {
            JsonElement element = JsonSerializer.SerializeToElement(request);
            return new PendingJobsheetCommand
            {
                Id = element.GetProperty("OperationId").GetGuid(),
                Path = path,
                Method = method,
                Request = element
            };
        }

        /// <summary>
        /// Builds the key under which a user's pending command is stored, so each tenant, user type
        /// and user has its own slot. For example, tenant 7, type Staff and user 42 give
        /// "jobsheet:7:Staff:42". Throws when nobody is signed in.
        /// </summary>
        private async Task<string> RecoveryScopeAsync()
        {
            AuthUserDto user = await _authService.GetCurrentUserAsync()
                ?? throw new UnauthorizedAccessException(
                    "Sign in to recover the jobsheet request.");
            return $"jobsheet:{user.ClientTenantId}:{user.UserType}:{user.UserId}";
        }

        public async Task<PendingJobsheetCommand?> GetPendingAsync()
        {
            // Returns null when signed out, instead of letting RecoveryScopeAsync throw. This read
            // does not take commandGate.
            if (await _authService.GetCurrentUserAsync() == null)
                return null;

            if (_commandStore != null)
                return await _commandStore.ReadAsync(await RecoveryScopeAsync());

            // The module is imported for this one read and disposed by await using on return.
            await using IJSObjectReference module = await BrowserRuntime.InvokeAsync<IJSObjectReference>(
                "import", "./_content/POS.Shared/billing-recovery.js");
            string scope = await RecoveryScopeAsync();
            return await module.InvokeAsync<PendingJobsheetCommand?>("read", scope);
        }

        /// <summary>
        /// Replays whatever command is saved, with recovery set to true, so SendSavedAsync skips
        /// the same-command check and sends the stored request with its stored OperationId.
        /// </summary>
        public Task<ApiResult<bool>> RetryPendingAsync(
            CancellationToken ct = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                // Read outside the gate only to fail early. SendSavedAsync reads the store again
                // under the gate, and throws "already resolved" if the command has gone in
                // between.
                PendingJobsheetCommand? command = await GetPendingAsync();
                await SendSavedAsync(
                    command ?? throw new InvalidOperationException(
                        "No jobsheet request is awaiting confirmation."),
                    recovery: true,
                    ct);
                return true;
            },
                "Jobsheet recovery");

        /// <summary>
        /// Asks the server whether a saved new-jobsheet POST was already stored, without sending it
        /// again. It returns false when nothing is saved, when the saved command is some other
        /// kind, or when the server answers 404, and in each of those cases the saved command is
        /// left in place. It returns true only after the response has been checked and the command
        /// removed.
        /// </summary>
        public Task<ApiResult<bool>> ConfirmPendingAsync(
            CancellationToken ct = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                await commandGate.WaitAsync(ct);
                bool notify = false;
                try
                {
                    string scope = await RecoveryScopeAsync();
                    IJSObjectReference? recoveryStore = _commandStore == null
                        ? await BrowserRuntime.InvokeAsync<IJSObjectReference>(
                            "import", "./_content/POS.Shared/billing-recovery.js")
                        : null;
                    try
                    {
                        PendingJobsheetCommand? command = _commandStore == null
                            ? await recoveryStore!.InvokeAsync<PendingJobsheetCommand?>(
                                "read", scope)
                            : await _commandStore.ReadAsync(scope);
                        // A null command also fails this property pattern, so an empty store
                        // returns false here.
                        if (command is not { Method: "POST", Path: "" })
                            return false;
                        // The stored Id must be non-empty and must equal the OperationId inside
                        // the stored request body. Otherwise the command is treated as corrupt and
                        // left stored for the user to deal with.
                        if (command.Id == Guid.Empty
                            || command.Request.ValueKind != JsonValueKind.Object
                            || !command.Request.TryGetProperty(
                                "OperationId", out JsonElement operationId)
                            || !operationId.TryGetGuid(out Guid saved)
                            || saved != command.Id)
                            throw new InvalidOperationException(
                                "The saved jobsheet command identity is invalid.");

                        using HttpClient client = await Client();
                        string authority = (_connectivity?.GetActiveApiBaseAddress()
                            ?? client.BaseAddress)
                            ?.AbsoluteUri.TrimEnd('/')
                            ?? throw new InvalidOperationException(
                                "The outlet endpoint is not configured.");
                        // A command saved without an authority is confirmed anywhere. This check
                        // only reads the stored authority and never overwrites it.
                        if (!string.IsNullOrWhiteSpace(command.Authority)
                            && !CanResumeAtAuthority(
                                command,
                                authority,
                                GetAuthorityKey(authority)))
                            throw new BusinessRuleException(
                                "Reconnect to the original outlet endpoint to recover "
                                + "the jobsheet request.");
                        // The client is created per call and disposed at the end of this scope, so
                        // adding this header each time does not make it pile up on a shared
                        // client.
                        client.DefaultRequestHeaders.Add(
                            "X-GaldaNo-Expected-Authority", authority);
                        using HttpRequestMessage request = new(HttpMethod.Post,
                            "api/jobsheets/confirm-save")
                        {
                            Content = JsonContent.Create(command.Request)
                        };
                        using HttpResponseMessage response = await client.SendAsync(
                            request, ct);
                        // 404 means the server has no record of the operation yet, so the command
                        // stays saved for RetryPendingAsync to resend.
                        if (response.StatusCode == HttpStatusCode.NotFound)
                            return false;
                        await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(
                            response, null);
                        JobsheetDto? confirmation = await response
                            .Content.ReadFromJsonAsync<JobsheetDto>(ct);
                        // The last group of && terms binds as one alternative of the ||, so the
                        // jobsheet Id is compared only when the request carries an Id above 0. For
                        // example, a request with OutletId 3 and Id 0 accepts a response with Id
                        // 15 and OutletId 3, but rejects one with OutletId 4.
                        if (confirmation?.Id is not > 0
                            || !command.Request.TryGetProperty(
                                    "OutletId",
                                    out JsonElement outletProperty)
                            || !outletProperty.TryGetInt32(out int expectedOutlet)
                            || expectedOutlet <= 0
                            || confirmation.OutletId != expectedOutlet
                            || command.Request.TryGetProperty(
                                "Id", out JsonElement idProperty)
                            && idProperty.TryGetInt32(out int expectedId)
                            && expectedId > 0
                            && confirmation.Id != expectedId)
                            throw new InvalidOperationException(
                                "The jobsheet confirmation response did not confirm the "
                                + "saved outlet. Retry the saved request.");
                        // Removal comes only after every check has passed, so any exception above
                        // leaves the command recoverable.
                        if (_commandStore != null)
                            await _commandStore.RemoveAsync(scope, command.Id);
                        else
                            await recoveryStore!.InvokeVoidAsync(
                                "remove", scope, command.Id);
                        // Set just before returning, so the outer finally raises the event after
                        // the gate is released.
                        notify = true;
                        return true;
                    }
                    finally
                    {
                        // Only the imported browser module needs disposing. It is null when a
                        // command store is configured.
                        if (recoveryStore != null)
                            await recoveryStore.DisposeAsync();
                    }
                }
                catch (JSException exception)
                {
                    // Storage or module failures from JavaScript are rethrown with a device-level
                    // message. The original JSException is kept as the inner exception.
                    throw new InvalidOperationException(
                        "Jobsheet recovery storage is unavailable on this device.",
                        exception);
                }
                finally
                {
                    // The gate is released first, so that a listener reacting to the event can
                    // start another gated call without waiting on this one.
                    commandGate.Release();
                    if (notify)
                        PendingCommandChanged?.Invoke();
                }
            }, "Jobsheet confirmation");

        /// <summary>
        /// Used by the save and workflow calls. It saves and sends the command, then deserializes
        /// the response case-insensitively into T. Only on success does it give the caller's
        /// request a fresh OperationId, so the next submission of the same object counts as a new
        /// operation, while a failed one keeps the ID that was saved.
        /// </summary>
        private Task<ApiResult<T?>> SendRecoverableAsync<T>(
           string path,
           string method,
           IJobsheetCommand request,
           CancellationToken ct)
            where T : class
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                PendingJobsheetCommand command = NewCommand(path, method, request);
                try
                {
                    JsonElement element = await SendSavedAsync(
                        command,
                        recovery: false,
                        ct);
                    T? result = JsonSerializer.Deserialize<T>(
                        element,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    // Not reached when SendSavedAsync throws, so the ID that was saved stays on
                    // the request object.
                    request.OperationId = Guid.NewGuid();
                    return result;
                }
                catch (TaskCanceledException)
                    when (!ct.IsCancellationRequested)
                {
                    // A TaskCanceledException while the caller's token is still live is treated as
                    // an HTTP timeout. The command is still in the store, because SendSavedAsync
                    // removes it only after a checked success.
                    throw new BusinessRuleException(
                        "The Outlet Hub did not confirm this jobsheet request in "
                        + "time. Its saved operation ID was preserved; use Retry "
                        + "saved request instead of entering the jobsheet again.",
                        "Jobsheet confirmation pending");
                }
            },
                "Jobsheet");

        /// <summary>
        /// Decides whether a new write may go ahead while another is saved. Path and method must
        /// match exactly, and the request bodies are compared through
        /// BillingRequestFingerprint.CanonicalJson with "OperationId" passed as its second
        /// argument.
        /// </summary>
        internal static bool SameCommand(
            PendingJobsheetCommand left,
            PendingJobsheetCommand right)
            => left.Path == right.Path
               && left.Method == right.Method
               && BillingRequestFingerprint.CanonicalJson(left.Request, "OperationId")
               == BillingRequestFingerprint.CanonicalJson(right.Request, "OperationId");

        /// <summary>
        /// Core send path. Under the gate it reads the saved command. A fresh send that differs
        /// from the saved one is refused, while a matching fresh send, or a recovery, sends the
        /// saved copy in its place. A recovery with nothing saved throws. It then checks identity,
        /// allow-lists the route, pins the endpoint, saves the command, sends it, checks the reply
        /// and removes the command. Any exception before removal leaves it saved.
        /// </summary>
        private async Task<JsonElement> SendSavedAsync(
               PendingJobsheetCommand command,
               bool recovery,
               CancellationToken ct)
        {
            await commandGate.WaitAsync(ct);
            bool notify = false;
            try
            {
                string scope = await RecoveryScopeAsync();
                IJSObjectReference? recoveryStore = _commandStore == null
                    ? await BrowserRuntime.InvokeAsync<IJSObjectReference>(
                        "import", "./_content/POS.Shared/billing-recovery.js")
                    : null;
                try
                {
                    PendingJobsheetCommand? pending = _commandStore == null
                        ? await recoveryStore!.InvokeAsync<PendingJobsheetCommand?>(
                            "read", scope)
                        : await _commandStore.ReadAsync(scope);
                    if (pending != null)
                    {
                        // The fresh command is replaced by the saved one, so the server receives
                        // the saved OperationId rather than a new one.
                        if (!recovery && !SameCommand(pending, command))
                            throw new BusinessRuleException(
                                "A jobsheet request is awaiting confirmation. Use Retry "
                                + "saved request before making another change.");
                        command = pending;
                    }
                    else if (recovery)
                    {
                        throw new InvalidOperationException(
                            "This request was already resolved.");
                    }
                    // GetProperty throws KeyNotFoundException here, rather than this message, if
                    // the stored request has no OperationId.
                    if (command.Id == Guid.Empty
                        || command.Request.GetProperty("OperationId").GetGuid()
                        != command.Id)
                        throw new InvalidOperationException(
                            "The saved jobsheet command identity is invalid.");

                    // Allow-list of resendable POST routes, relative to api/jobsheets. The empty
                    // path is a new or updated jobsheet.
                    bool postMatch = command.Method == "POST"
                        && command.Path is "" or "status" or "repair-items"
                            or "finalize-repair" or "deliver"
                            or "collect-outstanding";
                    // For example, "12/sticker-unlock" splits into ["12", "sticker-unlock"], which
                    // matches the sticker rule, and "estimate/5" splits into ["estimate", "5"],
                    // which matches the estimate rule. Ids of 0 or below, or paths of any other
                    // shape, match neither rule.
                    string[] pathSegments = command.Path.Split('/');
                    bool stickerMatch = command.Method == "PUT"
                        && pathSegments.Length == 2
                        && int.TryParse(pathSegments[0], out int stickerId)
                        && stickerId > 0
                        && pathSegments[1] == "sticker-unlock";
                    bool estimateMatch = command.Method == "PUT"
                        && pathSegments.Length == 2
                        && pathSegments[0] == "estimate"
                        && int.TryParse(pathSegments[1], out int estimateId)
                        && estimateId > 0;
                    if (!postMatch && !stickerMatch && !estimateMatch)
                        throw new InvalidOperationException(
                            "Unsupported saved jobsheet request.");

                    using HttpClient client = await Client();
                    string authority = (_connectivity?.GetActiveApiBaseAddress()
                        ?? client.BaseAddress)
                        ?.AbsoluteUri.TrimEnd('/')
                        ?? throw new InvalidOperationException(
                            "The outlet endpoint is not configured.");
                    string authorityKey = GetAuthorityKey(authority);
                    // A command saved without an authority may run anywhere. One saved with an
                    // authority must pass CanResumeAtAuthority for the current endpoint.
                    if (command.Authority.Length > 0
                        && !CanResumeAtAuthority(command, authority, authorityKey))
                        throw new BusinessRuleException(
                            "Reconnect to the original outlet endpoint to recover "
                            + "the jobsheet request.");
                    // Stamping the current endpoint and key before saving re-pins the command, so
                    // a later replay is judged against where it was last sent.
                    command.Authority = authority;
                    command.AuthorityKey = authorityKey;
                    client.DefaultRequestHeaders.Add(
                        "X-GaldaNo-Expected-Authority", authority);
                    // Saved before the request goes out, so a timeout, crash or dropped connection
                    // after this point leaves a command that RetryPendingAsync can replay with the
                    // same OperationId.
                    if (_commandStore != null)
                        await _commandStore.SaveAsync(scope, command);
                    else
                        await recoveryStore!.InvokeVoidAsync("save", scope, command);
                    IsSendingCommand = true;
                    PendingCommandChanged?.Invoke();

                    // On recovery of a new-jobsheet POST it first asks confirm-save whether the
                    // server already stored it. A checked success is returned without sending
                    // again, a 404 falls through to resend the original, and any other error
                    // status throws.
                    if (recovery && postMatch && command.Path.Length == 0)
                    {
                        using HttpRequestMessage confirm = new(HttpMethod.Post,
                            "api/jobsheets/confirm-save")
                        {
                            Content = JsonContent.Create(command.Request)
                        };
                        using HttpResponseMessage response = await client.SendAsync(
                            confirm, ct);
                        if (response.IsSuccessStatusCode)
                        {
                            JsonElement confirmed = await response
                                .Content.ReadFromJsonAsync<JsonElement>(ct);
                            // An empty body, a JSON null, or a jobsheet Id of 0 or below counts as
                            // unconfirmed. It throws and keeps the command saved.
                            if (confirmed.ValueKind is JsonValueKind.Undefined
                                or JsonValueKind.Null
                                || JsonSerializer.Deserialize<JobsheetDto>(
                                    confirmed,
                                    new JsonSerializerOptions
                                    {
                                        PropertyNameCaseInsensitive = true
                                    })?.Id is not > 0)
                                throw new InvalidOperationException(
                                    "The jobsheet confirmation response was incomplete. "
                                    + "Retry the saved request.");
                            if (_commandStore != null)
                                await _commandStore.RemoveAsync(scope, command.Id);
                            else
                                await recoveryStore!.InvokeVoidAsync(
                                    "remove", scope, command.Id);
                            return confirmed;
                        }
                        if (response.StatusCode != HttpStatusCode.NotFound)
                            await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(
                                response, null);
                    }

                    using HttpRequestMessage original = new(new(command.Method),
                        ($"{(estimateMatch ? "api/customer-links" : "api/jobsheets")}"
                        + $"/{command.Path}").TrimEnd('/'))
                    { Content = JsonContent.Create(command.Request) };
                    using HttpResponseMessage result = await client.SendAsync(
                        original, ct);
                    await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(
                        result, null);
                    // A 204 reply has no body, so it is turned into the JSON value true and passes
                    // the null check below.
                    JsonElement data = result.StatusCode == HttpStatusCode.NoContent
                        ? JsonSerializer.SerializeToElement(true)
                        : await result.Content.ReadFromJsonAsync<JsonElement>(ct);
                    if (data.ValueKind is JsonValueKind.Undefined
                        or JsonValueKind.Null)
                        throw new InvalidOperationException(
                            "The jobsheet response was incomplete. Retry the saved request.");
                    // Collect-outstanding and estimate replies are not checked for a document Id.
                    // The empty path and sticker unlock must return a jobsheet, and the other
                    // workflow routes must return a workflow whose Jobsheet Id is above 0.
                    if (command.Path != "collect-outstanding" && !estimateMatch)
                    {
                        JsonSerializerOptions options = new()
                        {
                            PropertyNameCaseInsensitive = true
                        };
                        int? returnedId = command.Path == "" || stickerMatch
                            ? JsonSerializer.Deserialize<JobsheetDto>(data, options)?.Id
                            : JsonSerializer.Deserialize<JobsheetWorkflowDto>(
                                data, options)?.Jobsheet.Id;
                        if (returnedId is not > 0)
                            throw new InvalidOperationException(
                                "The jobsheet response did not confirm a document. "
                                + "Retry the saved request.");
                    }
                    // Removed only after the reply has passed its checks. That makes this the
                    // single success exit apart from the confirm-save shortcut above.
                    if (_commandStore != null)
                        await _commandStore.RemoveAsync(scope, command.Id);
                    else
                        await recoveryStore!.InvokeVoidAsync(
                            "remove", scope, command.Id);
                    return data;
                }
                finally
                {
                    // The browser module is disposed before the outer catch and finally run.
                    if (recoveryStore != null)
                        await recoveryStore.DisposeAsync();
                }
            }
            catch (JSException exception)
            {
                // JavaScript storage failures are rethrown with a device-level message, with the
                // JSException kept as the inner exception.
                throw new InvalidOperationException(
                    "Jobsheet recovery storage is unavailable on this device.",
                    exception);
            }
            finally
            {
                // Runs on every exit once the gate is held. It clears the
                // flag, releases the gate, and notifies listeners so the UI can refresh the
                // pending state.
                IsSendingCommand = false;
                commandGate.Release();
                PendingCommandChanged?.Invoke();
            }
        }

        /// <summary>
        /// Maps an endpoint to a stable identity. With no profile, the key is the URL itself. If
        /// the URL is the cloud API, the key is "cloud:" followed by the outlet Id, or "unknown"
        /// when there is none. Otherwise it is "hub:" followed by the trimmed hub Id, falling back
        /// to the URL when the hub Id is blank. For example, HubId " H1 " gives "hub:H1".
        /// </summary>
        private string GetAuthorityKey(string authority)
        {
            OutletEndpointProfileDto? profile = _connectivity?.Profile;
            if (profile == null)
                return authority;
            if (SameEndpoint(authority, profile.CloudApiBaseUrl))
                return $"cloud:{profile.OutletId?.ToString() ?? "unknown"}";
            return string.IsNullOrWhiteSpace(profile.HubId)
                ? authority
                : $"hub:{profile.HubId.Trim()}";
        }

        /// <summary>
        /// Decides whether a saved command may be sent to the current endpoint, with the rules
        /// tried in order. A hub key, or a cloud key meeting a hub key, must match exactly.
        /// Otherwise a matching endpoint, or an equal non-blank key, is accepted. The last rule
        /// lets a command whose key is a plain URL move to a paired, ready hub serving the
        /// request's outlet, provided it was not saved against the cloud URL.
        /// </summary>
        private bool CanResumeAtAuthority(
            PendingJobsheetCommand command,
            string authority,
            string authorityKey)
        {
            // Case by case: a stored "cloud:3" meeting current "hub:H1" is refused here. A stored
            // hub key either equals the current key and is accepted below, or is refused here. So
            // the profile rule at the end is only reached for stored keys without either prefix.
            if ((command.AuthorityKey.StartsWith(
                    "hub:", StringComparison.OrdinalIgnoreCase)
                 || (command.AuthorityKey.StartsWith(
                         "cloud:", StringComparison.OrdinalIgnoreCase)
                     && authorityKey.StartsWith(
                         "hub:", StringComparison.OrdinalIgnoreCase)))
                && !string.Equals(
                    command.AuthorityKey,
                    authorityKey,
                    StringComparison.OrdinalIgnoreCase))
                return false;
            if (SameEndpoint(command.Authority, authority))
                return true;
            if (!string.IsNullOrWhiteSpace(command.AuthorityKey)
                && string.Equals(
                    command.AuthorityKey,
                    authorityKey,
                    StringComparison.OrdinalIgnoreCase))
                return true;
            OutletEndpointProfileDto? profile = _connectivity?.Profile;
            // The request body's OutletId, or null if the body is not an object or the value is
            // not an integer.
            int? outletId = command.Request.ValueKind == JsonValueKind.Object
                && command.Request.TryGetProperty("OutletId", out JsonElement outletProperty)
                && outletProperty.TryGetInt32(out int value)
                ? value : null;
            return profile is { IsDevicePaired: true, LocalOperationsReady: true }
                && !string.IsNullOrWhiteSpace(profile.HubId)
                && outletId is > 0
                && outletId == profile.OutletId
                && authorityKey.StartsWith("hub:", StringComparison.OrdinalIgnoreCase)
                && !SameEndpoint(command.Authority, profile.CloudApiBaseUrl);
        }

        private static bool SameEndpoint(string left, string right)
        {
            if (!Uri.TryCreate(left, UriKind.Absolute, out Uri? first)
                || !Uri.TryCreate(right, UriKind.Absolute, out Uri? second))
                return string.Equals(
                    left?.TrimEnd('/'),
                    right?.TrimEnd('/'),
                    StringComparison.OrdinalIgnoreCase);
            return string.Equals(first.Scheme, second.Scheme,
                       StringComparison.OrdinalIgnoreCase)
                   && string.Equals(first.Host, second.Host,
                       StringComparison.OrdinalIgnoreCase)
                   && first.Port == second.Port;
        }

        /// <summary>
        /// The JS runtime, connectivity service and command store are optional. A null runtime is
        /// stored as is, and only fails through BrowserRuntime when the browser module is needed
        /// because no command store was given.
        /// </summary>
        public JobsheetsApiClient(
       IHttpClientFactory factory,
       IClientAuthService authService,
       IJSRuntime? jsRuntime = null,
       IOutletConnectivityService? connectivity = null,
       IJobsheetCommandStore? commandStore = null)
        {
            _factory = factory;
            _authService = authService;
            _jsRuntime = jsRuntime!;
            _connectivity = connectivity;
            _commandStore = commandStore;
        }

        /// <summary>
        /// Throws on first use when neither a JS runtime nor a command store was supplied.
        /// </summary>
        private IJSRuntime BrowserRuntime => _jsRuntime
            ?? throw new InvalidOperationException(
                "Configure the jobsheet recovery store before sending requests.");

        /// <summary>
        /// Each call builds a new authorized client through ApiClientHelper. The write paths
        /// dispose it, while the read paths here do not.
        /// </summary>
        private Task<HttpClient> Client()
            => ApiClientHelper.CreateAuthorizedClientAsync(_factory, _authService);

        /// <summary>
        /// Sent as a saved PUT "estimate/{id}" command, which goes to api/customer-links. Unlike
        /// SendRecoverableAsync, it takes no cancellation token and does not turn a timeout into
        /// the pending-confirmation message. A fresh OperationId is set only after success.
        /// </summary>
        public Task<ApiResult<bool>> PublishEstimateAsync(
            int id,
            CustomerRepairEstimateDto request)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                await SendSavedAsync(NewCommand($"estimate/{id}", "PUT", request), false, default);
                request.OperationId = Guid.NewGuid();
                return true;
            },
                "Publish estimate");

        /// <summary>
        /// The outlet filter is added only when outletId is above 0, and a null outletId compares
        /// as false. A null response body becomes an empty list.
        /// </summary>
        public Task<ApiResult<List<JobsheetDto>>> GetAsync(
            string search = "",
            int? outletId = null,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                return await client.GetFromJsonAsync<List<JobsheetDto>>(
                    "api/jobsheets?search="
                    + $"{Uri.EscapeDataString(search)}"
                    + (outletId > 0 ? $"&outletId={outletId}" : ""),
                    token) ?? [];
            },
                "Jobsheets");

        /// <summary>
        /// A null search becomes empty, and null status filters become "All". The page number and
        /// page size are sent exactly as given.
        /// </summary>
        public Task<ApiResult<JobsheetPageDto>> GetPageAsync(
            string search,
            int? outletId,
            string paymentStatus,
            string jobsheetStatus,
            int pageNumber,
            int pageSize,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                return await client.GetFromJsonAsync<JobsheetPageDto>(
                    "api/jobsheets/page?search="
                    + $"{Uri.EscapeDataString(search ?? "")}"
                    + (outletId > 0 ? $"&outletId={outletId}" : "")
                    + $"&paymentStatus={Uri.EscapeDataString(paymentStatus ?? "All")}"
                    + $"&jobsheetStatus={Uri.EscapeDataString(jobsheetStatus ?? "All")}"
                    + $"&pageNumber={pageNumber}&pageSize={pageSize}",
                    token) ?? new JobsheetPageDto();
            },
                "Jobsheet page");

        /// <summary>
        /// The empty path posts to api/jobsheets itself. This is the only command that
        /// ConfirmPendingAsync and the confirm-save shortcut in SendSavedAsync handle.
        /// </summary>
        public Task<ApiResult<JobsheetDto?>> SaveAsync(
            JobsheetUpsertDto request,
            CancellationToken token = default)
            => SendRecoverableAsync<JobsheetDto>("", "POST", request, token);

        /// <summary>
        /// Sent as a saved PUT to "{id}/sticker-unlock". The reply must deserialize to a jobsheet
        /// with an Id above 0.
        /// </summary>
        public Task<ApiResult<JobsheetDto?>> SaveStickerUnlockAsync(
            int id,
            JobsheetStickerUnlockDto request,
            CancellationToken token = default)
            => SendRecoverableAsync<JobsheetDto>(
                $"{id}/sticker-unlock", HttpMethod.Put.Method, request, token);

        /// <summary>
        /// Sent directly and not saved for recovery. A failed delete is not replayed.
        /// </summary>
        public Task<ApiResult<bool>> DeleteAsync(
            int id,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                HttpResponseMessage response = await client.DeleteAsync(
                    $"api/jobsheets/{id}", token);
                await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(
                    response, null);
                return true;
            },
                "Jobsheet deletion");

        /// <summary>
        /// The token is formatted with "D", so the URL holds the hyphenated 36-character GUID form.
        /// </summary>
        public Task<ApiResult<JobsheetPublicStatusDto>> GetPublicAsync(
            Guid publicToken,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                return await client.GetFromJsonAsync<JobsheetPublicStatusDto>(
                    $"api/jobsheets/public/{publicToken:D}", token);
            },
                "Repair status");

        /// <summary>
        /// The tenant filter is added only when clientTenantId is above 0. A null response body
        /// becomes an empty list.
        /// </summary>
        public Task<ApiResult<List<JobsheetSeriesSettingsDto>>> GetSeriesAsync(
            int? clientTenantId = null,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                return await client.GetFromJsonAsync<List<JobsheetSeriesSettingsDto>>(
                    "api/jobsheets/series"
                    + (clientTenantId > 0 ? $"?clientTenantId={clientTenantId}" : ""),
                    token) ?? [];
            },
                "Jobsheet series");

        /// <summary>
        /// A plain POST that is not saved for recovery. It returns the deserialized body, which may
        /// be null.
        /// </summary>
        public Task<ApiResult<JobsheetSeriesSettingsDto?>> SaveSeriesAsync(
            JobsheetSeriesSettingsDto request,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                HttpResponseMessage response = await client.PostAsJsonAsync(
                    "api/jobsheets/series", request, token);
                await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response, null);
                return await response.Content.ReadFromJsonAsync<JobsheetSeriesSettingsDto>(token);
            },
            "Jobsheet series");

        /// <summary>
        /// The query string is built only from filters above 0. With neither filter there is no
        /// "?", and with both they are joined by "&amp;". A null body becomes a default settings
        /// object.
        /// </summary>
        public Task<ApiResult<JobsheetTemplateSettingsDto>> GetTemplateAsync(
            int? outletId,
            int? clientTenantId = null,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                List<string> query = [];
                if (outletId > 0)
                    query.Add($"outletId={outletId}");
                if (clientTenantId > 0)
                    query.Add($"clientTenantId={clientTenantId}");
                return await client.GetFromJsonAsync<JobsheetTemplateSettingsDto>(
                    "api/jobsheets/template"
                    + (query.Count > 0
                        ? "?" + string.Join("&", query)
                        : ""),
                    token)
                       ?? new JobsheetTemplateSettingsDto();
            },
                "Jobsheet template");

        /// <summary>
        /// A plain POST that is not saved for recovery. It returns the deserialized settings, which
        /// may be null.
        /// </summary>
        public Task<ApiResult<JobsheetTemplateSettingsDto?>> SaveTemplateAsync(
            JobsheetTemplateSettingsDto request,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                HttpResponseMessage response = await client.PostAsJsonAsync(
                    "api/jobsheets/template", request, token);
                await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(
                    response, null);
                return await response.Content
                           .ReadFromJsonAsync<JobsheetTemplateSettingsDto>(token);
            },
                "Jobsheet template");

        /// <summary>
        /// A null response body becomes an empty workflow object rather than a failure.
        /// </summary>
        public Task<ApiResult<JobsheetWorkflowDto>> GetWorkflowAsync(
            int id,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                return await client.GetFromJsonAsync<JobsheetWorkflowDto>(
                    $"api/jobsheets/{id}/workflow", token) ?? new();
            },
                "Jobsheet workflow");

        /// <summary>
        /// outletId is always sent, even when 0. A null search becomes empty, and a null response
        /// body becomes an empty list.
        /// </summary>
        public Task<ApiResult<List<JobsheetRepairProductDto>>>
            SearchRepairProductsAsync(
            int outletId,
            string search,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                return await client.GetFromJsonAsync<List<JobsheetRepairProductDto>>(
                    $"api/jobsheets/repair-products?outletId={outletId}"
                    + $"&search={Uri.EscapeDataString(search ?? "")}",
                    token) ?? [];
            },
            "Repair stock");

        /// <summary>
        /// This and the next three calls are saved workflow POSTs. Each must return a workflow
        /// whose Jobsheet Id is above 0 before its command is removed.
        /// </summary>
        public Task<ApiResult<JobsheetWorkflowDto?>> UpdateStatusAsync(
            JobsheetStatusUpdateDto request,
            CancellationToken token = default)
            => PostWorkflow("status", request, token);

        public Task<ApiResult<JobsheetWorkflowDto?>> AddRepairItemAsync(
            JobsheetRepairItemAddDto request,
            CancellationToken token = default)
            => PostWorkflow("repair-items", request, token);

        public Task<ApiResult<JobsheetWorkflowDto?>> FinalizeRepairAsync(
            JobsheetRepairFinalizeDto request,
            CancellationToken token = default)
            => PostWorkflow("finalize-repair", request, token);

        public Task<ApiResult<JobsheetWorkflowDto?>> DeliverAsync(
            JobsheetDeliveryRequestDto request,
            CancellationToken token = default)
            => PostWorkflow("deliver", request, token);

        /// <summary>
        /// Goes through SendSavedAsync directly and ignores the reply body. Collect-outstanding
        /// replies are not checked for a document Id, so any successful non-null reply clears the
        /// saved command.
        /// </summary>
        public Task<ApiResult<bool>> CollectOutstandingAsync(
            JobsheetReceivablePaymentDto request,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                await SendSavedAsync(NewCommand(
                        "collect-outstanding",
                        HttpMethod.Post.Method,
                        request),
                    recovery: false,
                    token);
                request.OperationId = Guid.NewGuid();
                return true;
            },
                "Outstanding repair collection");

        /// <summary>
        /// The IJobsheetCommand constraint lets SendRecoverableAsync give the request a fresh
        /// OperationId after a success.
        /// </summary>
        private Task<ApiResult<JobsheetWorkflowDto?>> PostWorkflow<T>(
            string path,
            T request,
            CancellationToken token)
            where T : IJobsheetCommand
            => SendRecoverableAsync<JobsheetWorkflowDto>(
                path, HttpMethod.Post.Method, request, token);

        /// <summary>
        /// A null response body becomes an empty list.
        /// </summary>
        public Task<ApiResult<List<RepairFaultDefinitionDto>>>
            GetFaultDefinitionsAsync(
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                return await client.GetFromJsonAsync<List<RepairFaultDefinitionDto>>(
                    "api/jobsheets/fault-definitions", token) ?? [];
            },
                "Repair faults");

        /// <summary>
        /// Sends only the name in a create DTO and returns the created definition, which may be
        /// null. It is not saved for recovery.
        /// </summary>
        public Task<ApiResult<RepairFaultDefinitionDto?>>
            AddFaultDefinitionAsync(
            string name,
            CancellationToken token = default)
            => ApiClientHelper.ExecuteAsync(async () =>
            {
                HttpClient client = await Client();
                HttpResponseMessage response = await client.PostAsJsonAsync(
                    "api/jobsheets/fault-definitions",
                    new RepairFaultDefinitionCreateDto { Name = name },
                    token);
                await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(
                    response, null);
                return await response
                    .Content.ReadFromJsonAsync<RepairFaultDefinitionDto>(token);
            },
            "Custom repair fault");
    }
}
