/*
 * Keeps pending billing commands for a scope on this device by calling the billing-recovery
 * JavaScript module, so a bill request can be read, saved or cleared. Every call imports the
 * module, invokes one exported function and disposes the reference. Any JSException is rethrown as
 * InvalidOperationException, carrying a message for the operator and the original exception as its
 * inner exception.
 */
namespace POS.Shared.Services;

using Microsoft.JSInterop;

public sealed class BrowserBillingCommandStore : IBillingCommandStore
{
    private readonly IJSRuntime _jsRuntime;

    public BrowserBillingCommandStore(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    /// <summary>
    /// The runtime's built-in import call loads the module from the static content path under
    /// _content/POS.Shared; the caller owns the returned reference and disposes it.
    /// </summary>
    private async Task<IJSObjectReference> ModuleAsync() => await _jsRuntime.InvokeAsync<IJSObjectReference>(
        "import", "./_content/POS.Shared/billing-recovery.js");

    public async Task<PendingBillingCommand?> ReadAsync(string scope)
    {
        try
        {
            await using var module = await ModuleAsync();
            return await module.InvokeAsync<PendingBillingCommand?>("read", scope);
        }
        catch (JSException ex)
        {
            throw new InvalidOperationException(
                "The saved billing request cannot be read from this device.", ex);
        }
    }

    public async Task SaveAsync(string scope, PendingBillingCommand command)
    {
        try
        {
            await using var module = await ModuleAsync();
            await module.InvokeVoidAsync("save", scope, command);
        }
        catch (JSException ex)
        {
            throw new InvalidOperationException(
                "Billing recovery storage is unavailable. Restore browser storage before submitting this bill.",
                ex);
        }
    }

    public async Task RemoveAsync(string scope, Guid commandId)
    {
        try
        {
            await using var module = await ModuleAsync();
            await module.InvokeVoidAsync("remove", scope, commandId);
        }
        catch (JSException ex)
        {
            throw new InvalidOperationException(
                "The saved billing request could not be cleared. Recover its confirmed result before another bill.",
                ex);
        }
    }
}
