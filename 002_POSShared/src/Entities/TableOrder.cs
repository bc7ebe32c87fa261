/*
 * An entity for an order on a dining table, with an optional customer, its items, discount, tax
 * and amount paid. Its assignment fields match those of BillAssignmentDto and share the same
 * "Counter Desk" defaults. SyncId gets a new Guid at construction.
 */
namespace POS.Shared.Entities;

public class TableOrder
{
    public int Id { get; set; }
    public Guid SyncId { get; set; } = Guid.NewGuid();
    public int DiningTableId { get; set; }
    public int? CustomerId { get; set; }
    public string Token { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to "Dine In", and OrderSource defaults to "POS". AcceptedAt, RejectedAt and
    /// ClosedAt stay null until set.
    /// </summary>
    public string ServiceMode { get; set; } = "Dine In";
    public string AssignedTo { get; set; } = "Counter Desk";
    public string AssignedRole { get; set; } = "Counter Desk";
    public int? AssignedStaffUserId { get; set; }
    public string? AssignedStaffName { get; set; }
    public DateTime? AcceptedAt { get; set; }
    public DateTime? RejectedAt { get; set; }
    public decimal Discount { get; set; }
    public decimal Tax { get; set; }
    public decimal AmountPaid { get; set; }
    public bool IsSalesReturn { get; set; }
    public string OrderSource { get; set; } = "POS";
    public string ExternalOrderStatus { get; set; } = string.Empty;
    public DateTime StartedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
    public DateTime? ClosedAt { get; set; }

    public DiningTable DiningTable { get; set; } = null!;
    public Customer? Customer { get; set; }
    public ICollection<TableOrderItem> Items { get; set; } = [];
}
