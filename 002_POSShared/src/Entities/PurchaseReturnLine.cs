/*
 * One line of a purchase return, tied to the receipt line it returns against, to the product, and
 * optionally to a variant. The product and variant names are stored as text. Tax is split into
 * CGST, SGST, UTGST, IGST and cess amounts, each held separately.
 */
namespace POS.Shared.Entities;

public class PurchaseReturnLine
{
    public int Id { get; set; }
    public int PurchaseReturnId { get; set; }
    public int GoodsReceiptNoteLineId { get; set; }
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public string ProductNameSnapshot { get; set; } = string.Empty;
    public string VariantNameSnapshot { get; set; } = string.Empty;
    public int QuantityReturned { get; set; }
    public decimal UnitCost { get; set; }
    public decimal LineTotal { get; set; }
    public decimal CgstAmount { get; set; }
    public decimal SgstAmount { get; set; }
    public decimal UtgstAmount { get; set; }
    public decimal IgstAmount { get; set; }
    public decimal CessAmount { get; set; }
    /// <summary>
    /// Holds a JSON array as text and defaults to the empty array "[]".
    /// </summary>
    public string SerialNumbersJson { get; set; } = "[]";

    public PurchaseReturn PurchaseReturn { get; set; } = null!;
    public GoodsReceiptNoteLine GoodsReceiptNoteLine { get; set; } = null!;
    public Product Product { get; set; } = null!;
    public ProductVariant? ProductVariant { get; set; }
}
