/*
 * Records one stock change for a product or variant. It holds the movement type, quantity, reason,
 * and the reference type and id of the document behind the change. The outlet is optional.
 */
using POS.Shared.Enums;

namespace POS.Shared.Entities;

public class StockMovement
{
    public int Id { get; set; }
    public int? ClientTenantId { get; set; }
    public int? OutletId { get; set; }
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public StockMovementType MovementType { get; set; }
    public int Quantity { get; set; }
    public string Reason { get; set; } = string.Empty;
    public ReferenceType ReferenceType { get; set; }
    public int ReferenceId { get; set; }
    public DateTime CreatedAt { get; set; }

    public Outlet? Outlet { get; set; }
    public Product Product { get; set; } = null!;
    public ProductVariant? ProductVariant { get; set; }
}
