/*
 * A variant with its own name, price and active flag; Product stays null! until it is assigned.
 */
namespace POS.Shared.Entities;

public class ProductVariant
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal SellingPrice { get; set; }
    public bool IsActive { get; set; }

    public Product Product { get; set; } = null!;
}
