/*
 * A product in a category with a price, an active flag and its variants; OutletId is optional.
 */
namespace POS.Shared.Entities;

public class Product
{
    public int Id { get; set; }
    public int? OutletId { get; set; }
    public int CategoryId { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal SellingPrice { get; set; }
    public bool IsActive { get; set; }

    public ICollection<ProductVariant> Variants { get; set; } = [];
}
