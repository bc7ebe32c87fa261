// Stands in for the cloud POS API: the product catalogue (categories, products, their lookups and
// photos), the workspace experience and the customer-facing digital menu with its orders.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using POS.Shared.Dtos;
using SkiaSharp;

namespace PosApi;

public sealed partial class SeedData
{
    /// <summary>Each category belongs to one outlet.</summary>
    public List<CategoryDto> Categories { get; set; } = [];
    /// <summary>Each product belongs to one outlet; copies in other outlets share its CatalogMasterSyncId.</summary>
    public List<ProductDto> Products { get; set; } = [];
    public List<ProductVariantNameDto> ProductVariantNames { get; set; } = [];
    public List<ProductUomDto> ProductUoms { get; set; } = [];
    /// <summary>Client tenant id → its compatibility (fitment) groups.</summary>
    public Dictionary<int, List<ProductCompatibilityGroupDto>> ProductCompatibilityGroups { get; set; } = [];
    /// <summary>Client tenant id → the feature codes enabled in its workspace.</summary>
    public Dictionary<int, List<string>> WorkspaceFeatures { get; set; } = [];

    /// <summary>Product id → its photo. Written by the app, not seeded.</summary>
    [JsonIgnore] public Dictionary<int, CataloguePhotoDto> ProductPhotos { get; } = [];
    /// <summary>Orders placed from the digital menu. Written by the app, not seeded.</summary>
    [JsonIgnore] public List<DigitalMenuOrderRecord> DigitalMenuOrders { get; } = [];
}

public sealed record DigitalMenuOrderRecord(
    string Token, int OutletId, string TableCode, List<DigitalMenuOrderLineDto> Items, decimal Total, DateTime PlacedAtUtc);

public sealed partial class Store
{
    private static readonly JsonSerializerOptions CopyJson = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    /// <summary>A value of one type copied into another through their JSON (same property names).</summary>
    private static T Copy<T>(object value) => JsonSerializer.Deserialize<T>(JsonSerializer.SerializeToUtf8Bytes(value, CopyJson), CopyJson)!;

    private static HashSet<int> OutletIdsOf(SeedData d, UserRecord user) => OutletsOf(d, user).Select(o => o.Id).ToHashSet();

    private static ProductDto? VisibleProduct(SeedData d, UserRecord user, int id)
        => d.Products.FirstOrDefault(p => p.Id == id && p.OutletId is { } outlet && OutletIdsOf(d, user).Contains(outlet));

    private static int NextVariantId(SeedData d) => d.Products.SelectMany(p => p.Variants).Select(v => v.Id).DefaultIfEmpty().Max() + 1;

    // --- Workspace -------------------------------------------------------------------------------

    public WorkspaceExperienceDto WorkspaceExperience(UserRecord user) => Read(d => new WorkspaceExperienceDto
    {
        BusinessProfileCode = d.Clients.FirstOrDefault(c => c.Id == user.ClientTenantId)?.BusinessProfileCode ?? string.Empty,
        EnabledFeatureCodes = user.ClientTenantId is { } tenant && d.WorkspaceFeatures.TryGetValue(tenant, out var codes) ? [.. codes] : [],
    });

    // --- Catalogue reads -------------------------------------------------------------------------

    public List<CategoryDto> CategoriesOf(UserRecord user, int? clientId, int? outletId) => Read(d =>
    {
        var outlets = OutletsOf(d, user)
            .Where(o => (clientId is null || o.ClientTenantId == clientId) && (outletId is null || o.Id == outletId))
            .ToDictionary(o => o.Id);
        return d.Categories.Where(c => c.OutletId is { } id && outlets.ContainsKey(id)).Select(c =>
        {
            var category = Copy<CategoryDto>(c);
            category.OutletName = outlets[c.OutletId!.Value].Name;
            category.ParentCategoryName = d.Categories.FirstOrDefault(p => p.Id == c.ParentCategoryId)?.Name;
            category.ProductCount = d.Products.Count(p => p.CategoryId == c.Id);
            category.SubCategoryCount = d.Categories.Count(s => s.ParentCategoryId == c.Id);
            return category;
        }).ToList();
    });

    public List<ProductDto> ProductsOf(UserRecord user, string? search, int? categoryId, int? clientId, int? outletId) => Read(d =>
    {
        var outletIds = OutletsOf(d, user)
            .Where(o => (clientId is null || o.ClientTenantId == clientId) && (outletId is null || o.Id == outletId))
            .Select(o => o.Id)
            .ToHashSet();
        var text = search?.Trim() ?? string.Empty;
        return d.Products
            .Where(p => p.OutletId is { } id && outletIds.Contains(id))
            .Where(p => categoryId is null || p.CategoryId == categoryId)
            .Where(p => text.Length == 0 || p.Name.Contains(text, StringComparison.OrdinalIgnoreCase)
                        || p.Barcode.Contains(text, StringComparison.OrdinalIgnoreCase))
            .Select(p => ToDto(d, p))
            .ToList();
    });

