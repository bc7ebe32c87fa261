/*
 * Shows a catalogue item's photo as a lazy-loaded image once its data URL has been fetched.
 * Otherwise it shows an optional placeholder tile, for categories only, holding either a glyph or
 * the name's initials. OnParametersSetAsync fetches the photo only when the kind, id or hash
 * changes, cancelling any earlier fetch through the shared token source. Dispose cancels a fetch
 * still in flight.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using POS.Shared.Services;

namespace POS.Shared.Components.Shared;

/// <summary>
/// Displays a shared catalogue photo loaded for its current content hash.
/// </summary>
public class CataloguePhoto : ComponentBase, IDisposable
{
    private CancellationTokenSource? _load;
    private string? _key, _url;

    [Inject] private CataloguePhotosApiClient Photos { get; set; } = default!;
    [Parameter] public string Kind { get; set; } = "products";
    [Parameter] public int Id { get; set; }
    [Parameter] public string? Hash { get; set; }
    [Parameter] public string Name { get; set; } = "";
    [Parameter] public int Size { get; set; } = 44;
    [Parameter] public bool ShowPlaceholder { get; set; }
    [Parameter] public bool ShowInitials { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (_url != null)
        {
            __builder.OpenElement(0, "img");
            __builder.AddAttribute(1, "src", _url);
            __builder.AddAttribute(2, "alt", Name);
            __builder.AddAttribute(3, "width", Size);
            __builder.AddAttribute(4, "height", Size);
            __builder.AddAttribute(5, "style", "object-fit:contain;border-radius:10px;background:#f2f7f4;flex-shrink:0");
            __builder.AddAttribute(6, "loading", "lazy");
            __builder.CloseElement();
            return;
        }
        if (Kind == "categories")
        {
            if (ShowPlaceholder || ShowInitials)
            {
                __builder.OpenElement(7, "span");
                __builder.AddAttribute(8, "aria-hidden", "true");
                __builder.AddAttribute(9, "style", "display:inline-grid;place-items:center;width:" + Size + "px;height:" + Size + "px;border-radius:10px;background:#e7f4ef;color:#0f766e;flex-shrink:0");
                __builder.AddContent(10, ShowInitials ? Initials() : "▧");
                __builder.CloseElement();
            }
        }
    }

    /// <summary>
    /// Takes the first text element of up to two space-separated words and upper-cases them; for
    /// example, "green tea leaves" gives "GT". GetNextTextElement keeps a multi-code-unit character
    /// whole, and an empty Name gives an empty string.
    /// </summary>
    private string Initials() => string.Join("", Name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Take(2).Select(x => StringInfo.GetNextTextElement(x)))
        .ToUpperInvariant();

    protected override async Task OnParametersSetAsync()
    {
        string key = $"{Kind}:{Id}:{Hash}";
        if (_key == key) return;
        _key = key;
        // The old image is cleared before fetching, so a previous photo does not show while the
        // new hash loads.
        _url = null;
        _load?.Cancel(); _load?.Dispose();
        _load = new();
        CancellationToken ct = _load.Token;
        // Without a hash or a positive id there is nothing to fetch, so the item shows its
        // placeholder, or nothing for products.
        if (string.IsNullOrEmpty(Hash) || Id <= 0) return;
        ApiResult<Dtos.CataloguePhotoDto> result = await Photos.GetAsync(Kind, Id, Hash, ct);
        // The cancellation check drops a result that arrived after newer parameters replaced this
        // load.
        if (!ct.IsCancellationRequested && result.IsSuccess && result.Data is not null) _url = result.Data.DataUrl;
    }

    public void Dispose() { _load?.Cancel(); _load?.Dispose(); }
}
