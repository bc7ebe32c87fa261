/*
 * Input for creating or updating a category. The annotations make Name required with at most 100
 * characters and limit Description to 250.
 */
using System.ComponentModel.DataAnnotations;

namespace POS.Shared.Dtos;

public class CategoryUpsertDto
{
    public int Id { get; set; }
    public int? ClientTenantId { get; set; }
    public int? OutletId { get; set; }
    public int? ParentCategoryId { get; set; }
    public string? ImageSha256 { get; set; }
    /// <summary>
    /// When set, this describes a photo edit next to the current ImageSha256.
    /// </summary>
    public CataloguePhotoChangeDto? ImageChange { get; set; }
    [Required]
    [StringLength(100)]
    public string Name { get; set; } = string.Empty;

    [StringLength(250)]
    public string? Description { get; set; }

    /// <summary>
    /// Starts as an empty list, not null.
    /// </summary>
    public List<string> SubCategoryNames { get; set; } = [];
    public bool IsActive { get; set; } = true;
}
