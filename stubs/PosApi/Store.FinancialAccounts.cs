// Stands in for the cloud POS API: the outlets' financial accounts and the cash-count reconciliation
// that posts a cash variance against a cash account's ledger balance.
using POS.Shared.Dtos;

namespace PosApi;

public sealed partial class SeedData
{
    public List<FinancialAccountDto> FinancialAccounts { get; set; } = [];
}

public sealed partial class Store
{
    /// <summary>
    /// Compares the counted cash with the cash account's balance and, when they differ, moves the
    /// balance to the count. The error message is set (and the result null) when the request is refused.
    /// </summary>
    public CashCountReconciliationResultDto? ReconcileCashCount(UserRecord user, CashCountReconciliationRequestDto request, out string? error)
    {
        string? refusal = null;
        var result = Write(d =>
        {
            if (!OutletsOf(d, user).Any(o => o.Id == request.OutletId))
            {
                refusal = "You cannot reconcile cash for this outlet.";
                return null;
            }
            var account = d.FinancialAccounts.FirstOrDefault(a => a.Id == request.CashAccountId);
            if (account is null || account.OutletId != request.OutletId || account.Code != "CASH" || !account.IsActive)
            {
                refusal = "Choose an active cash account of the selected outlet.";
                return null;
            }
            if (request.CountedAmount < 0 || string.IsNullOrWhiteSpace(request.Reason))
            {
                refusal = "Enter the physical count and the reason for the reconciliation.";
                return null;
            }

            var before = account.Balance;
            var difference = request.CountedAmount - before;
            account.Balance = request.CountedAmount;
            return new CashCountReconciliationResultDto
            {
                OutletId = request.OutletId,
                CashAccountId = account.Id,
                LedgerAmountBefore = before,
                CountedAmount = request.CountedAmount,
                Difference = difference,
                AdjustmentDirection = difference > 0 ? "Cash overage" : difference < 0 ? "Cash shortage" : "Matched",
                AdjustmentPosted = difference != 0,
                LedgerAmountAfter = account.Balance,
            };
        });
        error = refusal;
        return result;
    }
}