    /// <summary>A copy of the stored product with the names it refers to filled in.</summary>
    private static ProductDto ToDto(SeedData d, ProductDto stored)
    {
        var product = Copy<ProductDto>(stored);
        product.CategoryName = d.Categories.FirstOrDefault(c => c.Id == stored.CategoryId)?.Name ?? string.Empty;
        product.OutletName = d.Outlets.FirstOrDefault(o => o.Id == stored.OutletId)?.Name;
        return product;
    }

    public List<ProductVariantNameDto> VariantNames() => Read(d => d.ProductVariantNames.OrderBy(v => v.Name).ToList());

    public List<ProductUomDto> Uoms() => Read(d => d.ProductUoms.ToList());

    /// <summary>A ClientUser gets its own tenant's groups; a SuperAdmin gets the given client's.</summary>
    public List<ProductCompatibilityGroupDto> CompatibilityGroups(UserRecord user, int? clientId) => Read(d =>
        (user.IsSuperAdmin ? clientId : user.ClientTenantId) is { } tenant
        && d.ProductCompatibilityGroups.TryGetValue(tenant, out var groups) ? groups.ToList() : []);

    /// <summary>The product's copies in the user's outlets (those sharing its catalogue identity).</summary>
    public List<ProductOutletAvailabilityDto>? OutletAvailability(UserRecord user, int id) => Read(d =>
    {
        if (VisibleProduct(d, user, id) is not { } product) return null;
        return OutletsOf(d, user)
            .SelectMany(o => d.Products
                .Where(p => p.OutletId == o.Id && p.CatalogMasterSyncId == product.CatalogMasterSyncId)
                .Select(p => new ProductOutletAvailabilityDto
                {
                    OutletId = o.Id,
                    OutletName = o.Name,
                    IsActive = o.IsActive && p.IsActive,
                    AvailableQuantity = p.Variants.Any(v => v.IsActive)
                        ? p.Variants.Where(v => v.IsActive).Sum(v => v.StockQuantity)
                        : p.StockQuantity,
                    SellingPrice = p.SellingPrice,
                }))
            .ToList();
    });

    // --- Catalogue writes ------------------------------------------------------------------------

    /// <summary>Creates (id 0) or updates a product in one of the user's outlets.</summary>
    public (ProductDto? Product, int Status, string Error) SaveProduct(UserRecord user, int id, ProductUpsertDto model) => Write(d =>
    {
        var (saved, status, error) = SaveProduct(d, user, id, model);
        if (saved is null || id != 0 || model.ImageChange is not { ContentBase64: not null } photo) return (saved, status, error);
        // A new product's photo comes with it; a photo that is refused leaves no product behind.
        var stored = d.Products.First(p => p.Id == saved.Id);
        var (_, photoStatus, photoError) = SetPhoto(d, stored, photo);
        if (photoError.Length == 0) return (ToDto(d, stored), status, error);
        d.Products.Remove(stored);
        return (null, photoStatus, photoError);
    });

    private (ProductDto? Product, int Status, string Error) SaveProduct(SeedData d, UserRecord user, int id, ProductUpsertDto model)
    {
        if (string.IsNullOrWhiteSpace(model.Name)) return (null, 400, "Enter the product name.");
        var existing = id == 0 ? null : VisibleProduct(d, user, id);
        if (id != 0 && existing is null) return (null, 404, "The product was not found.");
        var outletId = model.OutletId ?? existing?.OutletId;
        var outlet = OutletsOf(d, user).FirstOrDefault(o => o.Id == outletId);
        if (outlet is null) return (null, 400, "Choose one of your outlets.");
        if (!d.Categories.Any(c => c.Id == model.CategoryId && c.OutletId == outlet.Id))
            return (null, 400, "Choose a category of this outlet.");
        if (model.SellingPrice <= 0) return (null, 400, "Enter a selling price above zero.");
        if (model.Variants.Any(v => string.IsNullOrWhiteSpace(v.Name))) return (null, 400, "Enter a name for every variant.");

        var product = Copy<ProductDto>(model);
        var now = UtcNow;
        product.Id = existing?.Id ?? d.Products.Select(p => p.Id).DefaultIfEmpty(100).Max() + 1;
        product.Name = model.Name.Trim();
        product.OutletId = outlet.Id;
        product.ClientTenantId = outlet.ClientTenantId;
        product.CatalogMasterSyncId = existing?.CatalogMasterSyncId ?? Guid.NewGuid();
        product.CreatedAt = existing?.CreatedAt ?? now;
        product.UpdatedAt = now;
        product.ImageSha256 = existing?.ImageSha256;
        product.CompatibilityGroupName = d.ProductCompatibilityGroups.GetValueOrDefault(outlet.ClientTenantId ?? 0)?
            .FirstOrDefault(g => g.Id == model.CompatibilityGroupId)?.Name ?? string.Empty;
        var nextVariantId = NextVariantId(d);
        foreach (var variant in product.Variants)
        {
            variant.ProductId = product.Id;
            if (variant.Id == 0) variant.Id = nextVariantId++;
        }

        if (existing is not null) d.Products.Remove(existing);
        d.Products.Add(product);
        return (ToDto(d, product), 200, string.Empty);
    }

