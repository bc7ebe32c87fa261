/*
 * A goods receipt from a supplier at an outlet, with its totals and lines.
 */
namespace POS.Shared.Entities;

public class GoodsReceiptNote
{
    public int Id { get; set; }
    public int? ClientTenantId { get; set; }
    public int OutletId { get; set; }
    public int SupplierId { get; set; }
    public string GrnNumber { get; set; } = string.Empty;
    public string SupplierInvoiceNumber { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public DateTime ReceivedDate { get; set; }
    public decimal TotalAmount { get; set; }
    public DateTime UpdatedAt { get; set; }

    /// <summary>
    /// Declared non-nullable but initialized to null!, so it holds a supplier only once assigned;
    /// Lines instead starts as an empty collection.
    /// </summary>
    public Supplier Supplier { get; set; } = null!;
    public ICollection<GoodsReceiptNoteLine> Lines { get; set; } = [];
}
