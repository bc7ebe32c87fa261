/*
 * Runs the authorized products page: it checks the user's role and permission claims, resolves
 * which client and outlet the user is working in, and loads that scope's catalog together with the
 * lookup lists the editor dialogs need. Filtering, sorting and paging all happen in memory over
 * the loaded `_products` list, through computed properties that are re-evaluated on every render.
 * The markup is built directly in `BuildRenderTree` from helper methods, each wrapped in its own
 * region. Save, bulk import, catalog sharing and delete each open a MudBlazor dialog, call the
 * API, then reload through `LoadAsync`. Startup must run the permission checks first, then
 * `CurrencyDisplay.LoadAsync`, `LoadSelectorsAsync` and `LoadAsync`, because each step reads state
 * the previous one set.
 */
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using POS.Shared.Dtos;
using POS.Shared.Components.Dialogs;
using POS.Shared.Components.Layout;
using POS.Shared.Components.Shared;
using POS.Shared.Services;
using System.Net.Http;
using System.Security.Claims;

namespace POS.Shared.Components.Pages;

/// <summary>
/// `Authorize` only requires a signed-in user. The finer role and permission check happens in
/// `OnInitializedAsync`, which redirects away instead of rendering when the user may not manage
/// products.
/// </summary>
[Authorize]
[Layout(typeof(PosMainLayout))]
[Route("/products")]
public class ProductsPage : ComponentBase
{
    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    /// <summary>
    /// Only `Profile.Mode` is read from this service. When it equals "LanOnly", the editor and
    /// bulk-import dialogs receive `CanManageSharedConfiguration` = false.
    /// </summary>
    [Inject]
    private IOutletConnectivityService OutletConnectivity { get; set; } = null!;

    [Inject]
    private CurrencyDisplayService CurrencyDisplay { get; set; } = null!;

    [Inject]
    private WorkspaceApiClient WorkspaceApiClient { get; set; } = null!;

    [Inject]
    private OwnerAdminApiClient OwnerAdminApiClient { get; set; } = null!;

    [Inject]
    private CategoriesApiClient CategoriesApiClient { get; set; } = null!;

    [Inject]
    private ProductsApiClient ProductsApiClient { get; set; } = null!;

    /// <summary>
    /// These string keys are what the View select binds to and what `ProductMatchesScope` switches
    /// on. The `ProductScope` setter turns any value not listed in `_scopeOptions` into `All`.
    /// </summary>
    private static class ProductScopeMode
    {
        public const string All = "all";
        public const string Quick = "quick";
        public const string Regular = "regular";
    }

    /// <summary>
    /// `SortForProductPage` switches on these keys. Any value it does not recognise falls into its
    /// newest-first branch, and the `SortMode` setter maps unknown values to `Newest` before they
    /// are stored.
    /// </summary>
    private static class ProductSortMode
    {
        public const string Newest = "newest";
        public const string NameAsc = "name_asc";
        public const string NameDesc = "name_desc";
        public const string CategoryAsc = "category_asc";
        public const string CategoryDesc = "category_desc";
    }

    /// <summary>
    /// SVG markup strings that are passed as MudBlazor icon values. They are kept as constants
    /// because several builders reuse each one: the header metric, the empty list state, the outlet
    /// selector and the row action buttons.
    /// </summary>
    private const string InventoryIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z\"/></g>";
    private const string StoreIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g/><g><path d=\"M21.9,8.89l-1.05-4.37c-0.22-0.9-1-1.52-1.91-1.52H5.05C4.15,3,3.36,3.63,3.15,4.52L2.1,8.89 c-0.24,1.02-0.02,2.06,0.62,2.88C2.8,11.88,2.91,11.96,3,12.06V19c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2v-6.94 c0.09-0.09,0.2-0.18,0.28-0.28C21.92,10.96,22.15,9.91,21.9,8.89z M18.91,4.99l1.05,4.37c0.1,0.42,0.01,0.84-0.25,1.17 C19.57,10.71,19.27,11,18.77,11c-0.61,0-1.14-0.49-1.21-1.14L16.98,5L18.91,4.99z M13,5h1.96l0.54,4.52 c0.05,0.39-0.07,0.78-0.33,1.07C14.95,10.85,14.63,11,14.22,11C13.55,11,13,10.41,13,9.69V5z M8.49,9.52L9.04,5H11v4.69 C11,10.41,10.45,11,9.71,11c-0.34,0-0.65-0.15-0.89-0.41C8.57,10.3,8.45,9.91,8.49,9.52z M4.04,9.36L5.05,5h1.97L6.44,9.86 C6.36,10.51,5.84,11,5.23,11c-0.49,0-0.8-0.29-0.93-0.47C4.03,10.21,3.94,9.78,4.04,9.36z M5,19v-6.03C5.08,12.98,5.15,13,5.23,13 c0.87,0,1.66-0.36,2.24-0.95c0.6,0.6,1.4,0.95,2.31,0.95c0.87,0,1.65-0.36,2.23-0.93c0.59,0.57,1.39,0.93,2.29,0.93 c0.84,0,1.64-0.35,2.24-0.95c0.58,0.59,1.37,0.95,2.24,0.95c0.08,0,0.15-0.02,0.23-0.03V19H5z\"/></g></g>";
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";

    /// <summary>
    /// These are backing fields for validated properties. `FocusSavedProduct` writes them directly,
    /// which skips the setters' option checks and their `ResetPage` calls.
    /// </summary>
    private string _productScope = ProductScopeMode.All;
    private string _sortMode = ProductSortMode.Newest;
    /// <summary>
    /// The default of 10 has to be one of `_pageSizeOptions`, because the `PageSize` setter falls
    /// back to 10 for anything outside that list. `_pageIndex` is zero-based and is only kept in
    /// range by `ClampPage` and the pager methods.
    /// </summary>
    private int _pageSize = 10;
    private int _pageIndex;
    /// <summary>
    /// These arrays are both the dropdown items and the whitelist for the setters. For example, a
    /// `PageSize` of 25 is not listed, so it is stored as 10.
    /// </summary>
    private readonly int[] _pageSizeOptions = [5, 10, 20, 50];
    private readonly (string Value, string Label)[] _scopeOptions =
    [
        (ProductScopeMode.All, "All products"),
        (ProductScopeMode.Quick, "Quick items"),
        (ProductScopeMode.Regular, "Regular items")
    ];
    private readonly (string Value, string Label)[] _sortOptions =
    [
        (ProductSortMode.Newest, "Newest first"),
        (ProductSortMode.NameAsc, "Name A-Z"),
        (ProductSortMode.NameDesc, "Name Z-A"),
        (ProductSortMode.CategoryAsc, "Category A-Z"),
        (ProductSortMode.CategoryDesc, "Category Z-A")
    ];

    /// <summary>
    /// Supplied by the cascading authentication state. It is awaited once in `OnInitializedAsync`
    /// to decide access and the super-admin mode.
    /// </summary>
    [CascadingParameter]
    private Task<AuthenticationState> AuthenticationStateTask { get; set; } = null!;

    /// <summary>
    /// Read from the query string. It picks the initial client for super admins, serves as the
    /// client id for loads when no client is selected, fills `ClientTenantId` in `ToUpsertModel`
    /// when the product has none, and decides where `BackToOwnerAdmin` goes.
    /// </summary>
    [SupplyParameterFromQuery(Name = "clientId")]
    public int? ClientId { get; set; }

    /// <summary>
    /// Every filter property follows the same pattern. An unchanged value returns early; a new
    /// value resets to the first page, so the current index cannot point past the end of a shorter
    /// filtered list.
    /// </summary>
    private string? _search;
    private string? SearchText
    {
        get => _search;
        set
        {
            if (_search == value)
            {
                return;
            }

            _search = value;
            ResetPage();
        }
    }
    private int? _selectedCategoryId;
    private int? SelectedCategoryId
    {
        get => _selectedCategoryId;
        set
        {
            if (_selectedCategoryId == value)
            {
                return;
            }

            _selectedCategoryId = value;
            ResetPage();
        }
    }

    /// <summary>
    /// For example, choosing 20 rows while on page index 3 stores 20 and jumps back to index 0. A
    /// value not offered in the dropdown becomes 10.
    /// </summary>
    private int PageSize
    {
        get => _pageSize;
        set
        {
            var next = _pageSizeOptions.Contains(value) ? value : 10;
            if (_pageSize == next)
            {
                return;
            }

            _pageSize = next;
            ResetPage();
        }
    }

    /// <summary>
    /// The `Any` check against `_sortOptions` means only listed sort keys are stored; anything else
    /// becomes `Newest`. Page reset follows the same rule as the other filters.
    /// </summary>
    private string SortMode
    {
        get => _sortMode;
        set
        {
            var next = _sortOptions.Any(option => option.Value == value) ? value : ProductSortMode.Newest;
            if (_sortMode == next)
            {
                return;
            }

            _sortMode = next;
            ResetPage();
        }
    }

    private string ProductScope
    {
        get => _productScope;
        set
        {
            var next = _scopeOptions.Any(option => option.Value == value) ? value : ProductScopeMode.All;
            if (_productScope == next)
            {
                return;
            }

            _productScope = next;
            ResetPage();
        }
    }

    /// <summary>
    /// Starts as true, so the first render shows the loader and disables Reload and the pager until
    /// the first `LoadAsync` finishes. The save, import and copy flows also set it to true while
    /// they run.
    /// </summary>
    private bool _isLoadingCatalog = true;
    private List<ProductDto> _products = [];
    private List<CategoryDto> _categories = [];
    private List<ClientTenantDto> _clients = [];
    private List<OutletDto> _allOutlets = [];
    /// <summary>
    /// `_allOutlets` holds every active outlet, sorted by name. `_outlets` is the subset
    /// `ApplyClientScope` keeps for the selected client when the user is a super admin; for other
    /// users it is the whole list. Dialogs get `_allOutlets` for super admins and `_outlets`
    /// otherwise.
    /// </summary>
    private List<OutletDto> _outlets = [];
    /// <summary>
    /// Non-super-admins get this value from the workspace experience response in
    /// `OnInitializedAsync`. Dialogs receive the selected client's profile code when there is one
    /// and fall back to this field.
    /// </summary>
    private string _workspaceBusinessProfileCode = "GENERAL_RETAIL";
    private List<ProductVariantNameDto> _variantNames = [];
    private List<ProductUomDto> _uoms = [];
    private List<TaxRuleDto> _taxRules = [];
    private List<ProductCompatibilityGroupDto> _compatibilityGroups = [];
    private string? _errorMessage;
    private bool _isSavingProduct;
    private bool _isSuperAdmin;
    private ClientTenantDto? _selectedClient;
    private OutletDto? _selectedOutlet;
    /// <summary>
    /// Set by `FocusSavedProduct`. The matching product row gets an extra "last-saved" CSS class
    /// and a "Last saved" badge until another save replaces the id.
    /// </summary>
    private int? _lastSavedProductId;