    /// <summary>Each row is saved as a product of the request's outlet; a refused row does not stop the others.</summary>
    public ProductBulkImportResultDto BulkImport(UserRecord user, ProductBulkImportRequestDto request) => Write(d =>
    {
        var rows = request.Rows.Select(row =>
        {
            var model = new ProductUpsertDto
            {
                OutletId = request.OutletId,
                Name = row.Name,
                CategoryId = row.CategoryId,
                Barcode = row.Barcode.Trim(),
                Uom = row.Uom,
                PurchasePrice = row.PurchasePrice,
                SellingPrice = row.SellingPrice,
                TaxRate = row.TaxRate,
                StockQuantity = row.StockQuantity,
            };
            var (product, _, error) = SaveProduct(d, user, 0, model);
            return new ProductBulkImportRowResultDto
            {
                RowNumber = row.RowNumber,
                Name = row.Name,
                Success = product is not null,
                Message = product is null ? error : "Created.",
                Product = product,
            };
        }).ToList();
        return new ProductBulkImportResultDto
        {
            TotalRows = rows.Count,
            CreatedCount = rows.Count(r => r.Success),
            FailedCount = rows.Count(r => !r.Success),
            Rows = rows,
        };
    });

    /// <summary>
    /// Copies the source outlet's products into the destination. A product the destination already
    /// shares (same catalogue identity) or holds under the same name is skipped; one whose barcode or
    /// product code is taken there is a conflict. Categories are matched by name, created when missing.
    /// </summary>
    public (ProductCatalogCopyResultDto? Result, int Status, string Error) CopyToOutlet(UserRecord user, ProductCatalogCopyRequestDto request) => Write(d =>
    {
        var outlets = OutletsOf(d, user).ToList();
        var source = outlets.FirstOrDefault(o => o.Id == request.SourceOutletId);
        var destination = outlets.FirstOrDefault(o => o.Id == request.DestinationOutletId);
        if (source is null || destination is null) return (null, 400, "Choose two of your outlets.");
        if (source.Id == destination.Id) return (null, 400, "Choose a source outlet other than the destination.");
        if (source.ClientTenantId != destination.ClientTenantId) return (null, 400, "Products can only be shared between outlets of one business.");
        if (request.StockMode is not ("Zero" or "CopyQuantities")) return (null, 400, "Choose how stock is copied.");
        if (request.StockMode == "CopyQuantities" && !request.PhysicalStockConfirmed)
            return (null, 400, "Confirm that the destination outlet holds the copied quantities.");

        var result = new ProductCatalogCopyResultDto();
        var nextVariantId = NextVariantId(d);
        foreach (var product in d.Products.Where(p => p.OutletId == source.Id).ToList())
        {
            var held = d.Products.Where(p => p.OutletId == destination.Id).ToList();
            if (held.Any(p => p.CatalogMasterSyncId == product.CatalogMasterSyncId)) { result.ProductsAlreadyShared++; continue; }
            if (held.Any(p => p.Name.Equals(product.Name, StringComparison.OrdinalIgnoreCase))) { result.ProductsMatchedExisting++; continue; }
            if (held.FirstOrDefault(p => (product.Barcode.Length > 0 && p.Barcode == product.Barcode)
                                         || (product.ProductCode.Length > 0 && p.ProductCode == product.ProductCode)) is { } taken)
            {
                result.ProductsConflicting++;
                result.Warnings.Add($"{product.Name}: its barcode or product code is used by {taken.Name}.");
                continue;
            }

            var category = d.Categories.First(c => c.Id == product.CategoryId);
            var target = d.Categories.FirstOrDefault(c => c.OutletId == destination.Id && c.Name.Equals(category.Name, StringComparison.OrdinalIgnoreCase));
            if (target is null)
            {
                target = Copy<CategoryDto>(category);
                target.Id = d.Categories.Max(c => c.Id) + 1;
                target.OutletId = destination.Id;
                target.ParentCategoryId = null;
                d.Categories.Add(target);
            }

            var copy = Copy<ProductDto>(product);
            copy.Id = d.Products.Max(p => p.Id) + 1;
            copy.OutletId = destination.Id;
            copy.CategoryId = target.Id;
            copy.CreatedAt = copy.UpdatedAt = UtcNow;
            var keepStock = request.StockMode == "CopyQuantities";
            if (!keepStock) copy.StockQuantity = 0;
            foreach (var variant in copy.Variants)
            {
                variant.Id = nextVariantId++;
                variant.ProductId = copy.Id;
                if (!keepStock) variant.StockQuantity = 0;
            }
            if (d.ProductPhotos.TryGetValue(product.Id, out var photo)) d.ProductPhotos[copy.Id] = photo;
            d.Products.Add(copy);
            result.ProductsCreated++;
        }
        return (result, 200, string.Empty);
    });

