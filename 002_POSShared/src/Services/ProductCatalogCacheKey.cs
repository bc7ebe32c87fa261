/*
 * Because this is a record, two keys with equal outlet, category, search and page size compare
 * equal and hash alike.
 */
namespace POS.Shared.Services;

public sealed record ProductCatalogCacheKey
{
    public int? OutletId { get; init; }
    public int? CategoryId { get; init; }
    public string Search { get; init; } = string.Empty;
    public int PageSize { get; init; }
}
