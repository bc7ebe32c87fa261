/*
 * Caches first pages of product catalogue searches for twenty seconds, and pages through a
 * catalogue into an observable list. On a miss, the cache may build a category-filtered page from
 * a cached unfiltered page; otherwise it calls the supplied fetch and stores the result. The pager
 * requests pages in order from one, keeps only active items of its outlet, and runs one load at a
 * time.
 */
using POS.Shared.Dtos;

namespace POS.Shared.Services;

public sealed class ProductCatalogPageCache
{
    private readonly Func<DateTimeOffset> now;
    private readonly object gate = new();
    /// <summary>
    /// Bumped by Clear so that a fetch already in flight will not store its result afterwards.
    /// </summary>
    private int generation;

    public ProductCatalogPageCache(Func<DateTimeOffset>? utcNow = null)
    {
        now = utcNow ?? (() => DateTimeOffset.UtcNow);
    }

    public void Clear()
    {
        lock (gate) { generation++; pages.Clear(); }
    }
    private readonly Dictionary<ProductCatalogCacheKey, (DateTimeOffset Expires, ProductCatalogSearchResultDto Page)> pages = new();
    public async Task<ProductCatalogSearchResultDto> GetFirstPageAsync(ProductCatalogCacheKey key, IReadOnlyCollection<int>? categoryIds, Func<CancellationToken, Task<ProductCatalogSearchResultDto>> fetch, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        int cacheGeneration;
        // A category page is derived in memory only when the cached unfiltered page holds every
        // item, for example TotalPages 1 with 40 items and TotalCount 40.
        lock (gate) { cacheGeneration = generation; foreach (var expired in pages.Where(x => x.Value.Expires <= now()).Select(x => x.Key).ToArray()) pages.Remove(expired); if (pages.TryGetValue(key, out var exact)) return exact.Page; if (key.CategoryId != null) { var baseKey = key with { CategoryId = null }; if (pages.TryGetValue(baseKey, out var basePage) && basePage.Page.TotalPages <= 1 && basePage.Page.Items.Count == basePage.Page.TotalCount) { var filtered = basePage.Page.Items.Where(x => x.IsActive && x.OutletId == key.OutletId && categoryIds!.Contains(x.CategoryId)).ToList(); return new ProductCatalogSearchResultDto { Page = 1, PageSize = basePage.Page.PageSize, TotalPages = filtered.Count == 0 ? 0 : 1, TotalCount = filtered.Count, Items = filtered }; } } }
        var result = await fetch(token);
        token.ThrowIfCancellationRequested();
        if (result.Page != 1) throw new InvalidOperationException("The catalogue returned an unexpected first page.");
        lock (gate)
        {
            if (generation != cacheGeneration) return result;
            // At 12 entries, the entry that expires soonest is removed before the new page is
            // added.
            if (pages.Count >= 12) pages.Remove(pages.MinBy(x => x.Value.Expires).Key);
            pages[key] = (now().AddSeconds(20), result);
        }
        return result;
    }
}
public sealed class ProductCatalogPager
{
    private readonly int outletId;
    private readonly Func<int, CancellationToken, Task<ProductCatalogSearchResultDto>> fetch;
    private readonly HashSet<int> seen = new();
    private int loading;
    private int nextPage = 1;
    public ProductCatalogPager(int outletId, Func<int, CancellationToken, Task<ProductCatalogSearchResultDto>> fetch)
    { this.outletId = outletId; this.fetch = fetch; }
    public System.Collections.ObjectModel.ObservableCollection<ProductDto> Items { get; } = new();
    public bool HasMore { get; private set; } = true; public bool IsLoading => Volatile.Read(ref loading) != 0;
    public int TotalCount { get; private set; }
    public async Task<bool> LoadNextAsync(CancellationToken cancellationToken=default)
    {
        // The compare-exchange lets only one load run at a time; an overlapping call returns false
        // instead of waiting.
        if (!HasMore || Interlocked.CompareExchange(ref loading,1,0)!=0) return false;
        try
        {
            var page = await fetch(nextPage, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            if (page.Page != nextPage) throw new InvalidOperationException("The catalogue returned an unexpected page. Refresh products and try again.");
            // Items are de-duplicated by Id across pages.
            foreach (var p in page.Items.Where(x=>x.IsActive && x.OutletId==outletId)) if (seen.Add(p.Id)) Items.Add(p);
            TotalCount=page.TotalCount;
            // For example, after page 3 of 3, HasMore becomes false.
            HasMore=nextPage<page.TotalPages;
            nextPage++; return true;
        }
        finally { Volatile.Write(ref loading,0); }
    }
}
