/*
 * Reconciles a physically counted cash amount against an outlet's cash ledger account in a Blazor
 * panel. The parent supplies accounts and outlets, and the panel keeps one request object whose
 * cash account is the first active account coded "CASH" for the chosen outlet. Reconcile checks
 * the input and the confirmation, sends the request through the API client and reports the outcome
 * in a snackbar. It then resets the form to the same outlet and account and raises Changed so the
 * parent can refresh.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components.Pages;

public partial class CashCountReconciliationPanel
{
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private FinancialAccountsApiClient Api { get; set; } = null!;
    [Parameter] public IReadOnlyList<FinancialAccountDto> Accounts { get; set; } = Array.Empty<FinancialAccountDto>();
    [Parameter] public IReadOnlyList<(int Id, string Name)> Outlets { get; set; } = Array.Empty<(int, string)>();
    [Parameter] public int? OutletId { get; set; }
    [Parameter] public EventCallback Changed { get; set; }

    private CashCountReconciliationRequestDto _request = new();
    private CashCountReconciliationResultDto? _lastResult;
    private bool _confirmed;
    private bool _saving;

    /// <summary>
    /// Filters on the request's outlet, so OutletId must be set on _request before
    /// SelectCashAccount runs.
    /// </summary>
    private IEnumerable<FinancialAccountDto> CashAccounts =>
        Accounts.Where(x => x.OutletId == _request.OutletId && x.Code == "CASH" && x.IsActive);

    protected override void OnParametersSet()
    {
        var outletId = OutletId ?? _request.OutletId;
        // With no outlets, the default tuple yields Id 0, which Reconcile later rejects.
        if (outletId <= 0) outletId = Outlets.FirstOrDefault().Id;
        // Only a different outlet discards the form; otherwise a still-unset account is picked
        // again, for example when Accounts arrives after the first render.
        if (_request.OutletId != outletId)
        {
            _request = new CashCountReconciliationRequestDto { OutletId = outletId };
            SelectCashAccount();
            _confirmed = false;
            _lastResult = null;
        }
        else if (_request.CashAccountId <= 0) SelectCashAccount();
    }

    private Task OutletChanged(int outletId)
    {
        _request = new CashCountReconciliationRequestDto { OutletId = outletId };
        _confirmed = false;
        _lastResult = null;
        SelectCashAccount();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Falls back to 0 when the outlet has no active cash account, which blocks Reconcile.
    /// </summary>
    private void SelectCashAccount() => _request.CashAccountId = CashAccounts.FirstOrDefault()?.Id ?? 0;

    private async Task Reconcile()
    {
        // A counted amount of zero passes; only negative amounts fail.
        if (!_confirmed || _request.OutletId <= 0 || _request.CashAccountId <= 0 || _request.CountedAmount < 0 || string.IsNullOrWhiteSpace(_request.Reason))
        {
            Snackbar.Add("Select the outlet cash account, enter the physical count and provide the audit reason.", Severity.Warning);
            return;
        }

        _saving = true;
        var result = await Api.ReconcileCashCountAsync(_request);
        if (result.IsSuccess && result.Data is not null)
        {
            _lastResult = result.Data;
            Snackbar.Add(_lastResult.AdjustmentPosted
                ? $"{_lastResult.AdjustmentDirection} of ₹{Math.Abs(_lastResult.Difference):N2} posted with a balanced audit trail."
                : "Physical cash already matches the ledger; no adjustment was posted.", Severity.Success);
            // Keeps the outlet and account but drops the amount and reason, so the next entry
            // needs fresh input and a new confirmation.
            _request = new() { OutletId = _lastResult.OutletId, CashAccountId = _lastResult.CashAccountId };
            _confirmed = false;
            await Changed.InvokeAsync();
        }
        else Snackbar.Add(result.ErrorMessage ?? "Unable to reconcile physical cash.", Severity.Warning);
        _saving = false;
    }
}