    /// <summary>
    /// Rebuilt on every access, and a single render reads it several times (`PageRangeText`,
    /// `TotalPages`, `PagedProducts`, `BuildInsights`). A product must pass all three checks
    /// (category, quick/regular scope and search text) before it is sorted by the current sort
    /// mode.
    /// </summary>
    private List<ProductDto> FilteredProductList =>
        SortForProductPage(_products.Where(product =>
                (_selectedCategoryId is null || product.CategoryId == _selectedCategoryId.Value) &&
                ProductMatchesScope(product) &&
                ProductMatchesSearch(product)), _sortMode)
            .ToList();

    /// <summary>
    /// With no outlet selected, every loaded category is included. The list is ordered by the
    /// "Parent &gt; Name" display text, so child categories sort next to their parents.
    /// </summary>
    private List<CategoryDto> ScopedCategories =>
        [.. _categories
            .Where(category => _selectedOutlet is null || category.OutletId == _selectedOutlet.Id)
            .OrderBy(CategoryDisplayName)];

    /// <summary>
    /// Takes one page from the filtered list. For example, with `_pageIndex` 2 and `_pageSize` 10
    /// it skips 20 products and takes up to 10.
    /// </summary>
    private List<ProductDto> PagedProducts =>
        FilteredProductList.Skip(_pageIndex * _pageSize).Take(_pageSize).ToList();

    /// <summary>
    /// Never less than 1, so an empty list still reads "Page 1 of 1". For example, 23 products at
    /// 10 per page gives Ceiling(2.3) = 3 pages.
    /// </summary>
    private int TotalPages => Math.Max(1, (int)Math.Ceiling(FilteredProductList.Count / (double)_pageSize));
    /// <summary>
    /// The `Math.Min` keeps the label within range if `_pageIndex` has gone past the last page, for
    /// example after products were removed but before `ClampPage` ran.
    /// </summary>
    private string PageText => $"Page {Math.Min(_pageIndex + 1, TotalPages)} of {TotalPages}";
    /// <summary>
    /// Only super admins see the client name prefixed, as "Client / Outlet". Other users see just
    /// the outlet name, and "Choose outlet" appears when no outlet is resolved.
    /// </summary>
    private string SelectedScopeLabel => _selectedOutlet is null
        ? "Choose outlet"
        : _isSuperAdmin && _selectedClient is not null
            ? $"{_selectedClient.Name} / {_selectedOutlet.Name}"
            : _selectedOutlet.Name;
    /// <summary>
    /// For example, page index 2, page size 10 and 23 matches gives first = 21 and last = Min(30,
    /// 23) = 23, so the text reads "Showing 21-23 of 23 products".
    /// </summary>
    private string PageRangeText
    {
        get
        {
            var total = FilteredProductList.Count;
            if (total == 0)
            {
                return "No products to show";
            }

            var first = (_pageIndex * _pageSize) + 1;
            var last = Math.Min(first + _pageSize - 1, total);
            return $"Showing {first}-{last} of {total} products";
        }
    }

    /// <summary>
    /// Builds the whole page through `RenderTreeBuilder`. Sequence numbers must stay constant per
    /// call site so Blazor's diffing can match frames between renders. Each section helper is
    /// wrapped in `OpenRegion`/`CloseRegion`, which gives it its own sequence space, so the helpers
    /// can restart numbering at 0 without clashing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddAttribute(1, "Spacing", 3);
        builder.AddAttribute(2, "Class", "products-page-shell");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            // The alert is rendered on every pass and receives `_errorMessage` as it stands. That
            // message is null when the last selector or catalog load reported no error.
            content.OpenComponent<ApiUnavailableAlert>(4);
            content.AddAttribute(5, "Message", _errorMessage);
            content.CloseComponent();

            // While a save, import or copy is in flight, a status overlay with a spinner is added.
            // The flows call `StateHasChanged` before awaiting the API so that it appears right
            // away.
            if (_isSavingProduct)
            {
                content.OpenElement(6, "div");
                content.AddAttribute(7, "class", "product-save-overlay");
                content.AddAttribute(8, "role", "status");
                content.AddAttribute(9, "aria-live", "polite");
                content.OpenElement(10, "div");
                content.AddAttribute(11, "class", "product-save-spinner");
                content.OpenComponent<MudProgressCircular>(12);
                content.AddAttribute(13, "Indeterminate", true);
                content.AddAttribute(14, "Size", Size.Medium);
                content.AddAttribute(15, "Color", Color.Primary);
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(16, "<div><strong>Saving catalog</strong>\n                <span>Updating the selected outlet catalog and refreshing the product list.</span></div>");
                content.CloseElement();
            }