    public bool DeleteProduct(UserRecord user, int id) => Write(d =>
    {
        if (VisibleProduct(d, user, id) is not { } product) return false;
        d.Products.Remove(product);
        d.ProductPhotos.Remove(id);
        return true;
    });

    // --- Photos ----------------------------------------------------------------------------------

    /// <summary>Null when the product has no photo; NotFound when the product is not the user's.</summary>
    public (bool Found, CataloguePhotoDto? Photo) ProductPhoto(UserRecord user, int id) => Read(d =>
        VisibleProduct(d, user, id) is null ? (false, null) : (true, d.ProductPhotos.GetValueOrDefault(id)));

    public (string? Hash, int Status, string Error) SaveProductPhoto(UserRecord user, int id, CataloguePhotoChangeDto change) => Write(d =>
        VisibleProduct(d, user, id) is { } product ? SetPhoto(d, product, change) : (null, 404, "The product was not found."));

    /// <summary>
    /// The change must name the photo it replaces (its hash, or none). The upload (JPG, PNG or WebP,
    /// at most 3 MB) is stored as a JPEG thumbnail within the photo limit.
    /// </summary>
    private static (string? Hash, int Status, string Error) SetPhoto(SeedData d, ProductDto product, CataloguePhotoChangeDto change)
    {
        if (!string.Equals(product.ImageSha256 ?? string.Empty, change.ExpectedSha256 ?? string.Empty, StringComparison.OrdinalIgnoreCase))
            return (null, 409, "The photo was changed elsewhere. Reload the catalogue and try again.");
        if (change.Remove)
        {
            d.ProductPhotos.Remove(product.Id);
            product.ImageSha256 = null;
            return (null, 200, string.Empty);
        }

        byte[] bytes;
        try { bytes = Convert.FromBase64String(change.ContentBase64 ?? string.Empty); }
        catch (FormatException) { return (null, 400, "The photo could not be read."); }
        if (bytes.Length > 3 * 1024 * 1024) return (null, 400, "Choose a photo of at most 3 MB.");
        bytes = Thumbnail(bytes);
        if (bytes.Length == 0) return (null, 400, "The photo could not be read. Choose a JPG, PNG or WebP photo.");
        var hash = Convert.ToHexString(SHA256.HashData(bytes));
        d.ProductPhotos[product.Id] = new CataloguePhotoDto(Convert.ToBase64String(bytes), hash, bytes.Length);
        product.ImageSha256 = hash;
        return (hash, 200, string.Empty);
    }

