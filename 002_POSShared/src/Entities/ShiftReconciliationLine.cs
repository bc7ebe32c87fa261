/*
 * One payment-mode row of a shift's reconciliation. It compares the system amount with a manually
 * entered amount, stores their difference, and is ordered by DisplayOrder under its ShiftSession.
 */
namespace POS.Shared.Entities;

public class ShiftReconciliationLine
{
    public int Id { get; set; }
    public int? ClientTenantId { get; set; }
    public int OutletId { get; set; }
    public int ShiftSessionId { get; set; }
    public string PaymentMode { get; set; } = string.Empty;
    public string PaymentLabel { get; set; } = string.Empty;
    public decimal SystemAmount { get; set; }
    public decimal ManualAmount { get; set; }
    public decimal Difference { get; set; }
    public int DisplayOrder { get; set; }
    public string Note { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }

    public ShiftSession ShiftSession { get; set; } = null!;
}
