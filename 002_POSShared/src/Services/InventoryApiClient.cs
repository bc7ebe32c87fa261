using System.Net;
using System.Net.Http.Json;
using Microsoft.JSInterop;
using POS.Shared.Constants;

namespace POS.Shared.Services;

/// <summary>
/// The stock request saved on this device until the server confirms it. Like the jobsheet client
/// without an injected store, it keeps the record in the browser recovery module, scoped per
/// tenant, user type and user.
/// </summary>
public sealed class InventoryApiClient
{
    private readonly IHttpClientFactory _factory;
    private readonly IClientAuthService _authService;
    private readonly IJSRuntime _jsRuntime;

    public InventoryApiClient(IHttpClientFactory factory, IClientAuthService authService, IJSRuntime jsRuntime)
    {
        _factory = factory;
        _authService = authService;
        _jsRuntime = jsRuntime;
    }

    public event Action? PendingCommandChanged;

    public bool IsSendingCommand { get; private set; }

    public async Task<PendingInventoryCommand?> GetPendingAsync()
    {
        var scope = await RecoveryScopeAsync();
        if (scope is null) return null;
        await using var module = await _jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/POS.Shared/billing-recovery.js");
        return await module.InvokeAsync<PendingInventoryCommand?>("read", scope);
    }

    /// <summary>
    /// Sends the saved request again to its operation under api/inventory. The record is dropped
    /// once the server answers it, accepted or refused as invalid (400, 422); other failures keep it.
    /// </summary>
    public Task<ApiResult<bool>> RetryPendingAsync(CancellationToken cancellationToken = default)
        => ApiClientHelper.ExecuteAsync(async () =>
        {
            var scope = await RecoveryScopeAsync() ?? throw new UnauthorizedAccessException("Sign in to recover the stock request.");
            await using var module = await _jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/POS.Shared/billing-recovery.js");
            var command = await module.InvokeAsync<PendingInventoryCommand?>("read", scope)
                ?? throw new InvalidOperationException("No stock request is awaiting confirmation.");
            IsSendingCommand = true;
            PendingCommandChanged?.Invoke();
            try
            {
                using var client = await ApiClientHelper.CreateAuthorizedClientAsync(_factory, _authService);
                using var request = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(command.Method) ? "POST" : command.Method), $"{ApiRoutes.Inventory}/{command.Path}")
                {
                    Content = JsonContent.Create(command.Request)
                };
                using var response = await client.SendAsync(request, cancellationToken);
                if (response.IsSuccessStatusCode || response.StatusCode is HttpStatusCode.BadRequest or HttpStatusCode.UnprocessableEntity)
                    await module.InvokeVoidAsync("remove", scope, command.Id);
                await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
                return true;
            }
            finally
            {
                IsSendingCommand = false;
                PendingCommandChanged?.Invoke();
            }
        }, "Stock recovery");

    private async Task<string?> RecoveryScopeAsync()
        => await _authService.GetCurrentUserAsync() is { } user ? $"inventory:{user.ClientTenantId}:{user.UserType}:{user.UserId}" : null;
}
