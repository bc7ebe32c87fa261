/*
 * An entity for a return of goods to a supplier against a goods receipt note, with its outlet,
 * supplier and return lines. SyncId gets a new Guid at construction and IsPosted starts false.
 * ItemCount and TotalAmount are stored values, not computed here.
 */
namespace POS.Shared.Entities;

public class PurchaseReturn
{
    public int Id { get; set; }
    public Guid SyncId { get; set; } = Guid.NewGuid();
    public bool IsPosted { get; set; } = false;
    public int? ClientTenantId { get; set; }
    public int GoodsReceiptNoteId { get; set; }
    public int OutletId { get; set; }
    public int SupplierId { get; set; }
    public string ReturnNumber { get; set; } = string.Empty;
    public DateTime ReturnDate { get; set; }
    public int ItemCount { get; set; }
    public decimal TotalAmount { get; set; }
    public string Reason { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }

    public GoodsReceiptNote GoodsReceiptNote { get; set; } = null!;
    public Outlet Outlet { get; set; } = null!;
    public Supplier Supplier { get; set; } = null!;
    public ICollection<PurchaseReturnLine> Lines { get; set; } = [];
}
