/*
 * Data shapes for the product catalogue as it passes between client and API: variants read and
 * written, small lookup lists, per-outlet stock and price, paged search results, and the outcome
 * counts of a catalogue copy. Bulk import sends rows for one outlet and gets back one result per
 * row plus totals. None of these types holds logic; every default comes from a property
 * initializer.
 */
namespace POS.Shared.Dtos;

public class ProductVariantDto
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Barcode { get; set; } = string.Empty;
    public string UniversalBarcode { get; set; } = string.Empty;
    public decimal PurchasePrice { get; set; }
    public decimal SellingPrice { get; set; }
    public bool TrackStock { get; set; }
    public int StockQuantity { get; set; }
    public int ReorderLevel { get; set; }
    public bool IsDefault { get; set; }
    public bool IsActive { get; set; }
}

/// <summary>
/// Same editable fields as ProductVariantDto but without ProductId; IsActive starts true here and
/// false on the read shape, so a variant built without setting it is active.
/// </summary>
public class ProductVariantUpsertDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Barcode { get; set; } = string.Empty;
    public string UniversalBarcode { get; set; } = string.Empty;
    public decimal PurchasePrice { get; set; }
    public decimal SellingPrice { get; set; }
    public bool TrackStock { get; set; }
    public int StockQuantity { get; set; }
    public int ReorderLevel { get; set; }
    public bool IsDefault { get; set; }
    public bool IsActive { get; set; } = true;
}

public class ProductVariantNameDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
}

public class ProductUomDto
{
    public int Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}

public class ProductCompatibilityGroupDto
{
    public int Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}

/// <summary>
/// AvailableQuantity is decimal here while a variant's StockQuantity is int, so per-outlet stock
/// can hold fractions.
/// </summary>
public class ProductOutletAvailabilityDto
{
    public int OutletId { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public bool IsActive { get; set; }
    public decimal AvailableQuantity { get; set; }
    public decimal SellingPrice { get; set; }
}

/// <summary>
/// Items holds one page of products; Page, PageSize, TotalCount and TotalPages are stored as sent
/// and are not derived here.
/// </summary>
public class ProductCatalogSearchResultDto
{
    public List<ProductDto> Items { get; set; } = new();
    public int Page { get; set; }
    public int PageSize { get; set; }
    public int TotalCount { get; set; }
    public int TotalPages { get; set; }
}

public class ProductCatalogCopyResultDto
{
    public int ProductsCreated { get; set; }
    public int ProductsAlreadyShared { get; set; }
    public int ProductsMatchedExisting { get; set; }
    public int ProductsConflicting { get; set; }
    public int ProductsFailed { get; set; }
    public List<string> Warnings { get; set; } = new();
}

public class ProductBulkImportRequestDto
{
    /// <summary>
    /// Nullable, so a request may leave the tenant unset; OutletId has no such option and defaults
    /// to 0.
    /// </summary>
    public int? ClientTenantId { get; set; }
    public int OutletId { get; set; }
    public List<ProductBulkImportRowDto> Rows { get; set; } = new();
}

// Only RowNumber and Name are read by the page; the other columns are the core product fields
// the bulk-import dialog fills.
public class ProductBulkImportRowDto
{
    public int RowNumber { get; set; }
    public string Name { get; set; } = string.Empty;
    public int CategoryId { get; set; }
    public string Barcode { get; set; } = string.Empty;
    /// <summary>
    /// A row that never sets Uom carries "Pc".
    /// </summary>
    public string Uom { get; set; } = "Pc";
    public decimal PurchasePrice { get; set; }
    public decimal SellingPrice { get; set; }
    public decimal TaxRate { get; set; }
    public int StockQuantity { get; set; }
}

public class ProductBulkImportRowResultDto
{
    public int RowNumber { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool Success { get; set; }
    public string Message { get; set; } = string.Empty;
    /// <summary>
    /// Nullable; a row result may carry no product.
    /// </summary>
    public ProductDto? Product { get; set; }
}

public class ProductBulkImportResultDto
{
    /// <summary>
    /// The three totals are independent fields, and nothing here keeps CreatedCount plus
    /// FailedCount equal to TotalRows.
    /// </summary>
    public int TotalRows { get; set; }
    public int CreatedCount { get; set; }
    public int FailedCount { get; set; }
    public List<ProductBulkImportRowResultDto> Rows { get; set; } = new();
}
