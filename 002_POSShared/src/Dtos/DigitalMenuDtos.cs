/*
 * Shapes for a table's digital menu and the order placed from it. The menu lists categories with
 * item counts and items with optional variants. An order names a table code and lines by product,
 * optional variant and quantity. The result returns a token, the table, an item count and a total.
 */
namespace POS.Shared.Dtos;

public class DigitalMenuDto
{
    public string OutletName { get; set; } = string.Empty;
    public string TableCode { get; set; } = string.Empty;
    public List<DigitalMenuCategoryDto> Categories { get; set; } = [];
    /// <summary>
    /// Items sit in one flat list beside Categories and refer to a category by its CategoryName
    /// text, not by an id.
    /// </summary>
    public List<DigitalMenuItemDto> Items { get; set; } = [];
}

public class DigitalMenuCategoryDto
{
    public string Name { get; set; } = string.Empty;
    public int ItemCount { get; set; }
}

public class DigitalMenuItemDto
{
    public int ProductId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string CategoryName { get; set; } = string.Empty;
    public string FoodType { get; set; } = string.Empty;
    public decimal Price { get; set; }
    public bool IsAvailable { get; set; }
    public List<DigitalMenuVariantDto> Variants { get; set; } = [];
}

public class DigitalMenuVariantDto
{
    public int ProductVariantId { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal Price { get; set; }
    public bool IsAvailable { get; set; }
}

public class DigitalMenuOrderRequestDto
{
    public string TableCode { get; set; } = string.Empty;
    public List<DigitalMenuOrderLineDto> Items { get; set; } = [];
}

public class DigitalMenuOrderLineDto
{
    public int ProductId { get; set; }
    /// <summary>
    /// Nullable, so an order line can name a product without choosing one of its variants.
    /// </summary>
    public int? ProductVariantId { get; set; }
    public int Quantity { get; set; }
}

public class DigitalMenuOrderResultDto
{
    public string Token { get; set; } = string.Empty;
    public string TableCode { get; set; } = string.Empty;
    public int ItemCount { get; set; }
    public decimal Total { get; set; }
}
