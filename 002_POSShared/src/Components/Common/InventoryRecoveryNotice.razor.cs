/*
 * Shows a status banner whenever the inventory client reports a saved stock command, and offers a
 * button to retry it. The pending command is first read after the first render. It is read again
 * each time the inventory client's pending-command event or the auth session event fires, with the
 * refresh run through the component's dispatcher. A retry that succeeds reloads the whole page at
 * a route chosen from the command's path; a failed retry shows its message. Disposal sets a flag
 * and unsubscribes from both events, so a refresh still running when the component goes away does
 * not request another render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using POS.Shared.Services;

namespace POS.Shared.Components.Common;

public class InventoryRecoveryNotice : ComponentBase, IDisposable
{
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private IClientAuthService Auth { get; set; } = default!;
    [Inject] private InventoryApiClient Inventory { get; set; } = default!;

    private PendingInventoryCommand? _pending;
    private string? _error;
    private bool _busy;
    private bool _disposed;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing renders until a pending command has been loaded, or while the client reports a
        // send in progress. This early return also keeps the later reads of _pending from seeing
        // null.
        if (_pending is null || Inventory.IsSendingCommand)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "role", "status");
        builder.AddAttribute(2, "class", "pa-3 ma-2");
        builder.AddAttribute(3, "style", "border:1px solid #d9a441;border-radius:8px;background:#fff8e6;color:#513b12");
        builder.AddMarkupContent(4, "<strong>A stock request is awaiting confirmation.</strong>\r\n        ");
        builder.OpenElement(5, "p");
        builder.AddAttribute(6, "class", "mb-2");
        builder.AddContent(7, "Recover the request saved ");
        builder.AddContent(8, _pending.SavedAt.ToLocalTime().ToString("dd MMM HH:mm"));
        builder.AddContent(9, " before making another stock change.");
        builder.CloseElement();
        builder.AddMarkupContent(10, "\r\n        ");
        builder.OpenComponent<MudButton>(11);
        builder.AddComponentParameter(12, "Variant", Variant.Filled);
        builder.AddComponentParameter(13, "Color", Color.Primary);
        // Stays disabled for the whole of RecoverAsync, so a second click cannot start a second
        // retry.
        builder.AddComponentParameter(14, "Disabled", _busy);
        builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RecoverAsync));
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(17, "Retry saved request")));
        builder.CloseComponent();
        if (!string.IsNullOrWhiteSpace(_error))
        {
            builder.OpenElement(18, "p");
            builder.AddAttribute(19, "class", "mt-2");
            builder.AddContent(20, _error);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        Inventory.PendingCommandChanged += Changed;
        Auth.SessionChanged += Changed;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
            await RefreshAsync();
    }

    /// <summary>
    /// The events may fire outside the renderer's context, so InvokeAsync moves the refresh onto
    /// it; the returned task is not awaited.
    /// </summary>
    void Changed() => InvokeAsync(RefreshAsync);

    private async Task RefreshAsync()
    {
        if (_disposed) return;
        try
        {
            _pending = await Inventory.GetPendingAsync();
        }
        catch (Exception ex)
        {
            // On failure _pending keeps its old value, so the message is only visible while a
            // pending command is still shown.
            _error = ex.Message;
        }
        if (!_disposed)
            StateHasChanged();
    }

    private async Task RecoverAsync()
    {
        _busy = true;
        _error = null;
        try
        {
            // Worked out before the retry, because refreshes during or after it can replace
            // _pending. "dispatch" or "receive" go to /outlet-stock-transfers; any other path, or
            // null, goes to /inventory.
            var destination = _pending?.Path is "dispatch" or "receive" ? "/outlet-stock-transfers" : "/inventory";
            var result = await Inventory.RetryPendingAsync();
            if (result.IsSuccess)
                Navigation.NavigateTo(destination, forceLoad: true);
            else
                _error = result.ErrorMessage;
            // Runs on success as well, so the banner reflects whatever the client now holds.
            await RefreshAsync();
        }
        finally
        {
            // Cleared even if the retry throws; any exception still passes on to the event
            // callback.
            _busy = false;
        }
    }

    public void Dispose()
    {
        _disposed = true;
        Inventory.PendingCommandChanged -= Changed;
        Auth.SessionChanged -= Changed;
    }
}
