/*
 * One costed line of a goods receipt; the product is required and the variant is optional.
 */
namespace POS.Shared.Entities;

public class GoodsReceiptNoteLine
{
    public int Id { get; set; }
    public int GoodsReceiptNoteId { get; set; }
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public decimal UnitCost { get; set; }
    public decimal LineTotal { get; set; }

    public GoodsReceiptNote GoodsReceiptNote { get; set; } = null!;
}
