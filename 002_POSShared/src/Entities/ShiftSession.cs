/*
 * An entity for a till shift at an outlet, from opening to an optional close, with its cash
 * figures and sales totals by payment type. Status defaults to "Open" and ClosedAt stays null
 * until a close is recorded. It links to an optional employee shift assignment, the invoices taken
 * in it and its reconciliation lines.
 */
namespace POS.Shared.Entities;

public class ShiftSession
{
    public int Id { get; set; }
    /// <summary>
    /// An optional Guid that nothing here sets.
    /// </summary>
    public Guid? SourceOperationId { get; set; }
    public int? ClientTenantId { get; set; }
    public int OutletId { get; set; }
    public int? EmployeeShiftAssignmentId { get; set; }
    public int? ShiftTemplateId { get; set; }
    public DateTime? ScheduledStartAtUtc { get; set; }
    public DateTime? ScheduledEndAtUtc { get; set; }
    /// <summary>
    /// The opener and the closer each have a nullable user id and a nullable staff user id, plus a
    /// name string.
    /// </summary>
    public int? OpenedByUserId { get; set; }
    public int? OpenedByStaffUserId { get; set; }
    public int? ClosedByUserId { get; set; }
    public int? ClosedByStaffUserId { get; set; }
    public string ShiftNumber { get; set; } = string.Empty;
    public string OpenedByName { get; set; } = string.Empty;
    public string ClosedByName { get; set; } = string.Empty;
    public DateTime OpenedAt { get; set; }
    public DateTime? ClosedAt { get; set; }
    /// <summary>
    /// The cash and sales fields are plain stored decimals; this entity does not derive
    /// ExpectedCash or CashVariance from the others.
    /// </summary>
    public decimal OpeningCash { get; set; }
    public decimal CountedCash { get; set; }
    public decimal ExpectedCash { get; set; }
    public decimal CashVariance { get; set; }
    public decimal TotalSales { get; set; }
    public decimal CashSales { get; set; }
    public decimal CardSales { get; set; }
    public decimal UpiSales { get; set; }
    public decimal CreditSales { get; set; }
    public int InvoiceCount { get; set; }
    public int OpenParkedBills { get; set; }
    public string Status { get; set; } = "Open";
    public string Notes { get; set; } = string.Empty;
    public DateTime UpdatedAt { get; set; }

    public Outlet Outlet { get; set; } = null!;
    public EmployeeShiftAssignment? EmployeeShiftAssignment { get; set; }
    public ICollection<Invoice> Invoices { get; set; } = [];
    public ICollection<ShiftReconciliationLine> ReconciliationLines { get; set; } = [];
}
