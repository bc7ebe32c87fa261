/*
 * Data holder for one product row of a barcode print review; Quantity starts at 1 rather than 0.
 */
namespace POS.Shared.Models;

public sealed class BarcodePrintReviewItem
{
    public int ProductId { get; set; }

    public string ProductName { get; set; } = string.Empty;

    public string LabelName { get; set; } = string.Empty;

    public string Barcode { get; set; } = string.Empty;

    public int Quantity { get; set; } = 1;

    public decimal SellingPrice { get; set; }
}
