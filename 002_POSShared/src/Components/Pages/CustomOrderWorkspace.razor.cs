/*
 * Loads one custom order's details and sends staff actions on it (quote, stage changes, payment,
 * proof, delivery, completion) through the custom-orders API client. OnInitializedAsync works out
 * the user's owner flag and permission codes, then Load copies the detail response into the
 * editable fields. Each action checks its inputs and passes a send function to Run. Run allows one
 * request at a time through _busy, reuses a command id for each action key until that action
 * succeeds, patches the Order parameter with the returned totals and reloads. Validation and
 * failure messages all go into _error.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components.Pages;

public partial class CustomOrderWorkspace
{
    [Parameter, EditorRequired] public CustomOrderSummary Order { get; set; } = default!;
    [Parameter] public int OutletId { get; set; }
    [Parameter] public decimal? SuggestedPrice { get; set; }
    [Parameter] public EventCallback OnClose { get; set; }
    [Parameter] public EventCallback OnChanged { get; set; }
    [Parameter] public int MaxPhotos { get; set; } = 4;
    [Parameter] public int MaxOriginalPhotoMb { get; set; } = 3;
    [Parameter] public List<ProductDto> Products { get; set; } = [];
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private IClientAuthService Auth { get; set; } = default!;
    [Inject] private CustomerDocumentsApiClient CustomerDocuments { get; set; } = default!;
    [Inject] private CustomOrdersApiClient Api { get; set; } = default!;

    private bool _owner;
    private HashSet<string> _permissions = new(StringComparer.OrdinalIgnoreCase);
    private CustomOrderDetail? _detail;
    private string _tab = "Overview", _error = "", _note = "", _assigned = "", _method = "Cash", _kind = "Advance",
        _reference = "", _partner = "", _tracking = "", _window = "", _instructions = "";
    private bool _busy, _received, _handedOver;
    private decimal _price, _advance, _fee, _amount;
    private int _product;
    private readonly List<CustomOrderAttachmentInput> _proof = [];
    /// <summary>
    /// Holds one command id per action key. The id stays after a failure so a retry sends the same
    /// id, and it is removed on success so the next action of that kind gets a new one.
    /// </summary>
    private readonly Dictionary<string, Guid> _commands = [];
    private string CustomerLink = "";
    /// <summary>
    /// Owners pass every check; other users need the matching code, compared ignoring case, so
    /// Can("payment") looks for "customorders.payment".
    /// </summary>
    private bool Can(string action) => _owner || _permissions.Contains("customorders." + action);

    private async Task PrepareCustomerLink()
    {
        // Shares _busy with Run so fetching the link cannot overlap a save; without loaded details
        // there is no customer token to use.
        if (_busy || _detail is null) return;
        _busy = true;
        try
        {
            var response = await CustomerDocuments.OrderLinkAsync(_detail.CustomerToken);
            CustomerLink = response.Data ?? "";
            _error = response.ErrorMessage ?? "";
        }
        finally { _busy = false; }
    }
    /// <summary>
    /// Formats with the current culture's N2 pattern, so 1234.5 becomes something like ₹1,234.50.
    /// </summary>
    private static string Money(decimal amount) => $"₹{amount:N2}";

    protected override async Task OnInitializedAsync()
    {
        var user = await Auth.GetCurrentUserAsync();
        // A null user gets neither owner flag nor any permission codes.
        _owner = user?.RoleCode == "OWNER" || user?.UserType == "SuperAdmin";
        _permissions = new(user?.PermissionCodes ?? [], StringComparer.OrdinalIgnoreCase);
        await Load();
    }

    private async Task Load()
    {
        var response = await Api.DetailsAsync(OutletId, Order.Id);
        if (!response.IsSuccess) { _error = response.ErrorMessage ?? "Could not load order."; return; }
        _detail = response.Data!;
        // A zero subtotal on an order still in Enquiry or Draft is prefilled with SuggestedPrice,
        // or 0 if none is given; otherwise the saved subtotal is kept.
        _price = _detail.Subtotal == 0 && (Order.Status is "Enquiry" or "Draft") ? SuggestedPrice ?? 0m : _detail.Subtotal;
        _advance = _detail.AdvanceRequired; _fee = _detail.DeliveryFee; _product = _detail.ProductId ?? 0; _assigned = _detail.AssignedTo;
        _partner = _detail.DeliveryPartner; _tracking = _detail.TrackingReference; _window = _detail.DeliveryWindow; _instructions = _detail.Instructions;
        // Defaults the payment to the unpaid part of the advance, capped by the balance: advance
        // 500, paid 200, balance 1000 gives min(1000, 300) = 300; paid 600 gives max(0, -100) = 0.
        _amount = Math.Min(Order.BalanceAmount, Math.Max(0m, _advance - Order.PaidAmount));
    }

    private async Task Run(string key, Func<Guid, Task<ApiResult<POS.Shared.Entities.CustomOrder>>> send)
    {
        if (_busy) return;
        _busy = true; _error = "";
        try
        {
            if (!_commands.TryGetValue(key, out var id)) _commands[key] = id = Guid.NewGuid();
            var response = await send(id);
            if (!response.IsSuccess) { _error = response.ErrorMessage ?? "Unable to save. Retry the same action safely."; return; }
            _commands.Remove(key);
            var updated = response.Data!;
            // The returned entity updates the local Order copy, and the balance is recomputed as
            // total minus paid.
            Order = Order with
            {
                Status = updated.Status,
                TotalAmount = updated.TotalAmount,
                PaidAmount = updated.PaidAmount,
                BalanceAmount = updated.TotalAmount - updated.PaidAmount,
                ProofStatus = updated.ProofStatus
            };
            // Clears inputs that belong to one action only, so they are not sent again with the
            // next action.
            _received = _handedOver = false; _proof.Clear(); _note = "";
            try { await Load(); await OnChanged.InvokeAsync(); }
            catch (Exception)
            {
                // The save is already confirmed, so the action must not be repeated.
                _error = "The action was saved, but the order could not be refreshed. Reopen the order instead of repeating the action.";
            }
        }
        catch (Exception)
        {
            // An exception here leaves the outcome unknown. The command id stays in _commands, so
            // retrying the same action reuses it.
            _error = "The save could not be confirmed. Retry the unchanged action; do not record the payment again elsewhere.";
        }
        finally { _busy = false; }
    }

    private Task SaveQuote()
    {
        // Guid.Empty is only a placeholder; Run supplies the real command id through the with
        // expression. Needs _detail to be loaded already.
        var request = new CustomOrderQuoteRequest(Guid.Empty, Order.Id, _detail!.UpdatedAtUtc, _price, _advance, _fee, _product, _assigned, _note);
        return Run("quote", id => Api.QuoteAsync(OutletId, request with { CommandId = id }));
    }

    private Task Stage(string status)
    {
        // Confirmed and Ready need a typed note. Other stages fall back to "Staff action: " plus
        // the status. Confirmed goes to AcceptAsync and every other status to TransitionAsync.
        if (status is "Confirmed" or "Ready" && string.IsNullOrWhiteSpace(_note))
        { _error = "Add acceptance or quality-check notes first."; return Task.CompletedTask; }
        var note = string.IsNullOrWhiteSpace(_note) ? "Staff action: " + status : _note;
        return Run("stage:" + status, id => status == "Confirmed"
            ? Api.AcceptAsync(OutletId, new(id, Order.Id, status, note))
            : Api.TransitionAsync(OutletId, new(id, Order.Id, status, note)));
    }

    private Task SavePayment()
    {
        // Requires the received box to be ticked and an amount above zero and no larger than the
        // balance. Any method other than Cash also needs a reference.
        if (!_received || _amount <= 0 || _amount > Order.BalanceAmount || (_method != "Cash" && string.IsNullOrWhiteSpace(_reference)))
        { _error = "Verify the amount and add the payment reference."; return Task.CompletedTask; }
        return Run("payment", id => Api.PaymentAsync(OutletId, new(id, Order.Id, _amount, _method, _reference, _kind)));
    }

    private Task SaveProof(string action)
    {
        // Only the Submit action sends the attached photos; every other proof action sends an
        // empty array.
        var request = new CustomOrderProofRequest(Guid.Empty, Order.Id, _note, action == "Submit" ? _proof.ToArray() : [], action);
        return Run("proof:" + action, id => Api.ProofAsync(OutletId, request with { CommandId = id }));
    }

    private Task Dispatch(string status)
    {
        // Partner and tracking reference are required, while the window and instructions may be
        // blank.
        if (string.IsNullOrWhiteSpace(_partner) || string.IsNullOrWhiteSpace(_tracking))
        { _error = "Enter the delivery partner and tracking / handover reference."; return Task.CompletedTask; }
        return Run("delivery:" + status, id => Api.DeliveryAsync(OutletId, new(id, Order.Id, _partner, _tracking, _window, _instructions, status)));
    }
    private Task Complete() => Run("complete", id => Api.CompleteAsync(OutletId, new(id, Order.Id)));
}
