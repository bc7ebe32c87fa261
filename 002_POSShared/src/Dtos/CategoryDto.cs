/*
 * A read model of a category with optional tenant, outlet and parent links, an image hash, and
 * product and subcategory counts.
 */
namespace POS.Shared.Dtos;

public class CategoryDto
{
    public int Id { get; set; }
    public int? ClientTenantId { get; set; }
    public int? OutletId { get; set; }
    public string? ImageSha256 { get; set; }
    public string? OutletName { get; set; }
    public int? ParentCategoryId { get; set; }
    public string? ParentCategoryName { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsActive { get; set; }
    public int ProductCount { get; set; }
    public int SubCategoryCount { get; set; }
}