    /// <summary>
    /// The upload scaled down and encoded as a JPEG of at most <see cref="CataloguePhotoDto.MaxBytes"/>:
    /// the quality is lowered first, then the size. Empty when it is not a JPG, PNG or WebP image.
    /// </summary>
    private static byte[] Thumbnail(byte[] upload)
    {
        using var codec = SKCodec.Create(new MemoryStream(upload));
        if (codec is null || codec.EncodedFormat is not (SKEncodedImageFormat.Jpeg or SKEncodedImageFormat.Png or SKEncodedImageFormat.Webp)) return [];
        using var original = SKBitmap.Decode(codec);
        if (original is null) return [];
        for (var edge = 512; ; edge = edge * 3 / 4)
        {
            var scale = Math.Min(1f, (float)edge / Math.Max(original.Width, original.Height));
            var info = new SKImageInfo(Math.Max(1, (int)(original.Width * scale)), Math.Max(1, (int)(original.Height * scale)));
            using var surface = SKSurface.Create(info);
            // Transparent parts of a PNG or WebP become white, as JPEG has no transparency.
            surface.Canvas.Clear(SKColors.White);
            using (var image = SKImage.FromBitmap(original))
                surface.Canvas.DrawImage(image, SKRect.Create(info.Width, info.Height), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
            using var snapshot = surface.Snapshot();
            for (var quality = 85; quality >= 40; quality -= 15)
            {
                using var jpeg = snapshot.Encode(SKEncodedImageFormat.Jpeg, quality);
                if (jpeg.Size <= CataloguePhotoDto.MaxBytes) return jpeg.ToArray();
            }
        }
    }

    // --- Digital menu (anonymous) ----------------------------------------------------------------

    /// <summary>The active products of an active outlet; null for an unknown or inactive outlet.</summary>
    public DigitalMenuDto? DigitalMenu(int outletId, string? table) => Read(d =>
    {
        if (d.Outlets.FirstOrDefault(o => o.Id == outletId && o.IsActive) is not { } outlet) return null;
        var categories = d.Categories.Where(c => c.OutletId == outletId && c.IsActive).OrderBy(c => c.Name).ToList();
        var items = categories
            .SelectMany(c => d.Products
                .Where(p => p.OutletId == outletId && p.CategoryId == c.Id && p.IsActive)
                .OrderBy(p => p.Name)
                .Select(p => new DigitalMenuItemDto
                {
                    ProductId = p.Id,
                    ProductName = p.Name,
                    CategoryName = c.Name,
                    FoodType = p.FoodType,
                    Price = p.SellingPrice,
                    IsAvailable = !p.TrackStock || p.StockQuantity > 0,
                    Variants = p.Variants.Where(v => v.IsActive).OrderByDescending(v => v.IsDefault).Select(v => new DigitalMenuVariantDto
                    {
                        ProductVariantId = v.Id,
                        Name = v.Name,
                        Price = v.SellingPrice,
                        IsAvailable = !v.TrackStock || v.StockQuantity > 0,
                    }).ToList(),
                }))
            .ToList();
        return new DigitalMenuDto
        {
            OutletName = outlet.Name,
            TableCode = table?.Trim() ?? string.Empty,
            Categories = categories
                .Select(c => new DigitalMenuCategoryDto { Name = c.Name, ItemCount = items.Count(i => i.CategoryName == c.Name) })
                .Where(c => c.ItemCount > 0)
                .ToList(),
            Items = items,
        };
    });

    /// <summary>Prices the order from the menu and keeps it; every line must be available to order.</summary>
    public (DigitalMenuOrderResultDto? Result, int Status, string Error) PlaceDigitalMenuOrder(int outletId, DigitalMenuOrderRequestDto request)
    {
        var menu = DigitalMenu(outletId, request.TableCode);
        if (menu is null) return (null, 404, "This menu is not available.");
        if (request.Items.Count == 0) return (null, 400, "Add at least one item to the order.");
        decimal total = 0;
        foreach (var line in request.Items)
        {
            var item = menu.Items.FirstOrDefault(i => i.ProductId == line.ProductId);
            if (item is null) return (null, 400, "An item in the order is no longer on the menu.");
            if (line.Quantity < 1) return (null, 400, $"Choose a quantity for {item.ProductName}.");
            var variant = item.Variants.FirstOrDefault(v => v.ProductVariantId == line.ProductVariantId);
            if (item.Variants.Count > 0 && variant is null) return (null, 400, $"Choose a size for {item.ProductName}.");
            if (!(variant?.IsAvailable ?? item.IsAvailable)) return (null, 400, $"{item.ProductName} is not available right now.");
            total += line.Quantity * (variant?.Price ?? item.Price);
        }

        return Write(d =>
        {
            var token = $"DM-{d.DigitalMenuOrders.Count(o => o.OutletId == outletId) + 1:0000}";
            var table = string.IsNullOrWhiteSpace(request.TableCode) ? "Counter" : request.TableCode.Trim();
            d.DigitalMenuOrders.Add(new DigitalMenuOrderRecord(token, outletId, table, request.Items, total, UtcNow));
            return ((DigitalMenuOrderResultDto?)new DigitalMenuOrderResultDto
            {
                Token = token,
                TableCode = table,
                ItemCount = request.Items.Sum(i => i.Quantity),
                Total = total,
            }, 200, string.Empty);
        });
    }
}
