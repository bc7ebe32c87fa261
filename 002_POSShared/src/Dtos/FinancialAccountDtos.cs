/*
 * Shapes for financial accounts and for reconciling a counted cash amount against the ledger
 * balance; the result reports the before and after ledger amounts and whether an adjustment was
 * posted.
 */
namespace POS.Shared.Dtos;

public class FinancialAccountDto
{
    public int Id { get; set; }
    /// <summary>
    /// Nullable, so an account can exist without an outlet.
    /// </summary>
    public int? OutletId { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public decimal Balance { get; set; }
    public bool IsActive { get; set; }
}

public class CashCountReconciliationRequestDto
{
    public int OutletId { get; set; }
    public int CashAccountId { get; set; }
    public decimal CountedAmount { get; set; }
    public string ReferenceNumber { get; set; } = string.Empty;
    public string Reason { get; set; } = string.Empty;
}

public class CashCountReconciliationResultDto
{
    public int OutletId { get; set; }
    public int CashAccountId { get; set; }
    public decimal LedgerAmountBefore { get; set; }
    public decimal CountedAmount { get; set; }
    /// <summary>
    /// Kept beside LedgerAmountBefore and CountedAmount, with AdjustmentDirection as separate text;
    /// for example, a ledger of 1000 and a count of 950 leave a gap of 50.
    /// </summary>
    public decimal Difference { get; set; }
    public string AdjustmentDirection { get; set; } = string.Empty;
    public bool AdjustmentPosted { get; set; }
    public decimal LedgerAmountAfter { get; set; }
}
