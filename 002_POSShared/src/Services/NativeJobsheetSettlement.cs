/*
 * Builds a delivery settlement request for a jobsheet from the entered cash and online amounts,
 * and refuses a jobsheet that already has a delivery. A cancelled jobsheet only returns its
 * advance plus verified gateway payments. Any other jobsheet must be ready with valid repair
 * items, and its unpaid balance must be zero, marked outstanding, or written off as a bargain.
 */
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public static class NativeJobsheetSettlement
{
    public static JobsheetDeliveryRequestDto Create(JobsheetWorkflowDto flow, decimal cash, decimal online, bool outstanding, bool bargain, string comment)
    {
        if (flow.Delivery is not null) throw new InvalidOperationException("This jobsheet already has a settlement.");
        // Amounts must be non-negative with at most two decimals; 10.005 differs from its
        // two-place rounding and is rejected.
        if (cash < 0 || online < 0 || decimal.Round(cash, 2) != cash || decimal.Round(online, 2) != online)
            throw new InvalidOperationException("Enter payment amounts with at most two decimal places.");
        if (flow.Jobsheet.Status == "Cancelled")
        {
            if (cash != 0 || online != 0 || outstanding || bargain) throw new InvalidOperationException("Cancelled repairs must return the complete advance without another collection.");
            return new() { JobsheetId = flow.Jobsheet.Id, ReturnAmount = flow.Jobsheet.AdvanceAmount + flow.VerifiedGatewayPayments, Comment = comment };
        }
        if (flow.Jobsheet.Status != "Ready for Delivery" || flow.RepairItems.Count is 0 || flow.RepairItems.Any(x => x.Quantity <= 0 || x.UnitPrice <= 0 || x.LineTotal <= 0))
            throw new InvalidOperationException("Complete the repaired items and mark the jobsheet ready for delivery first.");
        // Prepaid money above the parts total is refused here rather than refunded.
        if (flow.Jobsheet.AdvanceAmount + flow.VerifiedGatewayPayments > flow.PartsTotal)
            throw new InvalidOperationException("Reconcile excess advance through the existing POS before delivery.");
        var balance = flow.TotalDue - cash - online;
        // Example: TotalDue 500 with 300 paid leaves 200, which needs exactly one of outstanding
        // or bargain. Outstanding with a balance of 0.01 or less is refused.
        if (balance < 0 || (outstanding && bargain) || (outstanding && balance <= 0.01M) || (!outstanding && !bargain && Math.Abs(balance) > 0.01M))
            throw new InvalidOperationException("Settle the exact balance, or choose outstanding or bargain for the unpaid amount.");
        // With bargain, the remaining balance becomes BargainAmount; otherwise BargainAmount is
        // zero.
        return new()
        {
            JobsheetId = flow.Jobsheet.Id,
            CashAmount = cash,
            OnlineAmount = online,
            IsOutstanding = outstanding,
            IsBargain = bargain,
            BargainAmount = bargain ? Math.Max(0, balance) : 0,
            Comment = comment
        };
    }
}
