/*
 * Shows a status banner for a jobsheet command saved on the device, and confirms each newly seen
 * command once without being asked. Every refresh re-reads the pending command. When its id
 * differs from the last one checked and no check, retry or send is running, the refresh calls
 * ConfirmPendingAsync and then reads the pending command again. A session change clears the
 * remembered id, so the same command is checked again under the new session. The retry button
 * works as a manual path: success reloads /jobsheets, failure shows its message. Disposal cancels
 * the lifetime token and unsubscribes from both events.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using POS.Shared.Services;

namespace POS.Shared.Components.Common;

public class JobsheetRecoveryNotice : ComponentBase, IDisposable
{
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private IClientAuthService Auth { get; set; } = default!;
    [Inject] private JobsheetsApiClient Jobsheets { get; set; } = default!;

    /// <summary>
    /// Passed to ConfirmPendingAsync and cancelled in Dispose, so a check still in flight can stop
    /// when the component goes away.
    /// </summary>
    private readonly CancellationTokenSource _lifetime = new();
    private PendingJobsheetCommand? _pending;
    private string? _error;
    private bool _busy;
    private bool _checking;
    private bool _disposed;
    /// <summary>
    /// Id of the last command auto-confirmed, which stops every refresh from confirming the same
    /// command again.
    /// </summary>
    private Guid? _checkedCommand;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_pending is null || Jobsheets.IsSendingCommand)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "role", "status");
        builder.AddAttribute(2, "class", "pa-3 ma-2");
        builder.AddAttribute(3, "style", "border:1px solid #d9a441;border-radius:8px;background:#fff8e6;color:#513b12");
        builder.OpenElement(4, "strong");
        builder.AddContent(5, _checking ? "Checking your saved jobsheet request…" : "A jobsheet request saved on this device needs confirmation.");
        builder.CloseElement();
        builder.AddMarkupContent(6, "\r\n        ");
        builder.OpenElement(7, "p");
        builder.AddAttribute(8, "class", "mb-2");
        builder.AddContent(9, "Saved ");
        builder.AddContent(10, _pending.SavedAt.ToLocalTime().ToString("dd MMM HH:mm"));
        builder.AddContent(11, ". Confirm it before making another jobsheet change. Retrying keeps the original request and prevents a second jobsheet.");
        builder.CloseElement();
        builder.AddMarkupContent(12, "\r\n        ");
        builder.OpenComponent<MudButton>(13);
        builder.AddComponentParameter(14, "Variant", Variant.Filled);
        builder.AddComponentParameter(15, "Color", Color.Primary);
        // Disabled during an automatic check as well as during a retry, so the two cannot overlap.
        builder.AddComponentParameter(16, "Disabled", _busy || _checking);
        builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RecoverAsync));
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(19, "Retry saved request")));
        builder.CloseComponent();
        if (!string.IsNullOrWhiteSpace(_error))
        {
            builder.OpenElement(20, "p");
            builder.AddAttribute(21, "class", "mt-2");
            builder.AddContent(22, _error);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        Jobsheets.PendingCommandChanged += Changed;
        Auth.SessionChanged += SessionChanged;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
            await RefreshAsync();
    }

    void Changed() => InvokeAsync(RefreshAsync);

    private void SessionChanged()
    {
        // Clearing the id makes the next refresh confirm the pending command again, even if its id
        // has not changed.
        _checkedCommand = null;
        Changed();
    }

    private async Task RefreshAsync()
    {
        if (_disposed) return;
        try
        {
            _pending = await Jobsheets.GetPendingAsync();
            // Example: pending id A with nothing checked yet starts a check; a later refresh that
            // still sees A skips it; a new id B is checked. RecoverAsync calls this method while
            // _busy is true, so no check runs then.
            if (_pending is not null && _checkedCommand != _pending.Id && !_checking && !_busy && !Jobsheets.IsSendingCommand)
            {
                // Recorded before the await, so a refresh started by an event during the check
                // sees the id and does not confirm again.
                _checkedCommand = _pending.Id;
                _checking = true;
                _error = null;
                // Renders the checking text and disables the button before the confirmation call
                // is awaited.
                StateHasChanged();
                try
                {
                    var check = await Jobsheets.ConfirmPendingAsync(_lifetime.Token);
                    if (!check.IsSuccess)
                        _error = check.ErrorMessage;
                    // Read again because the confirmation may have settled or replaced the stored
                    // command.
                    _pending = await Jobsheets.GetPendingAsync();
                }
                finally
                {
                    _checking = false;
                }
            }
        }
        catch (Exception ex)
        {
            // An exception raised after disposal, such as from the cancelled token, is dropped
            // rather than stored.
            if (!_disposed)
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
            var result = await Jobsheets.RetryPendingAsync();
            if (result.IsSuccess)
                Navigation.NavigateTo("/jobsheets", forceLoad: true);
            else
                _error = result.ErrorMessage;
            // Runs with _busy still true, so this refresh re-reads the command without starting an
            // automatic check.
            await RefreshAsync();
        }
        finally
        {
            _busy = false;
        }
    }

    public void Dispose()
    {
        _disposed = true;
        _lifetime.Cancel();
        Jobsheets.PendingCommandChanged -= Changed;
        Auth.SessionChanged -= SessionChanged;
        // Disposed only after Cancel has run.
        _lifetime.Dispose();
    }
}
