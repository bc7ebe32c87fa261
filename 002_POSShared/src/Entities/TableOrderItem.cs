/*
 * One line of a table order: a product, an optional variant, a quantity and a unit price, with a
 * note that defaults to "Regular".
 */
namespace POS.Shared.Entities;

public class TableOrderItem
{
    public int Id { get; set; }
    public int TableOrderId { get; set; }
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public string Note { get; set; } = "Regular";
    public int Quantity { get; set; }
    public decimal UnitPrice { get; set; }

    public TableOrder TableOrder { get; set; } = null!;
    public Product Product { get; set; } = null!;
    public ProductVariant? ProductVariant { get; set; }
}