            content.OpenElement(20, "div");
            content.AddAttribute(21, "class", "products-content-frame");
            content.OpenRegion(22);
            BuildHeader(content);
            content.CloseRegion();
            content.OpenRegion(123);
            BuildFilterCard(content);
            content.CloseRegion();
            content.OpenRegion(257);
            BuildInsights(content);
            content.CloseRegion();
            content.OpenRegion(295);
            BuildCatalogList(content);
            content.CloseRegion();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the title, four metrics and the action buttons. The Products, Variants and Tracked
    /// counts come from all loaded `_products` and ignore the filters, while Categories counts
    /// `ScopedCategories` for the selected outlet. "Tracked" counts a product once if the product
    /// itself, or any of its active variants, tracks stock.
    /// </summary>
    private void BuildHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "products-page-header products-hero-v2");
        builder.OpenElement(2, "div");
        builder.AddMarkupContent(3, "<span class=\"products-hero-kicker-v2\">Catalog Control</span>");
        builder.OpenComponent<MudText>(4);
        builder.AddAttribute(5, "Typo", Typo.h4);
        builder.AddAttribute(6, "Class", "products-hero-title-v2");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, "Products")));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(9);
        builder.AddAttribute(10, "Typo", Typo.body1);
        builder.AddAttribute(11, "Class", "mud-secondary-text products-hero-subtitle-v2");
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, "Manage catalog, pricing, barcode, and reorder thresholds.")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "products-hero-metrics-v2");
        builder.OpenRegion(16);
        BuildHeroMetric(builder, InventoryIcon, "Products", _products.Count);
        builder.CloseRegion();
        builder.OpenRegion(17);
        BuildHeroMetric(builder,
            "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2l-5.5 9h11z\"/><circle cx=\"17.5\" cy=\"17.5\" r=\"4.5\"/><path d=\"M3 13.5h8v8H3z\"/>",
            "Categories", ScopedCategories.Count);
        builder.CloseRegion();
        builder.OpenRegion(18);
        BuildHeroMetric(builder,
            "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17v2h6v-2H3zM3 5v2h10V5H3zm10 16v-2h8v-2h-8v-2h-2v6h2zM7 9v2H3v2h4v2h2V9H7zm14 4v-2H11v2h10zm-6-4h2V7h4V5h-4V3h-2v6z\"/>",
            "Variants", _products.Sum(product => ActiveVariants(product).Count));
        builder.CloseRegion();
        builder.OpenRegion(19);
        BuildHeroMetric(builder,
            "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>",
            "Tracked", _products.Count(product => product.TrackStock || ActiveVariants(product).Any(variant => variant.TrackStock)));
        builder.CloseRegion();
        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "products-hero-actions-v2");
        builder.OpenRegion(22);
        // Each button gets an `EventCallback` created against this component, so the page
        // re-renders after the handler finishes. "Add product" opens the editor with a fresh,
        // empty `ProductUpsertDto`.
        BuildHeroButton(builder, Variant.Outlined, Color.Default,
            "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.41-1.41L7.83 13H20v-2z\"/>",
            "products-hero-back-v2", EventCallback.Factory.Create<MouseEventArgs>(this, BackToOwnerAdmin), "Back");
        builder.CloseRegion();
        builder.OpenRegion(23);
        BuildHeroButton(builder, Variant.Outlined, Color.Primary,
            "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14 2H6c-1.1 0-1.99.9-1.99 2L4 20c0 1.1.89 2 1.99 2H18c1.1 0 2-.9 2-2V8l-6-6zm4 18H6V4h7v5h5v11zM8 15.01l1.41 1.41L11 14.84V19h2v-4.16l1.59 1.59L16 15.01 12.01 11z\"/>",
            "products-hero-back-v2", EventCallback.Factory.Create<MouseEventArgs>(this, OpenBulkImportAsync), "Bulk Add");
        builder.CloseRegion();
        builder.OpenRegion(24);
        BuildHeroButton(builder, Variant.Outlined, Color.Primary,
            "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M18,2H9C7.9,2,7,2.9,7,4v12c0,1.1,0.9,2,2,2h9c1.1,0,2-0.9,2-2V4C20,2.9,19.1,2,18,2z M18,16H9V4h9V16z M3,15v-2h2v2H3z M3,9.5h2v2H3V9.5z M10,20h2v2h-2V20z M3,18.5v-2h2v2H3z M5,22c-1.1,0-2-0.9-2-2h2V22z M8.5,22h-2v-2h2V22z M13.5,22L13.5,22l0-2h2 v0C15.5,21.1,14.6,22,13.5,22z M5,6L5,6l0,2H3v0C3,6.9,3.9,6,5,6z\"/>",
            "products-hero-back-v2", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCatalogCopyAsync), "Share from outlet");
        builder.CloseRegion();
        builder.OpenRegion(25);
        BuildHeroButton(builder, Variant.Filled, Color.Primary,
            "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>",
            "products-hero-add-v2", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditorAsync(new ProductUpsertDto())), "Add product");
        builder.CloseRegion();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Static helper that uses sequence numbers 0–7. It relies on the caller's region so it can be
    /// called repeatedly in the same parent without sequence collisions.
    /// </summary>
    private static void BuildHeroMetric(RenderTreeBuilder builder, string icon, string label, int value)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<MudIcon>(1);
        builder.AddAttribute(2, "Icon", icon);
        builder.CloseComponent();
        builder.OpenElement(3, "small");
        builder.AddContent(4, label);
        builder.CloseElement();
        builder.OpenElement(5, "strong");
        builder.AddContent(6, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Static and region-relative like `BuildHeroMetric`. The click callback is created by the
    /// caller, which keeps this helper free of component state.
    /// </summary>
    private static void BuildHeroButton(
        RenderTreeBuilder builder,
        Variant variant,
        Color color,
        string icon,
        string cssClass,
        EventCallback<MouseEventArgs> onClick,
        string text)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddAttribute(1, "Variant", variant);
        builder.AddAttribute(2, "Color", color);
        builder.AddAttribute(3, "StartIcon", icon);
        builder.AddAttribute(4, "Class", cssClass);
        builder.AddAttribute(5, "OnClick", onClick);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(7, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the scope selectors, search box and list controls. Reload is disabled while
    /// `_isLoadingCatalog` is true. The client picker appears only for super admins, because only
    /// they have a non-empty `_clients` list to choose from.
    /// </summary>
    private void BuildFilterCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddAttribute(1, "Class", "product-filter-card");
        builder.AddAttribute(2, "Elevation", 0);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenElement(4, "div");
            card.AddAttribute(5, "class", "product-filter-head");
            card.OpenElement(6, "div");
            card.AddMarkupContent(7, "<span>Catalog scope</span>");
            card.OpenElement(8, "strong");
            card.AddContent(9, SelectedScopeLabel);
            card.CloseElement();
            card.CloseElement();
            card.OpenComponent<MudButton>(10);
            card.AddAttribute(11, "Variant", Variant.Filled);
            card.AddAttribute(12, "Color", Color.Primary);
            card.AddAttribute(13, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17.65 6.35C16.2 4.9 14.21 4 12 4c-4.42 0-7.99 3.58-7.99 8s3.57 8 7.99 8c3.73 0 6.84-2.55 7.73-6h-2.08c-.82 2.33-3.04 4-5.65 4-3.31 0-6-2.69-6-6s2.69-6 6-6c1.66 0 3.14.69 4.22 1.78L13 11h7V4l-2.35 2.35z\"/>");
            card.AddAttribute(14, "Disabled", _isLoadingCatalog);
            card.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
            card.AddAttribute(16, "ChildContent", (RenderFragment)(button => button.AddContent(17, "Reload")));
            card.CloseComponent();
            card.CloseElement();

            card.OpenElement(18, "div");
            card.AddAttribute(19, "class", "product-scope-row");
            if (_isSuperAdmin)
            {
                card.OpenElement(20, "div");
                card.AddAttribute(21, "class", "product-filter-field product-filter-field-scope");
                // `MinCharacters` 0 together with `OpenOnFocus` shows the list as soon as the
                // field gains focus. `SearchFunc` filters the in-memory `_clients` list, and
                // `MaxItems` 50 matches the `Take(50)` in `SearchClientsAsync`. A change runs
                // `OnClientChangedAsync`, which re-scopes outlets and reloads the catalog.
                card.OpenComponent<MudAutocomplete<ClientTenantDto>>(22);
                card.AddAttribute(23, "Value", _selectedClient);
                card.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<ClientTenantDto>(this, OnClientChangedAsync));
                card.AddAttribute(25, "Label", "Client");
                card.AddAttribute(26, "Placeholder", "Search client");
                card.AddAttribute(27, "SearchFunc", (Func<string, CancellationToken, Task<IEnumerable<ClientTenantDto>>>)SearchClientsAsync);
                card.AddAttribute(28, "ToStringFunc", (Func<ClientTenantDto, string>)FormatClientLabel);
                card.AddAttribute(29, "Clearable", true);
                card.AddAttribute(30, "MinCharacters", 0);
                card.AddAttribute(31, "MaxItems", (int?)50);
                card.AddAttribute(32, "OpenOnFocus", true);
                card.AddAttribute(33, "SelectOnActivation", true);
                card.AddAttribute(34, "ResetValueOnEmptyText", false);
                card.AddAttribute(35, "Strict", false);
                card.AddAttribute(36, "CoerceText", false);
                card.AddAttribute(37, "Adornment", Adornment.Start);
                card.AddAttribute(38, "AdornmentIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M17,11V3H7v4H3v14h8v-4h2v4h8V11H17z M7,19H5v-2h2V19z M7,15H5v-2h2V15z M7,11H5V9h2V11z M11,15H9v-2h2V15z M11,11H9V9h2 V11z M11,7H9V5h2V7z M15,15h-2v-2h2V15z M15,11h-2V9h2V11z M15,7h-2V5h2V7z M19,19h-2v-2h2V19z M19,15h-2v-2h2V15z\"/></g>");
                card.CloseComponent();
                card.CloseElement();
            }

            card.OpenElement(39, "div");
            card.AddAttribute(40, "class", "product-filter-field product-filter-field-scope");
            // The outlet picker cannot be cleared. Its choices come from `_outlets`, so for a
            // super admin it lists only the selected client's outlets, and a change reloads the
            // catalog through `OnOutletChangedAsync`.
            card.OpenComponent<MudAutocomplete<OutletDto>>(41);
            card.AddAttribute(42, "Value", _selectedOutlet);
            card.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<OutletDto>(this, OnOutletChangedAsync));
            card.AddAttribute(44, "Label", "Outlet");
            card.AddAttribute(45, "Placeholder", "Search outlet");
            card.AddAttribute(46, "SearchFunc", (Func<string, CancellationToken, Task<IEnumerable<OutletDto>>>)SearchOutletsAsync);
            card.AddAttribute(47, "ToStringFunc", (Func<OutletDto, string>)FormatOutletLabel);
            card.AddAttribute(48, "Clearable", false);
            card.AddAttribute(49, "MinCharacters", 0);
            card.AddAttribute(50, "MaxItems", (int?)50);
            card.AddAttribute(51, "OpenOnFocus", true);
            card.AddAttribute(52, "SelectOnActivation", true);
            card.AddAttribute(53, "ResetValueOnEmptyText", false);
            card.AddAttribute(54, "Strict", false);
            card.AddAttribute(55, "CoerceText", false);
            card.AddAttribute(56, "Adornment", Adornment.Start);
            card.AddAttribute(57, "AdornmentIcon", StoreIcon);
            card.CloseComponent();
            card.CloseElement();

            card.OpenElement(58, "div");
            card.AddAttribute(59, "class", "product-filter-field product-filter-search");
            // `Immediate` pushes the value to `SearchText` on every keystroke instead of on blur.
            // Each change resets to page 0 and re-filters the list on the next render.
            card.OpenComponent<MudTextField<string>>(60);
            card.AddAttribute(61, "Value", SearchText);
            card.AddAttribute(62, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
            card.AddAttribute(63, "Placeholder", "Search by product name, barcode, or variant");
            card.AddAttribute(64, "Adornment", Adornment.Start);
            card.AddAttribute(65, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            card.AddAttribute(66, "Immediate", true);
            card.CloseComponent();
            card.CloseElement();
            card.CloseElement();

            card.OpenElement(67, "div");
            card.AddAttribute(68, "class", "product-filter-row");

            card.OpenElement(69, "div");
            card.AddAttribute(70, "class", "product-filter-field");
            // The category options follow `ScopedCategories`, so switching outlet changes what is
            // offered. `LoadAsync` clears a selected category that is no longer in that scope.
            card.OpenComponent<MudSelect<int?>>(71);
            card.AddAttribute(72, "Value", SelectedCategoryId);
            card.AddAttribute(73, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedCategoryId = value));
            card.AddAttribute(74, "Label", "Category");
            card.AddAttribute(75, "Clearable", true);
            card.AddAttribute(76, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var category in ScopedCategories)
                {
                    items.OpenComponent<MudSelectItem<int?>>(77);
                    items.AddAttribute(78, "Value", (int?)category.Id);
                    items.AddAttribute(79, "ChildContent", (RenderFragment)(item => item.AddContent(80, CategoryDisplayName(category))));
                    items.CloseComponent();
                }
            }));
            card.CloseComponent();
            card.CloseElement();

            card.OpenElement(81, "div");
            card.AddAttribute(82, "class", "product-filter-field");
            card.OpenComponent<MudSelect<string>>(83);
            card.AddAttribute(84, "Value", ProductScope);
            card.AddAttribute(85, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ProductScope = value));
            card.AddAttribute(86, "Label", "View");
            card.AddAttribute(87, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var option in _scopeOptions)
                {
                    items.OpenComponent<MudSelectItem<string>>(88);
                    items.AddAttribute(89, "Value", option.Value);
                    items.AddAttribute(90, "ChildContent", (RenderFragment)(item => item.AddContent(91, option.Label)));
                    items.CloseComponent();
                }
            }));
            card.CloseComponent();
            card.CloseElement();

            card.OpenElement(92, "div");
            card.AddAttribute(93, "class", "product-filter-field");
            card.OpenComponent<MudSelect<string>>(94);
            card.AddAttribute(95, "Value", SortMode);
            card.AddAttribute(96, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SortMode = value));
            card.AddAttribute(97, "Label", "Sort by");
            card.AddAttribute(98, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var option in _sortOptions)
                {
                    items.OpenComponent<MudSelectItem<string>>(99);
                    items.AddAttribute(100, "Value", option.Value);
                    items.AddAttribute(101, "ChildContent", (RenderFragment)(item => item.AddContent(102, option.Label)));
                    items.CloseComponent();
                }
            }));
            card.CloseComponent();
            card.CloseElement();

            card.OpenElement(103, "div");
            card.AddAttribute(104, "class", "product-filter-field product-filter-rows");
            card.OpenComponent<MudSelect<int>>(105);
            card.AddAttribute(106, "Value", PageSize);
            card.AddAttribute(107, "ValueChanged", EventCallback.Factory.Create<int>(this, value => PageSize = value));
            card.AddAttribute(108, "Label", "Rows");
            card.AddAttribute(109, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var size in _pageSizeOptions)
                {
                    items.OpenComponent<MudSelectItem<int>>(110);
                    items.AddAttribute(111, "Value", size);
                    items.AddAttribute(112, "ChildContent", (RenderFragment)(item => item.AddContent(113, size)));
                    items.CloseComponent();
                }
            }));
            card.CloseComponent();
            card.CloseElement();

            card.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Reads `FilteredProductList` once into a local, so the three filtered counts share one
    /// evaluation. "Total products" and "Quick items" count every loaded product, while the other
    /// figures count only what the filters let through.
    /// </summary>
    private void BuildInsights(RenderTreeBuilder builder)
    {
        var filtered = FilteredProductList;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "product-list-insights");
        builder.OpenRegion(2);
        BuildInsight(builder, "Total products", _products.Count);
        builder.CloseRegion();
        builder.OpenRegion(3);
        BuildInsight(builder, "Shown after filters", filtered.Count);
        builder.CloseRegion();
        builder.OpenRegion(4);
        BuildInsight(builder, "Active variants", filtered.Sum(product => ActiveVariants(product).Count));
        builder.CloseRegion();
        builder.OpenRegion(5);
        BuildInsight(builder, "Quick items", _products.Count(product => product.IsQuickItem));
        builder.CloseRegion();
        builder.OpenRegion(6);
        BuildInsight(builder, "Stock tracked", filtered.Count(product => product.TrackStock || ActiveVariants(product).Any(variant => variant.TrackStock)));
        builder.CloseRegion();
        builder.CloseElement();
    }

    private static void BuildInsight(RenderTreeBuilder builder, string label, int value)
    {
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "span");
        builder.AddContent(2, label);
        builder.CloseElement();
        builder.OpenElement(3, "strong");
        builder.AddContent(4, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the pager toolbar, the table and the footer pager. While loading, both `atFirstPage`
    /// and `atLastPage` are true, so every pager button is disabled. For example, with 3 total
    /// pages and `_pageIndex` 2, `atLastPage` is true and Next/Last are disabled.
    /// </summary>
    private void BuildCatalogList(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddAttribute(1, "Class", "pa-0 overflow-hidden product-master-card");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
        {
            var atFirstPage = _isLoadingCatalog || _pageIndex == 0;
            var atLastPage = _isLoadingCatalog || !(_pageIndex < TotalPages - 1);

            card.OpenElement(3, "div");
            card.AddAttribute(4, "class", "product-list-toolbar");
            card.OpenElement(5, "div");
            card.AddMarkupContent(6, "<strong>Catalog list</strong>");
            card.OpenElement(7, "span");
            card.AddContent(8, PageRangeText);
            card.CloseElement();
            card.CloseElement();
            card.OpenElement(9, "div");
            card.AddAttribute(10, "class", "product-pager-actions");
            card.OpenRegion(11);
            BuildPagerIconButton(card,
                "<path d=\"M18.41 16.59L13.82 12l4.59-4.59L17 6l-6 6 6 6zM6 6h2v12H6z\"/><path d=\"M24 24H0V0h24v24z\" fill=\"none\"/>",
                atFirstPage, EventCallback.Factory.Create<MouseEventArgs>(this, FirstPage));
            card.CloseRegion();
            card.OpenRegion(12);
            BuildPagerIconButton(card,
                "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.41 7.41L14 6l-6 6 6 6 1.41-1.41L10.83 12z\"/>",
                atFirstPage, EventCallback.Factory.Create<MouseEventArgs>(this, PreviousPage));
            card.CloseRegion();
            card.OpenElement(13, "span");
            card.AddContent(14, PageText);
            card.CloseElement();
            card.OpenRegion(15);
            BuildPagerIconButton(card,
                "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\"/>",
                atLastPage, EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
            card.CloseRegion();
            card.OpenRegion(16);
            BuildPagerIconButton(card,
                "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5.59 7.41L10.18 12l-4.59 4.59L7 18l6-6-6-6zM16 6h2v12h-2z\"/>",
                atLastPage, EventCallback.Factory.Create<MouseEventArgs>(this, LastPage));
            card.CloseRegion();
            card.CloseElement();
            card.CloseElement();

            card.OpenElement(17, "div");
            card.AddAttribute(18, "class", "product-list-table");
            card.AddMarkupContent(19, "<div class=\"product-list-head\"><span>Name</span>\n                <span>Barcode</span>\n                <span>Category</span>\n                <span>Price</span>\n                <span>Stock</span>\n                <span>Status</span>\n                <span></span></div>");
            // Exactly one of three states fills the table: the loader while loading, the empty
            // message when the current page has no products, or the rows. The rows are only
            // emitted when not loading.
            if (_isLoadingCatalog)
            {
                card.OpenElement(20, "div");
                card.AddAttribute(21, "class", "product-list-loader");
                card.AddAttribute(22, "role", "status");
                card.AddAttribute(23, "aria-live", "polite");
                card.OpenElement(24, "div");
                card.AddAttribute(25, "class", "product-loader-mark");
                card.OpenComponent<MudProgressCircular>(26);
                card.AddAttribute(27, "Indeterminate", true);
                card.AddAttribute(28, "Size", Size.Medium);
                card.AddAttribute(29, "Color", Color.Primary);
                card.CloseComponent();
                card.CloseElement();
                card.AddMarkupContent(30, "<div><strong>Loading catalog list</strong>\n                        <span>Fetching products, variants, barcodes, pricing, and stock status.</span></div>");
                card.CloseElement();
            }
            else if (PagedProducts.Count == 0)
            {
                card.OpenElement(31, "div");
                card.AddAttribute(32, "class", "product-list-empty");
                card.OpenComponent<MudIcon>(33);
                card.AddAttribute(34, "Icon", InventoryIcon);
                card.CloseComponent();
                card.AddMarkupContent(35, "<strong>No products found</strong>\n                    <span>Adjust the search or category filter to see matching catalog items.</span>");
                card.CloseElement();
            }

            if (!_isLoadingCatalog)
            {
                foreach (var product in PagedProducts)
                {
                    card.OpenRegion(36);
                    BuildProductRow(card, product);
                    card.CloseRegion();
                    // Each product row is followed by its active variants, default variant first
                    // and then by name. Inactive variants are not shown here, even though they
                    // still count for search matching.
                    foreach (var variant in ActiveVariants(product))
                    {
                        card.OpenRegion(37);
                        BuildVariantRow(card, product, variant);
                        card.CloseRegion();
                    }
                }
            }

            card.CloseElement();

            card.OpenElement(38, "div");
            card.AddAttribute(39, "class", "product-list-footer");
            card.OpenElement(40, "span");
            card.AddContent(41, PageRangeText);
            card.CloseElement();
            card.OpenElement(42, "div");
            card.AddAttribute(43, "class", "product-pager-actions");
            card.OpenComponent<MudButton>(44);
            card.AddAttribute(45, "Variant", Variant.Outlined);
            card.AddAttribute(46, "Size", Size.Small);
            card.AddAttribute(47, "Disabled", atFirstPage);
            card.AddAttribute(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousPage));
            card.AddAttribute(49, "ChildContent", (RenderFragment)(button => button.AddContent(50, "Previous")));
            card.CloseComponent();
            card.OpenElement(51, "span");
            card.AddContent(52, PageText);
            card.CloseElement();
            card.OpenComponent<MudButton>(53);
            card.AddAttribute(54, "Variant", Variant.Outlined);
            card.AddAttribute(55, "Size", Size.Small);
            card.AddAttribute(56, "Disabled", atLastPage);
            card.AddAttribute(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
            card.AddAttribute(58, "ChildContent", (RenderFragment)(button => button.AddContent(59, "Next")));
            card.CloseComponent();
            card.CloseElement();
            card.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Static and region-relative. `disabled` comes from the `atFirstPage`/`atLastPage` flags
    /// computed by the caller.
    /// </summary>
    private static void BuildPagerIconButton(RenderTreeBuilder builder, string icon, bool disabled, EventCallback<MouseEventArgs> onClick)
    {
        builder.OpenComponent<MudIconButton>(0);
        builder.AddAttribute(1, "Icon", icon);
        builder.AddAttribute(2, "Size", Size.Small);
        builder.AddAttribute(3, "Disabled", disabled);
        builder.AddAttribute(4, "OnClick", onClick);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders one product's cells and actions. The meta line is shown only when the brand or HSN
    /// code is non-blank, although `ProductMasterMeta` itself also joins UOM, storage location,
    /// fitment and tax parts. Price, stock and status cells come from the helper methods further
    /// down.
    /// </summary>
    private void BuildProductRow(RenderTreeBuilder builder, ProductDto product)
    {
        var activeVariants = ActiveVariants(product);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ProductRowClass(product));
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "product-name-cell");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "product-title-line");
        builder.OpenElement(6, "strong");
        builder.AddContent(7, product.Name);
        builder.CloseElement();
        if (product.IsQuickItem)
        {
            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class", "quick-item-badge");
            builder.OpenComponent<MudIcon>(10);
            builder.AddAttribute(11, "Icon", "<path d=\"M11 21h-1l1-7H7.5c-.58 0-.57-.32-.38-.66.19-.34.05-.08.07-.12C8.48 10.94 10.42 7.54 13 3h1l-1 7h3.5c.49 0 .56.33.47.51l-.07.15C12.96 17.55 11 21 11 21z\"/>");
            builder.AddAttribute(12, "Size", Size.Small);
            builder.CloseComponent();
            builder.AddContent(13, " Quick item ");
            builder.CloseElement();
        }

        if (product.Id == _lastSavedProductId)
        {
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "last-saved-badge");
            builder.OpenComponent<MudIcon>(16);
            builder.AddAttribute(17, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>");
            builder.AddAttribute(18, "Size", Size.Small);
            builder.CloseComponent();
            builder.AddContent(19, " Last saved ");
            builder.CloseElement();
        }

        builder.CloseElement();
        if (!string.IsNullOrWhiteSpace(product.BrandName) || !string.IsNullOrWhiteSpace(product.HsnCode))
        {
            builder.OpenElement(20, "small");
            builder.AddContent(21, ProductMasterMeta(product));
            builder.CloseElement();
        }

        if (activeVariants.Any())
        {
            builder.OpenElement(22, "small");
            builder.AddContent(23, $"{activeVariants.Count} variants");
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenElement(24, "span");
        builder.AddAttribute(25, "class", "barcode-cell");
        builder.AddContent(26, BarcodeSummary(product.Barcode, product.UniversalBarcode));
        builder.CloseElement();
        builder.OpenElement(27, "span");
        builder.AddContent(28, product.CategoryName);
        builder.CloseElement();
        builder.OpenElement(29, "strong");
        builder.AddContent(30, ProductPriceText(product));
        builder.CloseElement();
        builder.OpenElement(31, "span");
        builder.AddContent(32, StockBadge(product));
        builder.CloseElement();
        builder.OpenElement(33, "span");
        builder.AddContent(34, StatusBadge(product.IsActive));
        builder.CloseElement();

        builder.OpenElement(35, "span");
        builder.AddAttribute(36, "class", "product-actions");
        builder.OpenComponent<MudTooltip>(37);
        builder.AddAttribute(38, "Text", "Stock by outlet");
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<MudIconButton>(40);
            tooltip.AddAttribute(41, "Icon", StoreIcon);
            tooltip.AddAttribute(42, "Color", Color.Secondary);
            tooltip.AddAttribute(43, "Size", Size.Small);
            tooltip.AddAttribute(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenOutletAvailabilityAsync(product)));
            tooltip.AddAttribute(45, "aria-label", "stock by outlet");
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
        builder.OpenComponent<MudIconButton>(46);
        builder.AddAttribute(47, "Icon", EditIcon);
        builder.AddAttribute(48, "Color", Color.Primary);
        builder.AddAttribute(49, "Size", Size.Small);
        // Edit passes a fresh `ToUpsertModel` copy built from the loaded product, so changes made
        // in the dialog go to that model, not to the row being displayed.
        builder.AddAttribute(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditorAsync(ToUpsertModel(product))));
        builder.CloseComponent();
        builder.OpenComponent<MudIconButton>(51);
        builder.AddAttribute(52, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
        builder.AddAttribute(53, "Color", Color.Error);
        builder.AddAttribute(54, "Size", Size.Small);
        builder.AddAttribute(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(product.Id)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// A variant row shows its own barcode, price, stock and status. Its edit button opens the
    /// editor for the whole parent product, since only products are passed to `OpenEditorAsync`.
    /// </summary>
    private void BuildVariantRow(RenderTreeBuilder builder, ProductDto product, ProductVariantDto variant)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "product-list-row variant-row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "product-name-cell");
        builder.AddMarkupContent(4, "<span class=\"variant-indent\">Variant</span>");
        builder.OpenElement(5, "strong");
        builder.AddContent(6, product.Name + " - " + variant.Name);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "barcode-cell");
        builder.AddContent(9, BarcodeSummary(variant.Barcode, variant.UniversalBarcode));
        builder.CloseElement();
        builder.OpenElement(10, "span");
        builder.AddContent(11, product.CategoryName);
        builder.CloseElement();
        builder.OpenElement(12, "strong");
        builder.AddContent(13, CurrencyDisplay.Format(variant.SellingPrice));
        builder.CloseElement();
        builder.OpenElement(14, "span");
        builder.AddContent(15, StockBadge(variant));
        builder.CloseElement();
        builder.OpenElement(16, "span");
        builder.AddContent(17, StatusBadge(variant.IsActive));
        builder.CloseElement();
        builder.OpenElement(18, "span");
        builder.AddAttribute(19, "class", "product-actions");
        builder.OpenComponent<MudIconButton>(20);
        builder.AddAttribute(21, "Icon", EditIcon);
        builder.AddAttribute(22, "Color", Color.Primary);
        builder.AddAttribute(23, "Size", Size.Small);
        builder.AddAttribute(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditorAsync(ToUpsertModel(product))));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The sequence is access check, workspace feature gate (non-super-admins only), currency
    /// setup, selectors, then catalog. Both redirects use `replace: true`, so the rejected page is
    /// not left in browser history.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var authState = await AuthenticationStateTask;
        if (!CanManageProducts(authState.User))
        {
            NavigationManager.NavigateTo("/", forceLoad: false, replace: true);
            return;
        }

        _isSuperAdmin = IsSuperAdmin(authState.User);
        if (!_isSuperAdmin)
        {
            // Only non-super-admins read the workspace experience. It supplies the business
            // profile code and decides, via `BusinessProfilePagePolicy`, whether the standalone
            // "products" page is enabled; if it is not, the user is sent to "/gst-billing".
            var workspaceResult = await WorkspaceApiClient.GetExperienceAsync();
            _workspaceBusinessProfileCode = workspaceResult.Data?.BusinessProfileCode ?? "GENERAL_RETAIL";
            if (!BusinessProfilePagePolicy.ShowStandalonePage(
                    workspaceResult.Data?.EnabledFeatureCodes,
                    "products",
                    false))
            {
                NavigationManager.NavigateTo("/gst-billing", forceLoad: false, replace: true);
                return;
            }
        }

        // `LoadSelectorsAsync` has to finish before `LoadAsync`, because `LoadAsync` reads
        // `_selectedClient` and `_selectedOutlet` to scope its requests.
        await CurrencyDisplay.LoadAsync();
        await LoadSelectorsAsync();
        await LoadAsync();
    }

    /// <summary>
    /// Loads the active outlets and, for super admins, the active clients, both sorted by name. The
    /// outlet error is kept first; the client error is used only when there was none (`??=`). A
    /// positive `ClientId` selects that client, or none if it is not found; otherwise the first
    /// client is selected. `ApplyClientScope` then resolves the outlet, which is the first in scope
    /// on the initial call because `_selectedOutlet` is still null.
    /// </summary>
    private async Task LoadSelectorsAsync()
    {
        var outlets = await OwnerAdminApiClient.GetOutletsAsync();
        _errorMessage = outlets.ErrorMessage;
        _allOutlets = (outlets.Data ?? [])
            .Where(outlet => outlet.IsActive)
            .OrderBy(outlet => outlet.Name)
            .ToList();

        if (_isSuperAdmin)
        {
            var clients = await OwnerAdminApiClient.GetClientsAsync();
            _errorMessage ??= clients.ErrorMessage;
            _clients = (clients.Data ?? [])
                .Where(client => client.IsActive)
                .OrderBy(client => client.Name)
                .ToList();
            _selectedClient = ClientId is { } clientId && clientId > 0
                ? _clients.FirstOrDefault(client => client.Id == ClientId.Value)
                : _clients.FirstOrDefault();
        }
        else
        {
            _clients = [];
            _selectedClient = null;
        }

        ApplyClientScope(_selectedClient, _selectedOutlet?.Id);
    }

    /// <summary>
    /// Fetches categories, products, variant names, UoMs, tax rules and compatibility groups one
    /// after another for the current scope. `_errorMessage` becomes the first non-null error among
    /// the first five of these responses. The `finally` block clears the loading flag even when a
    /// request throws, so the UI does not stay locked.
    /// </summary>
    private async Task LoadAsync()
    {
        try
        {
            _isLoadingCatalog = true;
            // With no selected client (a non-super-admin, or no match for the query id), the
            // query-string `ClientId` is sent instead, and it can be null.
            var clientId = _selectedClient?.Id ?? ClientId;
            var outletId = _selectedOutlet?.Id;
            var categories = await CategoriesApiClient.GetAllAsync(clientId);
            var products = await ProductsApiClient.GetAllAsync(null, null, clientId, outletId);
            var variantNames = await ProductsApiClient.GetVariantNamesAsync();
            var uoms = await ProductsApiClient.GetUomsAsync();
            var taxRules = await OwnerAdminApiClient.GetTaxRulesAsync(clientId);
            var compatibilityGroups = await ProductsApiClient.GetCompatibilityGroupsAsync(clientId);
            _errorMessage =
                categories.ErrorMessage ??
                products.ErrorMessage ??
                variantNames.ErrorMessage ??
                uoms.ErrorMessage ??
                taxRules.ErrorMessage;
            _categories = categories.Data ?? [];
            _products = products.Data ?? [];
            _variantNames = variantNames.Data ?? [];
            _uoms = uoms.Data ?? [];
            _taxRules = taxRules.Data ?? [];
            _compatibilityGroups = compatibilityGroups.Data ?? [];
            // A category filter that does not exist in the newly loaded outlet's categories is
            // dropped, so the list is not left filtered to an empty result by an invisible
            // selection. `ClampPage` then pulls the page index back into the new range.
            if (_selectedCategoryId is not null && ScopedCategories.All(category => category.Id != _selectedCategoryId.Value))
            {
                _selectedCategoryId = null;
            }

            ClampPage();
        }
        finally
        {
            _isLoadingCatalog = false;
        }
    }

    /// <summary>
    /// Requires a selected outlet. The client id is resolved in this order: the selected client's
    /// id when positive, then the outlet's `ClientTenantId` when positive, then whatever the model
    /// already holds. The dialog cannot be dismissed by backdrop click or Escape, so it closes only
    /// through its own buttons.
    /// </summary>
    private async Task OpenEditorAsync(ProductUpsertDto model)
    {
        if (_selectedOutlet is null)
        {
            Snackbar.Add("Select an outlet before creating products.", Severity.Warning);
            return;
        }

        model.ClientTenantId = _selectedClient?.Id > 0
            ? _selectedClient.Id
            : _selectedOutlet.ClientTenantId is > 0
                ? _selectedOutlet.ClientTenantId.Value
                : model.ClientTenantId;

        var dialogParameters = new DialogParameters
        {
            ["Model"] = model,
            ["Categories"] = _categories,
            ["ClientOptions"] = _clients,
            ["OutletOptions"] = _isSuperAdmin ? _allOutlets : _outlets,
            ["SelectedOutletId"] = _selectedOutlet.Id,
            ["IsSuperAdmin"] = _isSuperAdmin,
            ["VariantNames"] = _variantNames.Select(name => name.Name).ToList(),
            ["Uoms"] = _uoms,
            ["TaxRules"] = _taxRules,
            ["CompatibilityGroups"] = _compatibilityGroups,
            ["CanManageSharedConfiguration"] = OutletConnectivity.Profile.Mode != "LanOnly",
            ["BusinessProfileCode"] = _selectedClient?.BusinessProfileCode ?? _workspaceBusinessProfileCode
        };
        var options = new DialogOptions
        {
            MaxWidth = MaxWidth.Large,
            FullWidth = true,
            CloseButton = false,
            BackdropClick = false,
            CloseOnEscapeKey = false
        };

        var dialog = await DialogService.ShowAsync<ProductEditDialog>(string.Empty, dialogParameters, options);
        var result = await dialog.Result;
        if (result is null)
        {
            return;
        }

        // A cancelled dialog, or one that returns something other than a `ProductUpsertDto`, saves
        // nothing. When an existing product (`Id` > 0) was being edited, the catalog is reloaded
        // anyway.
        if (result.Canceled || result.Data is not ProductUpsertDto saved)
        {
            if (model.Id > 0)
            {
                await LoadAsync();
            }

            return;
        }

        // Both flags are set and `StateHasChanged` is called before the API await, so the overlay
        // shows during the request. The `finally` block clears them on the success, failure and
        // exception paths alike. Only `HttpRequestException` is caught here; any other exception
        // propagates.
        try
        {
            _isSavingProduct = true;
            _isLoadingCatalog = true;
            StateHasChanged();

            // The saved product is always pinned to the selected outlet. When the dialog returned
            // no positive client id, the outlet's own client id is used.
            if (saved.ClientTenantId is not > 0)
            {
                saved.ClientTenantId = _selectedOutlet.ClientTenantId;
            }

            saved.OutletId = _selectedOutlet.Id;
            var apiResult = await ProductsApiClient.SaveAndReturnAsync(saved);
            if (!apiResult.IsSuccess)
            {
                Snackbar.Add(apiResult.ErrorMessage ?? "Unable to save product.", Severity.Error);
                return;
            }

            Snackbar.Add("Product saved successfully.", Severity.Success);
            // `FocusSavedProduct` can change `_selectedClient` and `_selectedOutlet` to the saved
            // product's outlet before `LoadAsync` runs, so the reload fetches that outlet's
            // catalog with the filters cleared.
            FocusSavedProduct(apiResult.Data);
            await LoadAsync();
        }
        catch (HttpRequestException)
        {
            Snackbar.Add("Unable to save product because the POS API is not reachable.", Severity.Warning);
        }
        finally
        {
            _isSavingProduct = false;
            _isLoadingCatalog = false;
        }
    }

    /// <summary>
    /// Runs the bulk-import dialog in a loop, so unfinished work is offered again. After a failed
    /// request or a partial import, the dialog reopens with only the rows still to be saved
    /// (`initialRows`) and the last result (`initialResult`). The loop ends when the user closes
    /// the dialog or when a submission has no failures.
    /// </summary>
    private async Task OpenBulkImportAsync()
    {
        if (_selectedOutlet is null)
        {
            Snackbar.Add("Select an outlet before bulk adding products.", Severity.Warning);
            return;
        }

        // Falls back to the outlet's client id when no client is selected, as happens for
        // non-super-admins.
        var clientTenantId = _selectedClient?.Id ?? _selectedOutlet.ClientTenantId;
        var dialogOptions = new DialogOptions
        {
            FullScreen = true,
            FullWidth = true,
            CloseButton = false,
            BackdropClick = false,
            CloseOnEscapeKey = false
        };
        var initialRows = new List<ProductBulkImportRowDto>();
        ProductBulkImportResultDto? initialResult = null;
        // Adds up created rows across every round of the loop. This lets both the closing message
        // and the final success message report the total, not just the last round.
        var createdCountBeforeEditorClosed = 0;

        while (true)
        {
            var dialogParameters = new DialogParameters
            {
                ["ClientTenantId"] = clientTenantId,
                ["OutletId"] = _selectedOutlet.Id,
                ["ClientLabel"] = _selectedClient is null
                    ? "Assigned client"
                    : $"{_selectedClient.Name} ({_selectedClient.Code})",
                ["OutletLabel"] = $"{_selectedOutlet.Name} ({_selectedOutlet.Code})",
                ["BusinessProfileCode"] = _selectedClient?.BusinessProfileCode ?? _workspaceBusinessProfileCode,
                ["VariantNames"] = _variantNames.Select(name => name.Name).ToList(),
                ["ClientOptions"] = _clients,
                ["OutletOptions"] = _isSuperAdmin ? _allOutlets : _outlets,
                ["IsSuperAdmin"] = _isSuperAdmin,
                ["Categories"] = _categories,
                ["Uoms"] = _uoms,
                ["TaxRules"] = _taxRules,
                ["CompatibilityGroups"] = _compatibilityGroups,
                ["CanManageSharedConfiguration"] = OutletConnectivity.Profile.Mode != "LanOnly",
                ["InitialRows"] = initialRows,
                ["InitialResult"] = initialResult
            };

            var dialog = await DialogService.ShowAsync<ProductBulkImportDialog>(
                string.Empty, dialogParameters, dialogOptions);
            var result = await dialog.Result;
            // Closing or cancelling the dialog ends the flow. If earlier rounds already created
            // products, the user is told how many, because those saves are not undone.
            if (result is null || result.Canceled || result.Data is not ProductBulkImportRequestDto request)
            {
                if (createdCountBeforeEditorClosed > 0)
                {
                    Snackbar.Add($"{createdCountBeforeEditorClosed} product(s) were created before the remaining draft was closed.", Severity.Info);
                }

                return;
            }

            try
            {
                _isSavingProduct = true;
                _isLoadingCatalog = true;
                StateHasChanged();

                // When the whole request fails or returns no data, every submitted row is turned
                // into a failed row carrying the error text and fed back into the next dialog
                // round, so the draft is kept.
                var importResult = await ProductsApiClient.BulkImportAsync(request);
                if (!importResult.IsSuccess || importResult.Data is null)
                {
                    var errorMessage = importResult.ErrorMessage ??
                        "The POS could not save these products. Check the Outlet Hub connection and try again.";
                    initialResult = BuildBulkRetryResult(request.Rows, errorMessage);
                    initialRows = request.Rows;
                    Snackbar.Add(errorMessage, Severity.Error);
                    continue;
                }

                var data = importResult.Data;
                createdCountBeforeEditorClosed += data.CreatedCount;
                // The last successful row's product becomes the highlighted "last saved" product
                // before the reload. When no row succeeded, `FocusSavedProduct` receives null and
                // leaves the filters as they are.
                var focusedProduct = data.Rows.LastOrDefault(row => row.Success && row.Product is not null)?.Product;
                FocusSavedProduct(focusedProduct);
                await LoadAsync();

                if (data.FailedCount == 0)
                {
                    Snackbar.Add($"{createdCountBeforeEditorClosed} product(s) created successfully.", Severity.Success);
                    return;
                }

                // Only the failed rows are carried into the next round, matched by `RowNumber`.
                // For example, submitting rows 1–5 where 2 and 4 fail adds 3 to the created count
                // and reopens the dialog with rows 2 and 4 only.
                var failedRowNumbers = data.Rows
                    .Where(row => !row.Success)
                    .Select(row => row.RowNumber)
                    .ToHashSet();
                initialRows = request.Rows
                    .Where(row => failedRowNumbers.Contains(row.RowNumber))
                    .ToList();
                initialResult = data;
                var firstFailure = data.Rows.First(row => !row.Success);
                Snackbar.Add($"Row {firstFailure.RowNumber}: {firstFailure.Message}", Severity.Warning);
            }
            catch (HttpRequestException)
            {
                // An unreachable hub keeps all submitted rows for retry, just like an API failure.
                // Because of the `continue`-free fall-through, the loop then reopens the dialog.
                initialResult = BuildBulkRetryResult(
                    request.Rows,
                    "The Outlet Hub is not reachable. Your product draft is retained; reconnect and try again.");
                initialRows = request.Rows;
                Snackbar.Add("The Outlet Hub is not reachable. Your product draft is retained; reconnect and try again.", Severity.Warning);
            }
            finally
            {
                _isSavingProduct = false;
                _isLoadingCatalog = false;
            }
        }
    }

    /// <summary>
    /// Builds a result in which every row failed with the same message, so the dialog can show a
    /// per-row status for a request that failed as a whole. For example, 3 rows give `TotalRows` 3
    /// and `FailedCount` 3, and `CreatedCount` stays at its default.
    /// </summary>
    private static ProductBulkImportResultDto BuildBulkRetryResult(
        IEnumerable<ProductBulkImportRowDto> rows,
        string message)
    {
        var rowList = rows.ToList();
        return new ProductBulkImportResultDto
        {
            TotalRows = rowList.Count,
            FailedCount = rowList.Count,
            Rows = rowList.Select(row => new ProductBulkImportRowResultDto
            {
                RowNumber = row.RowNumber,
                Name = row.Name,
                Success = false,
                Message = message
            }).ToList()
        };
    }

    /// <summary>
    /// The selected outlet is the destination. Source choices are limited to outlets of the same
    /// business, meaning those with an equal `ClientTenantId` in the user's outlet list. `All` is
    /// also true for an empty list, so the dialog only opens when at least one other outlet of that
    /// business exists.
    /// </summary>
    private async Task OpenCatalogCopyAsync()
    {
        if (_selectedOutlet is null)
        {
            Snackbar.Add("Select the destination outlet first.", Severity.Warning);
            return;
        }

        var destinationOptions = _isSuperAdmin ? _allOutlets : _outlets;
        var businessOutlets = destinationOptions
            .Where(outlet => outlet.ClientTenantId == _selectedOutlet.ClientTenantId)
            .ToList();
        if (businessOutlets.All(outlet => outlet.Id == _selectedOutlet.Id))
        {
            Snackbar.Add("This business needs another active outlet before products can be copied.", Severity.Info);
            return;
        }

        var parameters = new DialogParameters
        {
            ["DestinationOutlet"] = _selectedOutlet,
            ["OutletOptions"] = businessOutlets
        };
        var options = new DialogOptions
        {
            FullScreen = true,
            FullWidth = true,
            CloseButton = false,
            BackdropClick = false,
            CloseOnEscapeKey = false
        };
        var dialog = await DialogService.ShowAsync<ProductCatalogCopyDialog>(string.Empty, parameters, options);
        var result = await dialog.Result;
        if (result is null || result.Canceled || result.Data is not ProductCatalogCopyRequestDto copyRequest)
        {
            return;
        }

        try
        {
            _isSavingProduct = true;
            _isLoadingCatalog = true;
            StateHasChanged();
            var copyResult = await ProductsApiClient.CopyToOutletAsync(copyRequest);
            if (!copyResult.IsSuccess || copyResult.Data is null)
            {
                Snackbar.Add(copyResult.ErrorMessage ?? "Unable to share the catalogue.", Severity.Error);
                return;
            }

            // The catalog is reloaded before the summary is built. For example, 0 created with 2
            // already shared and 1 matched reports "Nothing new was created. 3 product(s)…".
            // Conflicts add a sentence, and any failures or conflicts turn the message into a
            // warning. Both messages stay visible for 9000 ms.
            await LoadAsync();
            var data = copyResult.Data;
            var skipped = data.ProductsAlreadyShared + data.ProductsMatchedExisting;
            var distribution = data.ProductsCreated <= 0
                ? $"Nothing new was created. {skipped} product(s) were already shared or matched the destination."
                : $"{data.ProductsCreated} product(s) shared to {_selectedOutlet?.Name}; {skipped} duplicate(s) safely skipped.";
            if (data.ProductsConflicting > 0)
            {
                distribution += $" {data.ProductsConflicting} identity, product-code or barcode conflict(s) need review.";
            }

            Snackbar.Add(
                distribution,
                data.ProductsFailed > 0 || data.ProductsConflicting > 0 ? Severity.Warning : Severity.Success,
                static config => config.VisibleStateDuration = 9000);

            // Only the first three warnings are joined into one informational message, which keeps
            // the snackbar short when the copy produced many.
            if (data.Warnings.Count > 0)
            {
                Snackbar.Add(
                    string.Join(" ", data.Warnings.Take(3)),
                    Severity.Info,
                    static config => config.VisibleStateDuration = 9000);
            }
        }
        catch (HttpRequestException)
        {
            Snackbar.Add("Unable to share products because the POS API is not reachable.", Severity.Warning);
        }
        finally
        {
            _isSavingProduct = false;
            _isLoadingCatalog = false;
        }
    }

    /// <summary>
    /// Stock is fetched before the dialog opens, and the dialog is shown only when the fetch
    /// succeeds. Unlike the editing dialogs, this one closes on backdrop click or Escape, and its
    /// result is not awaited because nothing changes here.
    /// </summary>
    private async Task OpenOutletAvailabilityAsync(ProductDto product)
    {
        var result = await ProductsApiClient.GetOutletAvailabilityAsync(product.Id);
        if (!result.IsSuccess)
        {
            Snackbar.Add(result.ErrorMessage ?? "Unable to load outlet stock.", Severity.Error);
            return;
        }

        var parameters = new DialogParameters
        {
            ["Product"] = product,
            ["Availability"] = result.Data ?? []
        };
        var options = new DialogOptions
        {
            FullScreen = true,
            FullWidth = true,
            CloseButton = false,
            BackdropClick = true,
            CloseOnEscapeKey = true
        };

        await DialogService.ShowAsync<ProductOutletAvailabilityDialog>(string.Empty, parameters, options);
    }

    /// <summary>
    /// Looks the product up in the loaded list, so the confirmation can name it and count its
    /// active variants. The delete request is sent only when the dialog returns a non-cancelled
    /// result whose data is exactly true; a null result also stops here through `?.Canceled !=
    /// false`.
    /// </summary>
    private async Task DeleteAsync(int id)
    {
        var product = _products.FirstOrDefault(item => item.Id == id);
        if (product is null)
        {
            Snackbar.Add("Product not found in the current catalog list.", Severity.Warning);
            return;
        }

        var variantCount = ActiveVariants(product).Count;
        var parameters = new DialogParameters<ConfirmActionDialog>
        {
            { dialog => dialog.Title, "Delete product?" },
            {
                dialog => dialog.Message, variantCount > 0
                    ? $"Delete {product.Name} and its {variantCount} active variant(s)? This removes the item from catalog, POS lookup, and menu assignment screens."
                    : $"Delete {product.Name}? This removes the item from catalog, POS lookup, and menu assignment screens."
            },
            { dialog => dialog.ConfirmText, "Delete Product" },
            { dialog => dialog.CancelText, "Keep Product" },
            { dialog => dialog.Icon, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zm2.46-7.12l1.41-1.41L12 12.59l2.12-2.12 1.41 1.41L13.41 14l2.12 2.12-1.41 1.41L12 15.41l-2.12 2.12-1.41-1.41L10.59 14l-2.13-2.12zM15.5 4l-1-1h-5l-1 1H5v2h14V4z\"/>" },
            { dialog => dialog.IconColor, Color.Error },
            { dialog => dialog.ConfirmColor, Color.Error }
        };
        var options = new DialogOptions
        {
            CloseButton = true,
            MaxWidth = MaxWidth.Small,
            FullWidth = true
        };

        var dialog = await DialogService.ShowAsync<ConfirmActionDialog>("Confirm Delete", parameters, options);
        var result = await dialog.Result;

        if (result?.Canceled != false || result.Data is not true)
        {
            return;
        }

        try
        {
            await ProductsApiClient.DeleteAsync(id);
            Snackbar.Add("Product deleted.", Severity.Warning);
            await LoadAsync();
        }
        catch (HttpRequestException)
        {
            Snackbar.Add("Unable to delete product because the POS API is not reachable.", Severity.Warning);
        }
    }

    /// <summary>
    /// Copies a loaded product into an editable model. Blank `FoodType`, `Uom` and `GstType` become
    /// "Not specified", "Pc" and "CGST + SGST", and a missing client id falls back to the query
    /// `ClientId`. All variants are copied, including inactive ones, unlike the list rows, which
    /// show only active variants.
    /// </summary>
    private ProductUpsertDto ToUpsertModel(ProductDto product) => new()
    {
        ImageSha256 = product.ImageSha256,
        Id = product.Id,
        ClientTenantId = product.ClientTenantId ?? ClientId,
        Name = product.Name,
        Barcode = product.Barcode,
        UniversalBarcode = product.UniversalBarcode,
        BrandName = product.BrandName,
        CompanyName = product.CompanyName,
        ProductCode = product.ProductCode,
        FoodType = string.IsNullOrWhiteSpace(product.FoodType) ? "Not specified" : product.FoodType,
        KitchenDepartment = product.KitchenDepartment,
        Uom = string.IsNullOrWhiteSpace(product.Uom) ? "Pc" : product.Uom,
        HsnCode = product.HsnCode,
        GstType = string.IsNullOrWhiteSpace(product.GstType) ? "CGST + SGST" : product.GstType,
        CategoryId = product.CategoryId,
        PurchasePrice = product.PurchasePrice,
        SellingPrice = product.SellingPrice,
        WholesalePrice = product.WholesalePrice,
        SpecialPrice = product.SpecialPrice,
        TaxRate = product.TaxRate,
        CessRate = product.CessRate,
        SalesCommissionPercent = product.SalesCommissionPercent,
        TrackStock = product.TrackStock,
        StockQuantity = product.StockQuantity,
        ReorderLevel = product.ReorderLevel,
        ReorderQuantity = product.ReorderQuantity,
        ExpiryAlertDays = product.ExpiryAlertDays,
        TrackingMode = product.TrackingMode,
        WarrantyMonths = product.WarrantyMonths,
        StorageLocation = product.StorageLocation,
        CompatibilityGroupId = product.CompatibilityGroupId,
        CompatibilityGroupCode = product.CompatibilityGroupCode,
        IsQuickItem = product.IsQuickItem,
        IsActive = product.IsActive,
        Variants = product.Variants
            .Select(variant => new ProductVariantUpsertDto
            {
                Id = variant.Id,
                Name = variant.Name,
                Barcode = variant.Barcode,
                UniversalBarcode = variant.UniversalBarcode,
                PurchasePrice = variant.PurchasePrice,
                SellingPrice = variant.SellingPrice,
                TrackStock = variant.TrackStock,
                StockQuantity = variant.StockQuantity,
                ReorderLevel = variant.ReorderLevel,
                IsDefault = variant.IsDefault,
                IsActive = variant.IsActive
            })
            .ToList()
    };

    /// <summary>
    /// A category with a parent shows as "Parent &gt; Name"; a top-level category shows its own
    /// name. The same text is used for sorting in `ScopedCategories` and for the dropdown labels.
    /// </summary>
    private string CategoryDisplayName(CategoryDto category) =>
        category.ParentCategoryName is null
            ? category.Name
            : $"{category.ParentCategoryName} > {category.Name}";

    /// <summary>
    /// A blank search matches every product. Otherwise any case-insensitive substring hit counts:
    /// the name, barcodes, code, storage, fitment fields or supported models, or the name or
    /// barcode of any variant, inactive ones included. For example, "abc" matches a barcode
    /// "XABC1". Null optional fields compare as non-matches through `== true`.
    /// </summary>
    private bool ProductMatchesSearch(ProductDto product)
    {
        if (string.IsNullOrWhiteSpace(_search))
        {
            return true;
        }

        return product.Name.Contains(_search, StringComparison.OrdinalIgnoreCase) ||
               product.Barcode?.Contains(_search, StringComparison.OrdinalIgnoreCase) == true ||
               product.UniversalBarcode?.Contains(_search, StringComparison.OrdinalIgnoreCase) == true ||
               product.ProductCode?.Contains(_search, StringComparison.OrdinalIgnoreCase) == true ||
               product.StorageLocation?.Contains(_search, StringComparison.OrdinalIgnoreCase) == true ||
               product.CompatibilityGroupCode?.Contains(_search, StringComparison.OrdinalIgnoreCase) == true ||
               product.CompatibilityGroupName?.Contains(_search, StringComparison.OrdinalIgnoreCase) == true ||
               product.SupportedModels?.Contains(_search, StringComparison.OrdinalIgnoreCase) == true ||
               product.Variants.Any(variant =>
                   variant.Name.Contains(_search, StringComparison.OrdinalIgnoreCase) ||
                   variant.Barcode?.Contains(_search, StringComparison.OrdinalIgnoreCase) == true ||
                   variant.UniversalBarcode?.Contains(_search, StringComparison.OrdinalIgnoreCase) == true);
    }

    /// <summary>
    /// "all", and any other value, lets every product through. Quick and regular are exact
    /// opposites, so together they cover the whole catalog.
    /// </summary>
    private bool ProductMatchesScope(ProductDto product) =>
        _productScope switch
        {
            ProductScopeMode.Quick => product.IsQuickItem,
            ProductScopeMode.Regular => !product.IsQuickItem,
            _ => true
        };

    private void ResetPage() => _pageIndex = 0;

    /// <summary>
    /// Keeps `_pageIndex` within 0..TotalPages−1 after the data shrinks. For example, index 4 with
    /// only 2 pages becomes 1. `TotalPages` is at least 1, so the result is never negative, and the
    /// second check only covers an index that started below zero.
    /// </summary>
    private void ClampPage()
    {
        if (_pageIndex >= TotalPages)
        {
            _pageIndex = TotalPages - 1;
        }

        if (_pageIndex < 0)
        {
            _pageIndex = 0;
        }
    }

    /// <summary>
    /// The page moves are bounded by `TotalPages`. For example, with 3 pages `LastPage` sets index
    /// 2, and `NextPage` does nothing there.
    /// </summary>
    private void FirstPage() => _pageIndex = 0;
    private void PreviousPage() { if (_pageIndex > 0) { _pageIndex--; } }
    private void NextPage() { if (_pageIndex < TotalPages - 1) { _pageIndex++; } }
    private void LastPage() => _pageIndex = TotalPages - 1;

    /// <summary>
    /// Builds a new list on each call. Inactive variants are dropped, and the default variant sorts
    /// first because true orders before false when sorting descending; the rest follow by name.
    /// </summary>
    private static List<ProductVariantDto> ActiveVariants(ProductDto product) =>
        [.. product.Variants
            .Where(variant => variant.IsActive)
            .OrderByDescending(variant => variant.IsDefault)
            .ThenBy(variant => variant.Name)];

    /// <summary>
    /// A product with no active variants shows its own price. Otherwise the variants' price range
    /// is shown; for example, variants at 120 and 150 show the formatted "min - max", and equal
    /// prices collapse to one value.
    /// </summary>
    private string ProductPriceText(ProductDto product)
    {
        var variants = ActiveVariants(product);
        if (variants.Count == 0)
        {
            return CurrencyDisplay.Format(product.SellingPrice);
        }

        var min = variants.Min(variant => variant.SellingPrice);
        var max = variants.Max(variant => variant.SellingPrice);
        return min == max ? CurrencyDisplay.Format(min) : $"{CurrencyDisplay.Format(min)} - {CurrencyDisplay.Format(max)}";
    }

    /// <summary>
    /// Joins only the non-blank parts with " | ". The tax part appears only when `TaxRate` is above
    /// zero and uses the "0.##" format, so a rate of 12.50 prints as "12.5%" after the GST type.
    /// </summary>
    private static string ProductMasterMeta(ProductDto product) =>
        string.Join(" | ", new[]
        {
            product.BrandName,
            string.IsNullOrWhiteSpace(product.Uom) ? string.Empty : $"UOM {product.Uom}",
            string.IsNullOrWhiteSpace(product.HsnCode) ? string.Empty : $"HSN {product.HsnCode}",
            string.IsNullOrWhiteSpace(product.StorageLocation) ? string.Empty : product.StorageLocation,
            string.IsNullOrWhiteSpace(product.CompatibilityGroupCode) ? string.Empty : $"Fitment {product.CompatibilityGroupCode}",
            product.TaxRate > 0 ? $"{product.GstType} {product.TaxRate:0.##}%" : string.Empty
        }.Where(value => !string.IsNullOrWhiteSpace(value)));

    /// <summary>
    /// An empty or whitespace barcode displays as "Auto".
    /// </summary>
    private static string BarcodeText(string barcode) =>
        string.IsNullOrWhiteSpace(barcode) ? "Auto" : barcode;

    /// <summary>
    /// The universal barcode is trimmed and added after " / " only when it is non-blank. For
    /// example, an empty barcode with universal "123" shows "Auto / 123".
    /// </summary>
    private static string BarcodeSummary(string barcode, string universalBarcode) =>
        string.IsNullOrWhiteSpace(universalBarcode)
            ? BarcodeText(barcode)
            : $"{BarcodeText(barcode)} / {universalBarcode.Trim()}";

    private string ProductRowClass(ProductDto product) =>
        product.Id == _lastSavedProductId
            ? "product-list-row product-row last-saved"
            : "product-list-row product-row";

    /// <summary>
    /// Does nothing for null. Otherwise it clears search, category and scope, sets newest-first
    /// sorting and goes to page 0 through the backing fields, so no setter side effects run. When
    /// the product's outlet is among the active outlets, it also moves the client (for super
    /// admins) and the outlet selection to it. It does not reload; callers run `LoadAsync`
    /// afterwards.
    /// </summary>
    private void FocusSavedProduct(ProductDto? product)
    {
        if (product is null)
        {
            return;
        }

        _lastSavedProductId = product.Id;
        _search = null;
        _selectedCategoryId = null;
        _productScope = ProductScopeMode.All;
        _sortMode = ProductSortMode.Newest;
        _pageIndex = 0;

        if (product.OutletId is > 0 && _allOutlets.FirstOrDefault(outlet => outlet.Id == product.OutletId.Value) is { } targetOutlet)
        {
            if (_isSuperAdmin && targetOutlet.ClientTenantId is > 0)
            {
                _selectedClient = _clients.FirstOrDefault(client => client.Id == targetOutlet.ClientTenantId.Value) ?? _selectedClient;
            }

            ApplyClientScope(_selectedClient, targetOutlet.Id);
        }
    }

    /// <summary>
    /// Non-super-admins, or a null client, get every active outlet. The outlet is chosen in this
    /// order: a positive preferred id if it is in scope, otherwise the current outlet if it is
    /// still in scope, otherwise the first outlet in scope. It ends up null only when the scope is
    /// empty.
    /// </summary>
    private void ApplyClientScope(ClientTenantDto? client, int? preferredOutletId = null)
    {
        _selectedClient = client;
        _outlets = _allOutlets
            .Where(outlet => !_isSuperAdmin || _selectedClient is null || outlet.ClientTenantId == _selectedClient.Id)
            .OrderBy(outlet => outlet.Name)
            .ToList();
        _selectedOutlet = preferredOutletId is > 0
            ? _outlets.FirstOrDefault(outlet => outlet.Id == preferredOutletId.Value)
            : _selectedOutlet is not null ? _outlets.FirstOrDefault(outlet => outlet.Id == _selectedOutlet.Id) : null;
        _selectedOutlet ??= _outlets.FirstOrDefault();
    }

    /// <summary>
    /// Passes no preferred outlet, so the current outlet is kept only if it belongs to the new
    /// client; otherwise the first outlet of that client is taken. If the value arrives as null,
    /// every active outlet is in scope.
    /// </summary>
    private async Task OnClientChangedAsync(ClientTenantDto client)
    {
        ApplyClientScope(client);
        ResetPage();
        await LoadAsync();
    }

    /// <summary>
    /// When the picked outlet has a positive client id, the client is switched to the matching
    /// client, or the current one is kept if none matches, and the outlet list is rebuilt with this
    /// outlet preferred. Without a client id, `_outlets` is left as it was.
    /// </summary>
    private async Task OnOutletChangedAsync(OutletDto outlet)
    {
        _selectedOutlet = outlet;
        if (_selectedOutlet?.ClientTenantId is > 0)
        {
            _selectedClient = _clients.FirstOrDefault(client => client.Id == _selectedOutlet.ClientTenantId.Value) ?? _selectedClient;
            ApplyClientScope(_selectedClient, _selectedOutlet.Id);
        }
        ResetPage();
        await LoadAsync();
    }

    /// <summary>
    /// When the text is empty or equals the selected client's label, the full list is returned.
    /// This way reopening the field shows every client rather than only the one already chosen.
    /// Results are capped at 50, in line with the control's `MaxItems`.
    /// </summary>
    private Task<IEnumerable<ClientTenantDto>> SearchClientsAsync(string? value, CancellationToken cancellationToken)
    {
        IEnumerable<ClientTenantDto> options = _clients;
        if (!string.IsNullOrWhiteSpace(value) &&
            !string.Equals(value, FormatClientLabel(_selectedClient), StringComparison.OrdinalIgnoreCase))
        {
            options = options.Where(client =>
                client.Name.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                client.Code.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                client.ContactName.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                client.OwnerDisplayName.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                client.City.Contains(value, StringComparison.OrdinalIgnoreCase));
        }

        return Task.FromResult(options.Take(50));
    }

    /// <summary>
    /// Same rules as the client search, applied to the outlets in the current client scope and
    /// matched on name, code or city.
    /// </summary>
    private Task<IEnumerable<OutletDto>> SearchOutletsAsync(string? value, CancellationToken cancellationToken)
    {
        IEnumerable<OutletDto> options = _outlets;
        if (!string.IsNullOrWhiteSpace(value) &&
            !string.Equals(value, FormatOutletLabel(_selectedOutlet), StringComparison.OrdinalIgnoreCase))
        {
            options = options.Where(outlet =>
                outlet.Name.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                outlet.Code.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                outlet.City.Contains(value, StringComparison.OrdinalIgnoreCase));
        }

        return Task.FromResult(options.Take(50));
    }

    /// <summary>
    /// Produces "Name (Code)". The search functions compare the typed text against this same label
    /// to tell "showing the current selection" apart from a new query.
    /// </summary>
    private static string FormatClientLabel(ClientTenantDto? client) =>
        client is null ? string.Empty : $"{client.Name} ({client.Code})";

    private static string FormatOutletLabel(OutletDto? outlet) =>
        outlet is null ? string.Empty : $"{outlet.Name} ({outlet.Code})";

    /// <summary>
    /// A product with active variants shows only a variant-count chip, because stock is then held
    /// per variant. Otherwise the chip is informational when stock is not tracked, a warning at or
    /// below the reorder level, and success above it; for example, quantity 5 with reorder level 5
    /// is a warning.
    /// </summary>
    private RenderFragment StockBadge(ProductDto product) => builder =>
    {
        var variants = ActiveVariants(product);
        if (variants.Count > 0)
        {
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddAttribute(1, nameof(MudChip<string>.Color), Color.Secondary);
            builder.AddAttribute(2, nameof(MudChip<string>.Variant), Variant.Outlined);
            builder.AddAttribute(3, nameof(MudChip<string>.ChildContent), (RenderFragment)(chipBuilder =>
            {
                chipBuilder.AddContent(4, $"{variants.Count} variants");
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudChip<string>>(5);
        builder.AddAttribute(6, nameof(MudChip<string>.Color), !product.TrackStock
            ? Color.Info
            : product.StockQuantity <= product.ReorderLevel ? Color.Warning : Color.Success);
        builder.AddAttribute(7, nameof(MudChip<string>.Variant), Variant.Outlined);
        builder.AddAttribute(8, nameof(MudChip<string>.ChildContent), (RenderFragment)(chipBuilder =>
        {
            chipBuilder.AddContent(9, !product.TrackStock ? "Not tracked" : product.StockQuantity);
        }));

        builder.CloseComponent();
    };

    /// <summary>
    /// Uses the same colour rules as the product badge, applied to the variant's own tracking,
    /// quantity and reorder level, and renders as a smaller chip to suit the indented variant row.
    /// </summary>
    private RenderFragment StockBadge(ProductVariantDto variant) => builder =>
    {
        builder.OpenComponent<MudChip<string>>(0);
        builder.AddAttribute(1, nameof(MudChip<string>.Color), !variant.TrackStock
            ? Color.Info
            : variant.StockQuantity <= variant.ReorderLevel ? Color.Warning : Color.Success);
        builder.AddAttribute(2, nameof(MudChip<string>.Variant), Variant.Outlined);
        builder.AddAttribute(3, nameof(MudChip<string>.Size), Size.Small);
        builder.AddAttribute(4, nameof(MudChip<string>.ChildContent), (RenderFragment)(chipBuilder =>
        {
            chipBuilder.AddContent(5, !variant.TrackStock ? "Not tracked" : variant.StockQuantity);
        }));
        builder.CloseComponent();
    };

    private RenderFragment StatusBadge(bool isActive) => builder =>
    {
        builder.OpenComponent<MudChip<string>>(0);
        builder.AddAttribute(1, nameof(MudChip<string>.Color), isActive ? Color.Success : Color.Default);
        builder.AddAttribute(2, nameof(MudChip<string>.Variant), Variant.Filled);
        builder.AddAttribute(3, nameof(MudChip<string>.Size), Size.Small);
        builder.AddAttribute(4, nameof(MudChip<string>.ChildContent), (RenderFragment)(chipBuilder =>
        {
            chipBuilder.AddContent(5, isActive ? "Active" : "Inactive");
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Returns to the clients section for that client when a positive `ClientId` came in on the
    /// query string; otherwise it goes to the menus section.
    /// </summary>
    private void BackToOwnerAdmin()
    {
        var target = ClientId is > 0
            ? $"/owner-admin?section=clients&clientId={ClientId.Value}"
            : "/owner-admin?section=menus";
        NavigationManager.NavigateTo(target, forceLoad: false);
    }

    /// <summary>
    /// Any one of these is enough: super admin, the OWNER role, or a permission claim for product
    /// management or for all masters.
    /// </summary>
    private static bool CanManageProducts(ClaimsPrincipal user) =>
        IsSuperAdmin(user)
        || user.IsInRole("OWNER")
        || HasPermission(user, "masters.products.manage")
        || HasPermission(user, "masters.manage");

    /// <summary>
    /// The user counts as a super admin through either the role or a "user_type" claim equal to
    /// "SuperAdmin", ignoring case.
    /// </summary>
    private static bool IsSuperAdmin(ClaimsPrincipal user) =>
        user.IsInRole("SuperAdmin")
        || string.Equals(user.FindFirst("user_type")?.Value, "SuperAdmin", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A claim value of "*" grants every permission. Other values are compared ignoring case, while
    /// the claim type must be exactly "permission".
    /// </summary>
    private static bool HasPermission(ClaimsPrincipal user, string permission) =>
        user.HasClaim(claim =>
            claim.Type == "permission" &&
            (claim.Value == "*" || string.Equals(claim.Value, permission, StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// Every mode ends with newest-first tie-breakers, so equal names or categories keep a stable
    /// order. Both category modes order names A–Z within a category, even in Z-A. The default case
    /// covers `Newest` and any unknown key: `CreatedAt` descending, then `Id` descending, then
    /// name.
    /// </summary>
    private static IOrderedEnumerable<ProductDto> SortForProductPage(IEnumerable<ProductDto> products, string sortMode) =>
        sortMode switch
        {
            ProductSortMode.NameAsc => products.OrderBy(product => product.Name, StringComparer.OrdinalIgnoreCase)
                .ThenByDescending(product => product.CreatedAt)
                .ThenByDescending(product => product.Id),
            ProductSortMode.NameDesc => products.OrderByDescending(product => product.Name, StringComparer.OrdinalIgnoreCase)
                .ThenByDescending(product => product.CreatedAt)
                .ThenByDescending(product => product.Id),
            ProductSortMode.CategoryAsc => products.OrderBy(product => product.CategoryName, StringComparer.OrdinalIgnoreCase)
                .ThenBy(product => product.Name, StringComparer.OrdinalIgnoreCase)
                .ThenByDescending(product => product.CreatedAt)
                .ThenByDescending(product => product.Id),
            ProductSortMode.CategoryDesc => products.OrderByDescending(product => product.CategoryName, StringComparer.OrdinalIgnoreCase)
                .ThenBy(product => product.Name, StringComparer.OrdinalIgnoreCase)
                .ThenByDescending(product => product.CreatedAt)
                .ThenByDescending(product => product.Id),
            _ => products.OrderByDescending(product => product.CreatedAt).ThenByDescending(product => product.Id)
                .ThenBy(product => product.Name, StringComparer.OrdinalIgnoreCase)
        };
}
