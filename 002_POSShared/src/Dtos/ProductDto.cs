/*
 * Defines the catalogue item in three forms. ProductDto is the full read model, including outlet,
 * category and compatibility group names. ProductUpsertDto is the create-or-update input, guarded
 * by data-annotation limits. ProductCatalogCopyRequestDto asks for one outlet's catalogue to be
 * copied to another within a tenant. The upsert form drops the looked-up names and the timestamps,
 * makes CatalogMasterSyncId optional and adds ImageChange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace POS.Shared.Dtos;

public class ProductDto
{
    public int Id { get; set; }

    /// <summary>
    /// Stable cross-device identity for an owner/HQ-managed catalog item.
    /// </summary>
    public Guid CatalogMasterSyncId { get; set; }

    /// <summary>
    /// Tenant and outlet ids are nullable here and on ProductUpsertDto, so an item can be carried
    /// without either.
    /// </summary>
    public int? ClientTenantId { get; set; }

    public int? OutletId { get; set; }

    public string? OutletName { get; set; }

    public int CategoryId { get; set; }

    public decimal PurchasePrice { get; set; }

    public decimal SellingPrice { get; set; }

    public decimal WholesalePrice { get; set; }

    public decimal SpecialPrice { get; set; }

    public decimal TaxRate { get; set; }

    public decimal CessRate { get; set; }

    public decimal SalesCommissionPercent { get; set; }

    public bool TrackStock { get; set; }

    public int StockQuantity { get; set; }

    public int ReorderLevel { get; set; }

    public int ReorderQuantity { get; set; }

    public int ExpiryAlertDays { get; set; }

    public int WarrantyMonths { get; set; }

    public int? CompatibilityGroupId { get; set; }

    public bool IsQuickItem { get; set; }

    public bool IsActive { get; set; }

    public DateTime CreatedAt { get; set; }

    public DateTime UpdatedAt { get; set; }

    public string Name { get; set; } = string.Empty;

    public string BarcodeLabelName { get; set; } = string.Empty;

    public string Barcode { get; set; } = string.Empty;

    public string UniversalBarcode { get; set; } = string.Empty;

    public string BrandName { get; set; } = string.Empty;

    public string CompanyName { get; set; } = string.Empty;

    public string ProductCode { get; set; } = string.Empty;

    public string FoodType { get; set; } = "Not specified";

    public string KitchenDepartment { get; set; } = string.Empty;

    public string Uom { get; set; } = string.Empty;

    public string HsnCode { get; set; } = string.Empty;

    public string GstType { get; set; } = "CGST + SGST";

    public string CategoryName { get; set; } = string.Empty;

    public string TrackingMode { get; set; } = "None";

    public string StorageLocation { get; set; } = string.Empty;

    public string CompatibilityGroupCode { get; set; } = string.Empty;

    public string CompatibilityGroupName { get; set; } = string.Empty;

    /// <summary>
    /// Declared nullable yet starts empty, so a new object holds empty text while a deserialized
    /// null can still appear.
    /// </summary>
    public string? SupportedModels { get; set; } = string.Empty;

    public string? ImageSha256 { get; set; }

    public List<ProductVariantDto> Variants { get; set; } = [];
}

public class ProductUpsertDto
{
    public int Id { get; set; }

    public Guid? CatalogMasterSyncId { get; set; }

    public int? ClientTenantId { get; set; }

    public int? OutletId { get; set; }

    /// <summary>
    /// The range starts at 1, so the default 0 fails validation and a category must be chosen.
    /// </summary>
    [Range(1, int.MaxValue)]
    public int CategoryId { get; set; }

    [Range(0, 999999)]
    public decimal PurchasePrice { get; set; }

    /// <summary>
    /// Unlike the other prices, the selling price must be at least 0.01, so a zero-priced item is
    /// rejected; every price tops out at 999999.
    /// </summary>
    [Range(0.01, 999999)]
    public decimal SellingPrice { get; set; }

    [Range(0, 999999)]
    public decimal WholesalePrice { get; set; }

    [Range(0, 999999)]
    public decimal SpecialPrice { get; set; }

    /// <summary>
    /// Tax rate, cess rate and commission share an inclusive 0 to 100 bound.
    /// </summary>
    [Range(0, 100)]
    public decimal TaxRate { get; set; }

    [Range(0, 100)]
    public decimal CessRate { get; set; }

    [Range(0, 100)]
    public decimal SalesCommissionPercent { get; set; }

    /// <summary>
    /// Input stock values may not be negative, though ProductDto.StockQuantity carries no such
    /// limit.
    /// </summary>
    [Range(0, int.MaxValue)]
    public int StockQuantity { get; set; }

    [Range(0, int.MaxValue)]
    public int ReorderLevel { get; set; }

    [Range(0, int.MaxValue)]
    public int ReorderQuantity { get; set; }

    /// <summary>
    /// At most 3650 days of expiry warning, about ten years; the warranty below allows up to 240
    /// months, which is 20 years.
    /// </summary>
    [Range(0, 3650)]
    public int ExpiryAlertDays { get; set; }

    [Range(0, 240)]
    public int WarrantyMonths { get; set; }

    public int? CompatibilityGroupId { get; set; }

    public bool IsQuickItem { get; set; }

    public string? ImageSha256 { get; set; }

    public CataloguePhotoChangeDto? ImageChange { get; set; }

    /// <summary>
    /// Required rejects null, empty and whitespace-only names, and StringLength caps them at 140
    /// characters. The other text fields have only a maximum length, so they may be left empty.
    /// </summary>
    [Required]
    [StringLength(140)]
    public string Name { get; set; } = string.Empty;

    [StringLength(80)]
    public string BarcodeLabelName { get; set; } = string.Empty;

    [StringLength(64)]
    public string Barcode { get; set; } = string.Empty;

    [StringLength(64)]
    public string UniversalBarcode { get; set; } = string.Empty;

    [StringLength(80)]
    public string BrandName { get; set; } = string.Empty;

    [StringLength(120)]
    public string CompanyName { get; set; } = string.Empty;

    [StringLength(60)]
    public string ProductCode { get; set; } = string.Empty;

    [StringLength(30)]
    public string FoodType { get; set; } = "Not specified";

    [StringLength(80)]
    public string KitchenDepartment { get; set; } = string.Empty;

    /// <summary>
    /// Upsert defaults differ from the read model: Uom starts as Pc here but empty on ProductDto,
    /// and TrackStock and IsActive start true here but false there.
    /// </summary>
    [StringLength(30)]
    public string Uom { get; set; } = "Pc";

    [StringLength(40)]
    public string HsnCode { get; set; } = string.Empty;

    [StringLength(30)]
    public string GstType { get; set; } = "CGST + SGST";

    public bool TrackStock { get; set; } = true;

    [StringLength(20)]
    public string TrackingMode { get; set; } = "None";

    [StringLength(80)]
    public string StorageLocation { get; set; } = string.Empty;

    [StringLength(40)]
    public string CompatibilityGroupCode { get; set; } = string.Empty;

    public bool IsActive { get; set; } = true;

    public List<ProductVariantUpsertDto> Variants { get; set; } = [];
}

public sealed class ProductCatalogCopyRequestDto
{
    /// <summary>
    /// All three ids must be at least 1, so unset zero values fail validation.
    /// </summary>
    [Range(1, int.MaxValue)]
    public int ClientTenantId { get; set; }

    [Range(1, int.MaxValue)]
    public int SourceOutletId { get; set; }

    [Range(1, int.MaxValue)]
    public int DestinationOutletId { get; set; }

    /// <summary>
    /// The attribute must match the whole string and is case-sensitive, so only Zero or
    /// CopyQuantities pass; Zero is the default.
    /// </summary>
    [RegularExpression("Zero|CopyQuantities")]
    public string StockMode { get; set; } = "Zero";

    /// <summary>
    /// Confirms that the destination outlet has already been physically stocked.
    /// </summary>
    public bool PhysicalStockConfirmed { get; set; }
}
