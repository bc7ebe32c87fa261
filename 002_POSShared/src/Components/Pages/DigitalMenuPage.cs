/*
 * Renders a table-side ordering page for one outlet. It loads the outlet's menu through
 * DigitalMenusApiClient, lets the guest filter, page and pick variants, keeps a local cart, and
 * submits that cart as an order. All screen state lives in private fields, and BuildRenderTree
 * uses them on every render to pick one of five views: loading, error, confirmation, entry or
 * menu. Event handlers only change fields; Blazor re-renders after each one, so the filtering,
 * paging and total properties are recomputed from the fields every time. Markup is built by hand
 * with RenderTreeBuilder, and one inline style block is appended after the main element.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using POS.Shared.Components.Layout;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components.Pages;

/// <summary>
/// The :int route constraint means only numeric outlet ids match this route. The page is rendered
/// inside EmptyLayout instead of the default layout.
/// </summary>
[Layout(typeof(EmptyLayout))]
[Route("/digital-menu/outlet/{OutletId:int}")]
public class DigitalMenuPage : ComponentBase
{
    /// <summary>
    /// Services come from dependency injection. The API client returns results carrying Data,
    /// ErrorMessage and IsSuccess, the snackbar reports order outcomes, and the JS runtime is used
    /// only to write the last order into browser localStorage.
    /// </summary>
    [Inject] DigitalMenusApiClient DigitalMenusApiClient { get; set; }
    [Inject] ISnackbar Snackbar { get; set; }
    [Inject] IJSRuntime JSRuntime { get; set; }

    [Parameter] public int OutletId { get; set; }
    /// <summary>
    /// Table and OutletNameQuery are filled from the query string, as in ?table=T4, and are null
    /// when absent. Table is forwarded to GetMenuAsync and also serves as a label fallback.
    /// OutletNameQuery is only a display fallback for when the loaded menu supplies no outlet name.
    /// </summary>
    [SupplyParameterFromQuery(Name = "table")] public string Table { get; set; }
    [SupplyParameterFromQuery(Name = "outletName")] public string OutletNameQuery { get; set; }

    /// <summary>
    /// Null until a load returns data, and null again whenever the API returns none. Every reader
    /// uses ?. so views and derived properties fall back to empty lists, zero counts or query
    /// values.
    /// </summary>
    private DigitalMenuDto _menu;
    /// <summary>
    /// Starts true so the first render, which Blazor performs while OnInitializedAsync is still
    /// awaiting, shows the spinner instead of an empty menu.
    /// </summary>
    private bool _isLoading = true;
    /// <summary>
    /// Guards PlaceOrderAsync against a second submit while a request is in flight, and disables
    /// both place-order buttons during that time.
    /// </summary>
    private bool _isSubmitting;
    /// <summary>
    /// Separates the entry card from the full menu. It starts false, and only ShowMenu and
    /// BackToMenu change it, both setting it to true. Once set, the entry card is not shown again
    /// for this component instance.
    /// </summary>
    private bool _showMenu;
    private string _search = string.Empty;
    private string _selectedCategory = AllCategory;
    /// <summary>
    /// The page number is 1-based. Changing the category, the search or the page size resets it to
    /// 1, so the current page stays within TotalPages after the filter shrinks.
    /// </summary>
    private int _page = 1;
    /// <summary>
    /// Should be one of PageSizes so the select shows a matching option; the default of 100 is the
    /// largest of them.
    /// </summary>
    private int _pageSize = 100;
    /// <summary>
    /// A non-blank value takes precedence over the confirmation, entry and menu views in
    /// BuildRenderTree. LoadMenuAsync clears it before each call and then replaces it with the
    /// API's message.
    /// </summary>
    private string _errorMessage;
    /// <summary>
    /// Holds the server's reply to the last successful submit. While it is non-null the
    /// confirmation view is shown, until BackToMenu clears it.
    /// </summary>
    private DigitalMenuOrderResultDto _lastOrder;
    /// <summary>
    /// Holds mutable CartLine objects in insertion order. Lines are removed by reference, and
    /// AddItem matches lines by product id plus variant id, so one product can appear once per
    /// variant.
    /// </summary>
    private readonly List<CartLine> _cart = new();
    /// <summary>
    /// Maps ProductId to the variant currently chosen in that item's dropdown; a null value means
    /// no variant. LoadMenuAsync seeds the entries and OnVariantChanged overwrites them. Adding to
    /// the cart does not remove an entry, so the choice persists.
    /// </summary>
    private readonly Dictionary<int, int?> _selectedVariants = new();

    /// <summary>
    /// Prefers the server's outlet name, then a non-blank outletName query value, then a generated
    /// label. With no menu and no query, outlet 7 yields "Outlet 7".
    /// </summary>
    private string OutletName => _menu?.OutletName ?? (!string.IsNullOrWhiteSpace(OutletNameQuery) ? OutletNameQuery : $"Outlet {OutletId}");
    /// <summary>
    /// Picks the loaded menu's table code, then the table query value, then the literal "Counter".
    /// PlaceOrderAsync sends this label as TableCode, so an order placed without any table
    /// information is sent with "Counter".
    /// </summary>
    private string TableLabel => string.IsNullOrWhiteSpace(_menu?.TableCode) ? (!string.IsNullOrWhiteSpace(Table) ? Table : "Counter") : _menu.TableCode;
    /// <summary>
    /// Takes the upper-cased first letter of at most the first two space-separated words. "green
    /// leaf cafe" gives "GL", and the fallback "Outlet 7" gives "O7". RemoveEmptyEntries drops the
    /// empty parts that repeated spaces would create, so part[0] always exists.
    /// </summary>
    private string BrandInitials => string.Join("", OutletName.Split(' ', StringSplitOptions.RemoveEmptyEntries).Take(2).Select(part => char.ToUpperInvariant(part[0])));
    /// <summary>
    /// Sums quantity times the unit price captured when each line was created. For example, 2 ×
    /// 120.00 plus 1 × 60.00 gives 300.00, and an empty cart gives 0.
    /// </summary>
    private decimal CartTotal => _cart.Sum(line => line.Quantity * line.UnitPrice);
    /// <summary>
    /// Puts the synthetic AllCategory entry in front of the server's category names, which keep
    /// their server order. Before a menu is loaded the sequence is empty and no category buttons
    /// are drawn.
    /// </summary>
    private IEnumerable<string> Categories => _menu is null ? Array.Empty<string>() : new List<string> { AllCategory }.Concat(_menu.Categories.Select(category => category.Name));
    /// <summary>
    /// Recomputed on every access; PagedItems, TotalPages and MenuPagerSummary each read it. An
    /// item passes when the selection is the all entry or matches its CategoryName ignoring case,
    /// and when the search is blank or appears, ignoring case, in its product name or description.
    /// Searching "pan" matches "Paneer Wrap" and also a description mentioning pancakes.
    /// </summary>
    private List<DigitalMenuItemDto> FilteredItems => _menu?.Items
        .Where(item => (IsAllCategory(_selectedCategory) || string.Equals(item.CategoryName, _selectedCategory, StringComparison.OrdinalIgnoreCase)) &&
                       (string.IsNullOrWhiteSpace(_search) || item.ProductName.Contains(_search, StringComparison.OrdinalIgnoreCase) || item.Description.Contains(_search, StringComparison.OrdinalIgnoreCase)))
        .ToList() ?? new List<DigitalMenuItemDto>();
    /// <summary>
    /// The options offered in the page-size dropdown; the initial _pageSize of 100 is one of them.
    /// </summary>
    private static readonly int[] PageSizes = { 20, 50, 100 };
    /// <summary>
    /// Returns the slice for the current 1-based page. With 45 filtered items, a page size of 20
    /// and page 3, it skips 40 and takes the remaining 5.
    /// </summary>
    private IEnumerable<DigitalMenuItemDto> PagedItems => FilteredItems.Skip((_page - 1) * _pageSize).Take(_pageSize);
    /// <summary>
    /// Rounds up and never reports fewer than one page. 45 items at 20 per page gives ceil(2.25) =
    /// 3, while 0 items gives max(1, 0) = 1, so an empty result shows "1 / 1" with both pager
    /// buttons disabled.
    /// </summary>
    private int TotalPages => Math.Max(1, (int)Math.Ceiling(FilteredItems.Count / (double)_pageSize));
    /// <summary>
    /// Builds the range text for the list header. For 45 items, page size 20 and page 3, the start
    /// is (3 − 1) × 20 + 1 = 41 and the end is min(45, 60) = 45, giving "Showing 41-45 of 45".
    /// </summary>
    private string MenuPagerSummary => FilteredItems.Count == 0
        ? "No matching items"
        : $"Showing {((_page - 1) * _pageSize) + 1}-{Math.Min(FilteredItems.Count, _page * _pageSize)} of {FilteredItems.Count}";

    /// <summary>
    /// Raw SVG path markup, passed as the AdornmentIcon value of the search field.
    /// </summary>
    private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.990 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
    /// <summary>
    /// SVG path markup used as the EndIcon of the place-order buttons.
    /// </summary>
    private const string ArrowForwardIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4l-1.41 1.41L16.17 11H4v2h12.17l-5.58 5.59L12 20l8-8z\"/>";

    /// <summary>
    /// Renders exactly one view, chosen in priority order: loading, error, order confirmation,
    /// entry card, then the menu. Because of that order an error message hides any confirmation or
    /// menu. The style block is added after the main element on every branch, so every view shares
    /// the same CSS.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers in each render method are fixed literals, distinct within the method,
        // so Blazor's diff can match frames between renders. Loops reuse the same numbers on every
        // iteration, which is the expected pattern.
        builder.OpenElement(0, "main");
        builder.AddAttribute(1, "class", "digital-menu-shell");
        if (_isLoading)
        {
            RenderLoading(builder);
        }
        else if (!string.IsNullOrWhiteSpace(_errorMessage))
        {
            RenderError(builder);
        }
        else if (_lastOrder is not null)
        {
            RenderConfirmation(builder);
        }
        else if (!_showMenu)
        {
            RenderEntry(builder);
        }
        else
        {
            RenderMenu(builder);
        }
        builder.CloseElement();
        builder.AddMarkupContent(2, MenuStyles);
    }

    /// <summary>
    /// Static because it reads no instance state. It shows an indeterminate MudProgressCircular
    /// while a load is running.
    /// </summary>
    private static void RenderLoading(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "section");
        builder.AddAttribute(11, "class", "digital-menu-state");
        builder.OpenComponent<MudProgressCircular>(12);
        builder.AddComponentParameter(13, "Indeterminate", true);
        builder.AddComponentParameter(14, "Color", Color.Primary);
        builder.CloseComponent();
        builder.AddMarkupContent(15, "<strong>Loading menu</strong>");
        builder.CloseElement();
    }

    /// <summary>
    /// Shows the API's error text and a Retry button wired to LoadMenuAsync. That handler is
    /// asynchronous, so Blazor re-renders at its first await, showing the spinner during the retry,
    /// and renders again when it completes.
    /// </summary>
    private void RenderError(RenderTreeBuilder builder)
    {
        builder.OpenElement(20, "section");
        builder.AddAttribute(21, "class", "digital-menu-state");
        builder.AddMarkupContent(22, "<span class=\"material-icons\">error_outline</span>");
        builder.OpenElement(23, "strong");
        builder.AddContent(24, _errorMessage);
        builder.CloseElement();
        builder.OpenComponent<MudButton>(25);
        builder.AddComponentParameter(26, "Variant", Variant.Filled);
        builder.AddComponentParameter(27, "Color", Color.Primary);
        builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadMenuAsync));
        // Component child content is passed as a RenderFragment under the ChildContent attribute.
        // This is the builder form of writing text between a component's tags.
        builder.AddAttribute(29, "ChildContent", (RenderFragment)(content => content.AddContent(30, "Retry")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Called only when _lastOrder is non-null, so its fields are read without null checks. Token,
    /// table, item count and total come from the server's reply, not from the local cart, which
    /// PlaceOrderAsync has already emptied.
    /// </summary>
    private void RenderConfirmation(RenderTreeBuilder builder)
    {
        builder.OpenElement(40, "section");
        builder.AddAttribute(41, "class", "digital-order-confirmation");
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "brand-mark");
        builder.AddContent(44, BrandInitials);
        builder.CloseElement();
        builder.AddMarkupContent(45, "<span class=\"material-icons confirmation-icon\">task_alt</span><h1>Order sent</h1><p>Your order is waiting for restaurant acceptance.</p>");
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "confirmation-grid");
        RenderConfirmationValue(builder, "Token", _lastOrder.Token);
        RenderConfirmationValue(builder, "Table", _lastOrder.TableCode);
        RenderConfirmationValue(builder, "Items", _lastOrder.ItemCount);
        // The total is formatted with FormatCurrency. Token, table and item count are rendered
        // through their plain string form.
        RenderConfirmationValue(builder, "Total", FormatCurrency(_lastOrder.Total));
        builder.CloseElement();
        builder.AddMarkupContent(48, "<div class=\"confirmation-status\"><span class=\"material-icons\">hourglass_top</span><div><strong>New digital order</strong><small>The counter will accept and send it to kitchen shortly.</small></div></div>");
        builder.OpenComponent<MudButton>(49);
        builder.AddComponentParameter(50, "Variant", Variant.Outlined);
        builder.AddComponentParameter(51, "Color", Color.Primary);
        // Back to Menu calls BackToMenu, which clears _lastOrder and also sets _showMenu. The
        // guest therefore returns to the menu rather than the entry card.
        builder.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BackToMenu));
        builder.AddAttribute(53, "ChildContent", (RenderFragment)(content => content.AddContent(54, "Back to Menu")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders a label above a value. The value is typed object so strings and numbers share one
    /// helper, and AddContent renders it through its string form.
    /// </summary>
    private static void RenderConfirmationValue(RenderTreeBuilder builder, string label, object value)
    {
        builder.OpenElement(60, "div");
        builder.OpenElement(61, "span");
        builder.AddContent(62, label);
        builder.CloseElement();
        builder.OpenElement(63, "strong");
        builder.AddContent(64, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Shown before the menu: the outlet name, the table label and a View Menu button that calls
    /// ShowMenu. The decorative pattern is marked aria-hidden so screen readers skip it.
    /// </summary>
    private void RenderEntry(RenderTreeBuilder builder)
    {
        builder.OpenElement(80, "section");
        builder.AddAttribute(81, "class", "digital-menu-entry");
        builder.AddMarkupContent(82, "<div class=\"entry-pattern\" aria-hidden=\"true\"><span class=\"entry-ring ring-one\"></span><span class=\"entry-ring ring-two\"></span><span class=\"entry-dots dots-one\"></span><span class=\"entry-dots dots-two\"></span><span class=\"entry-mark mark-one\">×</span><span class=\"entry-mark mark-two\">››</span></div>");
        builder.OpenElement(83, "article");
        builder.AddAttribute(84, "class", "entry-card");
        builder.AddMarkupContent(85, "<div class=\"entry-plate\"><span class=\"material-icons\">restaurant</span></div><span class=\"entry-kicker\">Scan & order</span>");
        builder.OpenElement(86, "h1");
        builder.AddContent(87, OutletName);
        builder.CloseElement();
        builder.OpenElement(88, "p");
        builder.AddContent(89, "Table ");
        builder.AddContent(90, TableLabel);
        builder.CloseElement();
        builder.OpenElement(91, "button");
        builder.AddAttribute(92, "type", "button");
        builder.AddAttribute(93, "class", "entry-menu-button");
        // A plain HTML button takes an EventCallback through its onclick attribute. Blazor
        // attaches it as the event handler and re-renders the component after it runs.
        builder.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowMenu));
        builder.AddMarkupContent(95, "<span>View Menu</span><span class=\"material-icons\">arrow_forward</span>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Lays out the header, hero, search field, category buttons, item list with pager, and cart
    /// panel, and appends the narrow-screen cart bar only when the cart has lines. Everything here
    /// reads derived properties. Any handler that changes _search, _selectedCategory, _page,
    /// _pageSize, _selectedVariants or _cart is therefore reflected on the next render.
    /// </summary>
    private void RenderMenu(RenderTreeBuilder builder)
    {
        builder.OpenElement(100, "header");
        builder.AddAttribute(101, "class", "digital-menu-top");
        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "class", "brand-mark");
        builder.AddContent(104, BrandInitials);
        builder.CloseElement();
        builder.OpenElement(105, "div");
        builder.OpenElement(106, "strong");
        builder.AddContent(107, OutletName);
        builder.CloseElement();
        builder.OpenElement(108, "span");
        builder.AddContent(109, "Table ");
        builder.AddContent(110, TableLabel);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(111, "button");
        builder.AddAttribute(112, "type", "button");
        builder.AddAttribute(113, "class", "table-pill");
        builder.AddMarkupContent(114, "<span class=\"material-icons\">table_restaurant</span>");
        builder.OpenElement(115, "strong");
        builder.AddContent(116, TableLabel);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(120, "section");
        builder.AddAttribute(121, "class", "digital-menu-hero");
        builder.AddMarkupContent(122, "<div class=\"brand-graphic\" aria-hidden=\"true\"><div class=\"plate-ring\"><span class=\"material-icons\">restaurant</span></div><i class=\"steam steam-one\"></i><i class=\"steam steam-two\"></i><i class=\"steam steam-three\"></i></div>");
        builder.OpenElement(123, "div");
        builder.AddMarkupContent(124, "<span class=\"hero-kicker\">Digital menu</span>");
        builder.OpenElement(125, "h1");
        builder.AddContent(126, OutletName);
        builder.CloseElement();
        builder.AddMarkupContent(127, "<p>Browse, add items, and send your table order to the counter.</p>");
        builder.CloseElement();
        builder.OpenElement(128, "div");
        builder.AddAttribute(129, "class", "menu-hero-stats");
        // Hero counts come from the whole menu, not the filtered list, and show 0 when no menu is
        // loaded.
        RenderHeroStat(builder, _menu?.Items.Count ?? 0, "Items");
        RenderHeroStat(builder, _menu?.Categories.Count ?? 0, "Categories");
        RenderHeroStat(builder, TableLabel, "Table");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(140, "div");
        builder.AddAttribute(141, "class", "digital-menu-workspace");
        builder.OpenElement(142, "div");
        builder.AddAttribute(143, "class", "digital-menu-main");

        builder.OpenElement(144, "section");
        builder.AddAttribute(145, "class", "digital-menu-search");
        builder.OpenComponent<MudTextField<string>>(146);
        builder.AddComponentParameter(147, "Value", _search);
        // Value plus ValueChanged is a manual two-way binding. With Immediate set, the field
        // raises ValueChanged as the guest types, so the list refilters and returns to page 1 on
        // each change.
        builder.AddComponentParameter(148, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSearchChanged));
        builder.AddComponentParameter(149, "Placeholder", "Search item");
        builder.AddComponentParameter(150, "Immediate", true);
        builder.AddComponentParameter(151, "Margin", Margin.Dense);
        builder.AddComponentParameter(152, "Variant", Variant.Outlined);
        builder.AddComponentParameter(153, "Adornment", Adornment.Start);
        builder.AddComponentParameter(154, "AdornmentIcon", SearchIcon);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(160, "nav");
        builder.AddAttribute(161, "class", "digital-menu-categories");
        builder.AddAttribute(162, "aria-label", "Menu categories");
        // Each button's lambda captures the loop variable. A foreach variable is scoped per
        // iteration, so every button selects its own category.
        foreach (var category in Categories)
        {
            builder.OpenElement(163, "button");
            builder.AddAttribute(164, "type", "button");
            builder.AddAttribute(165, "class", CategoryClass(category));
            builder.AddAttribute(166, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCategory(category)));
            builder.OpenElement(167, "span");
            builder.AddAttribute(168, "class", "material-icons");
            builder.AddContent(169, CategoryIcon(category));
            builder.CloseElement();
            builder.OpenElement(170, "strong");
            builder.AddContent(171, category);
            builder.CloseElement();
            builder.OpenElement(172, "small");
            // The number under each button is the server's per-category ItemCount, or the full
            // item count for the all entry. It is not the number left after the current search.
            builder.AddContent(173, CategoryItemCount(category));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(180, "section");
        builder.AddAttribute(181, "class", "digital-menu-list");
        builder.OpenElement(182, "div");
        builder.AddAttribute(183, "class", "menu-list-head");
        builder.OpenElement(184, "div");
        builder.OpenElement(185, "h2");
        // The heading shows the selected category text. It is AllCategory after each load.
        builder.AddContent(186, _selectedCategory);
        builder.CloseElement();
        builder.OpenElement(187, "span");
        builder.AddContent(188, MenuPagerSummary);
        builder.CloseElement();
        builder.CloseElement();
        // The page-size select shows _pageSize and offers the PageSizes values. Choosing one calls
        // OnPageSizeChanged, which also returns to page 1.
        builder.OpenComponent<MudSelect<int>>(189);
        builder.AddComponentParameter(190, "Value", _pageSize);
        builder.AddComponentParameter(191, "ValueChanged", EventCallback.Factory.Create<int>(this, OnPageSizeChanged));
        builder.AddComponentParameter(192, "Variant", Variant.Outlined);
        builder.AddComponentParameter(193, "Margin", Margin.Dense);
        builder.AddComponentParameter(194, "Dense", true);
        builder.AddComponentParameter(195, "Class", "menu-page-size");
        builder.AddAttribute(196, "ChildContent", (RenderFragment)(options =>
        {
            foreach (var pageSize in PageSizes)
            {
                options.OpenComponent<MudSelectItem<int>>(197);
                options.AddComponentParameter(198, "Value", pageSize);
                options.AddAttribute(199, "ChildContent", (RenderFragment)(content => content.AddContent(200, pageSize)));
                options.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // PagedItems is evaluated twice here, once by Any and once by foreach, and it refilters
        // each time. Both evaluations read the same fields during one render, so they agree.
        if (!PagedItems.Any())
        {
            builder.AddMarkupContent(201, "<div class=\"menu-empty-state\"><span class=\"material-icons\">search_off</span><strong>No items found</strong><small>Try another search or category.</small></div>");
        }
        else
        {
            foreach (var item in PagedItems)
            {
                RenderMenuItem(builder, item);
            }
        }

        builder.OpenElement(202, "div");
        builder.AddAttribute(203, "class", "menu-pager");
        builder.OpenElement(204, "button");
        builder.AddAttribute(205, "type", "button");
        // Blazor emits a bool disabled attribute only when it is true, so the previous button is
        // disabled on page 1 and the next button on the last page. The handlers also check bounds,
        // so a click at the edge changes nothing.
        builder.AddAttribute(206, "disabled", _page <= 1);
        builder.AddAttribute(207, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousPage));
        builder.AddMarkupContent(208, "<span class=\"material-icons\">chevron_left</span>");
        builder.CloseElement();
        builder.OpenElement(209, "strong");
        builder.AddContent(210, _page);
        builder.AddContent(211, " / ");
        builder.AddContent(212, TotalPages);
        builder.CloseElement();
        builder.OpenElement(213, "button");
        builder.AddAttribute(214, "type", "button");
        builder.AddAttribute(215, "disabled", _page >= TotalPages);
        builder.AddAttribute(216, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
        builder.AddMarkupContent(217, "<span class=\"material-icons\">chevron_right</span>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The cart panel sits beside the menu column inside the workspace. Below 900px wide the
        // CSS hides it and the fixed cart bar takes its place.
        RenderCartPanel(builder);
        builder.CloseElement();

        // The bar is built only when the cart has lines. At 900px and wider the CSS hides it
        // because the side panel is visible.
        if (_cart.Count > 0)
        {
            RenderCartBar(builder);
        }
    }

    /// <summary>
    /// Renders a value over an uppercase caption in the hero stats grid. The value is object so
    /// counts and the table label share one helper.
    /// </summary>
    private static void RenderHeroStat(RenderTreeBuilder builder, object value, string label)
    {
        builder.OpenElement(130, "div");
        builder.OpenElement(131, "strong");
        builder.AddContent(132, value);
        builder.CloseElement();
        builder.OpenElement(133, "span");
        builder.AddContent(134, label);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Draws one menu card: a tinted thumbnail chosen by category, a veg or non-veg dot, the name
    /// and description, an optional variant dropdown, the current price and an add button. The
    /// price and the add button's state both depend on the variant held in _selectedVariants, so
    /// changing the dropdown updates them on the next render.
    /// </summary>
    private void RenderMenuItem(RenderTreeBuilder builder, DigitalMenuItemDto item)
    {
        builder.OpenElement(230, "article");
        builder.AddAttribute(231, "class", "digital-menu-item");
        builder.OpenElement(232, "div");
        builder.AddAttribute(233, "class", "food-thumb " + FoodTone(item.CategoryName));
        builder.OpenElement(234, "span");
        builder.AddAttribute(235, "class", "material-icons");
        builder.AddContent(236, CategoryIcon(item.CategoryName));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(237, "div");
        builder.AddAttribute(238, "class", "menu-item-copy");
        builder.OpenElement(239, "span");
        builder.AddAttribute(240, "class", "veg-dot " + (IsVeg(item) ? "veg" : "non-veg"));
        builder.CloseElement();
        builder.OpenElement(241, "strong");
        builder.AddContent(242, item.ProductName);
        builder.CloseElement();
        builder.OpenElement(243, "small");
        builder.AddContent(244, item.Description);
        builder.CloseElement();
        // Items without variants get no dropdown. Their SelectedVariantId stays null and
        // SelectedPrice falls back to the item's own price.
        if (item.Variants.Count > 0)
        {
            builder.OpenComponent<MudSelect<int?>>(245);
            builder.AddComponentParameter(246, "Value", SelectedVariantId(item));
            // The lambda captures the item's ProductId, so each card's dropdown writes only its
            // own entry in _selectedVariants.
            builder.AddComponentParameter(247, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => OnVariantChanged(item.ProductId, value)));
            builder.AddComponentParameter(248, "Variant", Variant.Outlined);
            builder.AddComponentParameter(249, "Margin", Margin.Dense);
            builder.AddComponentParameter(250, "Dense", true);
            builder.AddComponentParameter(251, "Class", "variant-select");
            builder.AddAttribute(252, "ChildContent", (RenderFragment)(options =>
            {
                foreach (var variant in item.Variants)
                {
                    options.OpenComponent<MudSelectItem<int?>>(253);
                    // The cast to int? makes the option value's type match MudSelect<int?>, so the
                    // selected value compares equal to an option's value.
                    options.AddComponentParameter(254, "Value", (int?)variant.ProductVariantId);
                    // Unavailable variants are still listed with their price but cannot be chosen.
                    // LoadMenuAsync preselects the first available variant when one exists.
                    options.AddComponentParameter(255, "Disabled", !variant.IsAvailable);
                    options.AddAttribute(256, "ChildContent", (RenderFragment)(content => content.AddContent(257, variant.Name + " - " + FormatCurrency(variant.Price))));
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
        builder.OpenElement(258, "b");
        builder.AddContent(259, FormatCurrency(SelectedPrice(item)));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(260, "button");
        builder.AddAttribute(261, "type", "button");
        builder.AddAttribute(262, "class", "add-item-button");
        // The button is disabled whenever CanAdd is false, so an unavailable item, or an item
        // whose selected variant is unavailable, cannot be added from this button.
        builder.AddAttribute(263, "disabled", !CanAdd(item));
        builder.AddAttribute(264, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddItem(item)));
        builder.AddMarkupContent(265, "<span class=\"material-icons\">add</span>");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Summarises the cart in a side panel. An empty cart shows placeholder text; otherwise the
    /// panel shows one row per line with minus and plus buttons, the cart total and a full-width
    /// place-order button.
    /// </summary>
    private void RenderCartPanel(RenderTreeBuilder builder)
    {
        builder.OpenElement(280, "aside");
        builder.AddAttribute(281, "class", "digital-cart-panel");
        builder.OpenElement(282, "div");
        builder.AddAttribute(283, "class", "cart-panel-head");
        builder.OpenElement(284, "div");
        builder.AddMarkupContent(285, "<span>Your table order</span>");
        builder.OpenElement(286, "strong");
        builder.AddContent(287, TableLabel);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(288, "<span class=\"material-icons\">shopping_bag</span>");
        builder.CloseElement();
        if (_cart.Count == 0)
        {
            builder.AddMarkupContent(289, "<div class=\"cart-panel-empty\"><span class=\"material-icons\">room_service</span><strong>No items yet</strong><small>Add dishes from the menu to place your order.</small></div>");
        }
        else
        {
            builder.OpenElement(290, "div");
            builder.AddAttribute(291, "class", "cart-panel-lines");
            foreach (var line in _cart)
            {
                builder.OpenElement(292, "div");
                builder.AddAttribute(293, "class", "cart-panel-line");
                builder.OpenElement(294, "div");
                builder.OpenElement(295, "strong");
                builder.AddContent(296, CartLineName(line));
                builder.CloseElement();
                builder.OpenElement(297, "small");
                builder.AddContent(298, FormatCurrency(line.UnitPrice));
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(299, "div");
                builder.AddAttribute(300, "class", "cart-qty");
                builder.OpenElement(301, "button");
                builder.AddAttribute(302, "type", "button");
                // Each quantity button captures its own CartLine object. The minus button removes
                // the line once its quantity reaches zero.
                builder.AddAttribute(303, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DecreaseCartLine(line)));
                builder.AddContent(304, "-");
                builder.CloseElement();
                builder.OpenElement(305, "span");
                builder.AddContent(306, line.Quantity);
                builder.CloseElement();
                builder.OpenElement(307, "button");
                builder.AddAttribute(308, "type", "button");
                builder.AddAttribute(309, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => IncreaseCartLine(line)));
                builder.AddContent(310, "+");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(311, "div");
            builder.AddAttribute(312, "class", "cart-panel-total");
            builder.AddMarkupContent(313, "<span>Total</span>");
            builder.OpenElement(314, "strong");
            builder.AddContent(315, FormatCurrency(CartTotal));
            builder.CloseElement();
            builder.CloseElement();
            RenderPlaceOrderButton(builder, true);
        }
        builder.CloseElement();
    }

    /// <summary>
    /// A compact bar for narrow screens that counts units, not lines. A cart with 2 teas and 1 wrap
    /// shows "3 item(s)", with the same total as the side panel.
    /// </summary>
    private void RenderCartBar(RenderTreeBuilder builder)
    {
        builder.OpenElement(330, "footer");
        builder.AddAttribute(331, "class", "digital-cart-bar");
        builder.OpenElement(332, "div");
        builder.OpenElement(333, "strong");
        builder.AddContent(334, _cart.Sum(line => line.Quantity));
        builder.AddContent(335, " item(s)");
        builder.CloseElement();
        builder.OpenElement(336, "span");
        builder.AddContent(337, FormatCurrency(CartTotal));
        builder.CloseElement();
        builder.CloseElement();
        RenderPlaceOrderButton(builder, false);
        builder.CloseElement();
    }

    /// <summary>
    /// Shared by the side panel and the cart bar, so both copies disable together and read
    /// "Sending..." while _isSubmitting is true. Only the panel's copy is full width.
    /// </summary>
    private void RenderPlaceOrderButton(RenderTreeBuilder builder, bool fullWidth)
    {
        builder.OpenComponent<MudButton>(350);
        builder.AddComponentParameter(351, "Variant", Variant.Filled);
        builder.AddComponentParameter(352, "Color", Color.Primary);
        builder.AddComponentParameter(353, "FullWidth", fullWidth);
        builder.AddComponentParameter(354, "EndIcon", ArrowForwardIcon);
        builder.AddComponentParameter(355, "Disabled", _isSubmitting);
        builder.AddComponentParameter(356, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PlaceOrderAsync));
        builder.AddAttribute(357, "ChildContent", (RenderFragment)(content => content.AddContent(358, _isSubmitting ? "Sending..." : "Place Order")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Blazor renders once while this await is pending, showing the spinner because _isLoading
    /// starts true, and again after it completes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadMenuAsync();
    }

    /// <summary>
    /// Starts a fresh load and replaces _menu and _errorMessage with the API result. It then
    /// returns the category filter to the all entry, rebuilds the default variant for every item
    /// and goes back to page 1. The cart, the search text and the page size are left as they are.
    /// </summary>
    private async Task LoadMenuAsync()
    {
        _isLoading = true;
        _errorMessage = null;
        // The table query value is forwarded to the API. The loaded menu's TableCode then takes
        // precedence over it in TableLabel.
        var result = await DigitalMenusApiClient.GetMenuAsync(OutletId, Table);
        _menu = result.Data;
        _errorMessage = result.ErrorMessage;
        _selectedCategory = AllCategory;
        _selectedVariants.Clear();
        // When Data is null the loop runs over an empty list, leaving _selectedVariants empty.
        foreach (var item in _menu?.Items ?? new())
        {
            // Defaults each item to its first available variant, otherwise its first variant,
            // otherwise null. With Small unavailable and Large available the default is Large. If
            // both are unavailable it is Small, which leaves CanAdd false.
            var variant = item.Variants.FirstOrDefault(v => v.IsAvailable) ?? item.Variants.FirstOrDefault();
            _selectedVariants[item.ProductId] = variant?.ProductVariantId;
        }
        _page = 1;
        _isLoading = false;
    }

    /// <summary>
    /// Category buttons call this. The page returns to 1 because the new filter may have fewer
    /// pages.
    /// </summary>
    private void SelectCategory(string category)
    {
        _selectedCategory = category;
        _page = 1;
    }

    /// <summary>
    /// Returns a completed Task to fit the EventCallback&lt;string&gt; handler. The page resets to
    /// 1 for each new search text.
    /// </summary>
    private Task OnSearchChanged(string value)
    {
        _search = value;
        _page = 1;
        return Task.CompletedTask;
    }

    private void OnPageSizeChanged(int pageSize)
    {
        _pageSize = pageSize;
        _page = 1;
    }

    /// <summary>
    /// Does nothing on page 1; the button is also disabled there.
    /// </summary>
    private void PreviousPage()
    {
        if (_page > 1)
        {
            _page--;
        }
    }

    /// <summary>
    /// Compares against TotalPages recomputed from the current filter, so it stops at the last
    /// page.
    /// </summary>
    private void NextPage()
    {
        if (_page < TotalPages)
        {
            _page++;
        }
    }

    /// <summary>
    /// Returns "active" for the button that matches the selection, ignoring case. The style block
    /// highlights that class with the accent colour.
    /// </summary>
    private string CategoryClass(string category)
    {
        return string.Equals(category, _selectedCategory, StringComparison.OrdinalIgnoreCase) ? "active" : string.Empty;
    }

    /// <summary>
    /// The all entry counts every item in the menu. Any other name is looked up in the server's
    /// category list by exact, case-sensitive match, giving 0 when no category has that name or no
    /// menu is loaded.
    /// </summary>
    private int CategoryItemCount(string category)
    {
        if (!IsAllCategory(category))
        {
            return _menu?.Categories.FirstOrDefault(item => item.Name == category)?.ItemCount ?? 0;
        }

        return _menu?.Items.Count ?? 0;
    }

    /// <summary>
    /// Serves both as the label for the unfiltered view and as the marker for it. IsAllCategory
    /// compares ignoring case, so a server category named "all items" is also treated as the
    /// unfiltered view.
    /// </summary>
    private const string AllCategory = "All items";

    private static bool IsAllCategory(string category)
    {
        return string.Equals(category, AllCategory, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Maps a category name to a Material Icons ligature name by exact, case-sensitive match. The
    /// all entry gets "apps", and any unlisted category, including a null name, falls to
    /// "restaurant_menu".
    /// </summary>
    private static string CategoryIcon(string category)
    {
        return category switch
        {
            AllCategory => "apps",
            "Breakfast" => "bakery_dining",
            "Wraps" => "lunch_dining",
            "Beverages" => "local_cafe",
            "Desserts" => "icecream",
            _ => "restaurant_menu"
        };
    }

    /// <summary>
    /// Maps a category name to one of the food-thumb CSS modifiers defined in MenuStyles (cool,
    /// gold, green or warm). Unlisted categories get "warm".
    /// </summary>
    private static string FoodTone(string category)
    {
        return category switch
        {
            "Beverages" => "cool",
            "Breakfast" => "gold",
            "Desserts" => "green",
            _ => "warm"
        };
    }

    /// <summary>
    /// Treats a food type as vegetarian when it contains "veg" but not "non", both ignoring case.
    /// "Veg" and "Vegan" give true and "Non-Veg" gives false. A type with no "veg" at all, such as
    /// "Egg", also gives false and is drawn with the non-veg dot.
    /// </summary>
    private static bool IsVeg(DigitalMenuItemDto item)
    {
        return item.FoodType.Contains("veg", StringComparison.OrdinalIgnoreCase) && !item.FoodType.Contains("non", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns the chosen variant id, or null when the product has no entry in _selectedVariants or
    /// its entry holds null.
    /// </summary>
    private int? SelectedVariantId(DigitalMenuItemDto item)
    {
        return _selectedVariants.TryGetValue(item.ProductId, out var variantId) ? variantId : null;
    }

    /// <summary>
    /// Called from a variant dropdown. It stores the choice under the product id, replacing any
    /// earlier choice.
    /// </summary>
    private void OnVariantChanged(int productId, int? variantId)
    {
        _selectedVariants[productId] = variantId;
    }

    /// <summary>
    /// Uses the selected variant's price when a variant matches, otherwise the item's base price.
    /// An item priced 100 with variants Small at 80 and Large at 120 shows 120 when Large is
    /// selected. It shows 100 when nothing is selected or the id matches no variant.
    /// </summary>
    private decimal SelectedPrice(DigitalMenuItemDto item)
    {
        return item.Variants.FirstOrDefault(variant => variant.ProductVariantId == SelectedVariantId(item))?.Price ?? item.Price;
    }

    /// <summary>
    /// An item without variants can be added when the item itself is available. An item with
    /// variants depends only on its selected variant existing and being available; the item's own
    /// IsAvailable is not read in that branch.
    /// </summary>
    private bool CanAdd(DigitalMenuItemDto item)
    {
        if (item.Variants.Count == 0)
        {
            return item.IsAvailable;
        }

        return item.Variants.Any(variant => variant.ProductVariantId == SelectedVariantId(item) && variant.IsAvailable);
    }

    /// <summary>
    /// Adds one unit of the item with its current variant choice. A line with the same product and
    /// variant gets its quantity raised; otherwise a new line starts at quantity 1 with the
    /// selected price at that moment. Adding Tea Small twice and then Tea Large gives two lines,
    /// with quantities 2 and 1.
    /// </summary>
    private void AddItem(DigitalMenuItemDto item)
    {
        var variantId = SelectedVariantId(item);
        var existing = _cart.FirstOrDefault(cartLine => cartLine.Item.ProductId == item.ProductId && cartLine.ProductVariantId == variantId);
        if (existing is null)
        {
            _cart.Add(new CartLine(item, variantId, SelectedPrice(item), 1));
            return;
        }

        existing.Quantity++;
    }

    /// <summary>
    /// Builds the display name from the line's own variant id, so it stays correct even if the
    /// item's dropdown now shows another variant. A line gives "Tea - Large", or just the product
    /// name when there is no variant or its name is blank.
    /// </summary>
    private static string CartLineName(CartLine line)
    {
        var variantName = line.Item.Variants.FirstOrDefault(variant => variant.ProductVariantId == line.ProductVariantId)?.Name;
        return string.IsNullOrWhiteSpace(variantName) ? line.Item.ProductName : $"{line.Item.ProductName} - {variantName}";
    }

    /// <summary>
    /// Static because it only changes the given line. The EventCallback's receiver is still this
    /// component, so it re-renders and shows the new quantity and totals.
    /// </summary>
    private static void IncreaseCartLine(CartLine line)
    {
        line.Quantity++;
    }

    /// <summary>
    /// Removing the line at zero keeps zero-quantity lines out of the cart and out of the order
    /// request. Removal is by reference, so only this line is removed.
    /// </summary>
    private void DecreaseCartLine(CartLine line)
    {
        line.Quantity--;
        if (line.Quantity <= 0)
        {
            _cart.Remove(line);
        }
    }

    /// <summary>
    /// Sends the cart as an order for this outlet. The flag is set before the await, so the render
    /// Blazor performs at that await shows both buttons disabled with "Sending...". On failure the
    /// cart is kept and a warning appears. On success the reply is stored, a snackbar shows the
    /// token, the confirmation view replaces the menu and the cart is emptied.
    /// </summary>
    private async Task PlaceOrderAsync()
    {
        if (_isSubmitting)
        {
            return;
        }

        _isSubmitting = true;
        // The request is built before the await, so it holds a snapshot of product ids, variant
        // ids and quantities; unit prices are not sent. TableCode comes from TableLabel, so it can
        // be the menu's code, the query value or "Counter".
        var request = new DigitalMenuOrderRequestDto
        {
            TableCode = TableLabel,
            Items = _cart.Select(line => new DigitalMenuOrderLineDto
            {
                ProductId = line.Item.ProductId,
                ProductVariantId = line.ProductVariantId,
                Quantity = line.Quantity
            }).ToList()
        };

        var result = await DigitalMenusApiClient.SubmitOrderAsync(OutletId, request);
        // A successful status with no data also counts as a failure, because the confirmation view
        // reads the reply's fields.
        if (!result.IsSuccess || result.Data is null)
        {
            // Uses the API's message when there is one, otherwise a generic message. Clearing
            // _isSubmitting lets the guest retry with the same cart.
            Snackbar.Add(result.ErrorMessage ?? "Unable to place order.", Severity.Warning);
            _isSubmitting = false;
            return;
        }

        // Serializes the order reply into browser localStorage under a fixed key through JS
        // interop, replacing any order stored there earlier.
        await JSRuntime.InvokeVoidAsync("localStorage.setItem", "pos:last-digital-menu-order", JsonSerializer.Serialize(result.Data));
        Snackbar.Add($"Order sent to the counter. Token {result.Data.Token}", Severity.Success);
        // Assigned only after the storage call completes. Setting it switches the next render to
        // the confirmation view.
        _lastOrder = result.Data;
        _cart.Clear();
        _isSubmitting = false;
    }

    /// <summary>
    /// Clears the confirmation and goes straight to the menu, skipping the entry card.
    /// </summary>
    private void BackToMenu()
    {
        _lastOrder = null;
        _showMenu = true;
    }

    /// <summary>
    /// Moves from the entry card to the menu view.
    /// </summary>
    private void ShowMenu()
    {
        _showMenu = true;
    }

    /// <summary>
    /// Prefixes "Rs " and formats with two decimals using the current culture's decimal separator.
    /// Under a culture that uses a point, 45.5 becomes "Rs 45.50".
    /// </summary>
    private static string FormatCurrency(decimal value)
    {
        return $"Rs {value:0.00}";
    }

    /// <summary>
    /// A single style block emitted after the main element on every render, keyed on the class
    /// names the render methods set. The shell's CSS custom properties are redefined when html or
    /// body carries pos-dark-theme. Media queries at 900px decide whether the side cart panel or
    /// the fixed bottom cart bar is shown.
    /// </summary>
    private const string MenuStyles = """
<style>
    .digital-menu-shell {
        --menu-bg: #f8fafc;
        --menu-surface: #ffffff;
        --menu-surface-soft: #fff7ed;
        --menu-border: #e2e8f0;
        --menu-text: #172033;
        --menu-muted: #64748b;
        --menu-brand: #b91c1c;
        --menu-accent: #f97316;
        --menu-ink: #101827;
        min-height: 100dvh;
        width: 100%;
        margin: 0 auto;
        padding: 24px max(20px, calc((100vw - 1180px) / 2)) 112px;
        background:
            linear-gradient(135deg, rgba(185, 28, 28, .08), transparent 36%),
            radial-gradient(circle at 8% 5%, rgba(249, 115, 22, .2), transparent 24%),
            radial-gradient(circle at 92% 22%, rgba(20, 184, 166, .14), transparent 26%),
            var(--menu-bg);
        color: var(--menu-text);
    }

    .digital-menu-state {
        min-height: 100dvh;
        display: grid;
        place-items: center;
        align-content: center;
        gap: 12px;
        text-align: center;
    }

    .digital-menu-entry {
        position: relative;
        min-height: calc(100dvh - 48px);
        display: grid;
        place-items: center;
        overflow: hidden;
        border-radius: 18px;
        background:
            radial-gradient(circle at 50% 100%, rgba(249, 115, 22, .1), transparent 30%),
            linear-gradient(180deg, rgba(255, 255, 255, .86), rgba(255, 250, 246, .92));
    }

    .entry-pattern {
        position: absolute;
        inset: 0;
        pointer-events: none;
        color: rgba(249, 115, 22, .22);
    }

    .entry-ring,
    .entry-dots,
    .entry-mark {
        position: absolute;
        display: block;
    }

    .entry-ring {
        width: 142px;
        height: 142px;
        border: 2px solid currentColor;
        border-radius: 999px;
        box-shadow:
            inset 0 0 0 14px rgba(249, 115, 22, .04),
            inset 0 0 0 28px rgba(249, 115, 22, .035),
            inset 0 0 0 42px rgba(249, 115, 22, .03);
    }

    .entry-ring.ring-one {
        top: -48px;
        left: -46px;
    }

    .entry-ring.ring-two {
        right: -50px;
        bottom: -36px;
        width: 168px;
        height: 168px;
    }

    .entry-dots {
        width: 104px;
        height: 104px;
        background-image: radial-gradient(currentColor 2px, transparent 2px);
        background-size: 16px 16px;
    }

    .entry-dots.dots-one {
        top: 42px;
        right: 18px;
    }

    .entry-dots.dots-two {
        left: -20px;
        bottom: 110px;
    }

    .entry-mark {
        color: rgba(249, 115, 22, .3);
        font-size: 24px;
        font-weight: 900;
    }

    .entry-mark.mark-one {
        top: 22%;
        left: 14%;
    }

    .entry-mark.mark-two {
        left: 18%;
        bottom: 18%;
        letter-spacing: -5px;
    }

    .entry-card {
        position: relative;
        z-index: 1;
        width: min(360px, calc(100vw - 56px));
        display: grid;
        justify-items: center;
        gap: 10px;
        padding: 28px 24px 26px;
        border: 1px solid rgba(226, 232, 240, .92);
        border-radius: 12px;
        background: rgba(255, 255, 255, .94);
        box-shadow: 0 24px 60px rgba(15, 23, 42, .13);
        text-align: center;
        backdrop-filter: blur(12px);
    }

    .entry-plate {
        position: relative;
        display: grid;
        place-items: center;
        width: 78px;
        height: 78px;
        margin-bottom: 2px;
        border: 8px solid rgba(185, 28, 28, .08);
        border-radius: 999px;
        background: var(--menu-brand);
        color: #ffffff;
        box-shadow: 0 16px 34px rgba(185, 28, 28, .28);
    }

    .entry-plate .material-icons {
        font-size: 34px;
    }

    .entry-kicker {
        color: var(--menu-accent);
        font-size: 11px;
        font-weight: 950;
        letter-spacing: 0;
        text-transform: uppercase;
    }

    .entry-card h1,
    .entry-card p {
        margin: 0;
    }

    .entry-card h1 {
        color: #172033;
        font-size: 24px;
        line-height: 1.15;
    }

    .entry-card p {
        color: var(--menu-muted);
        font-weight: 800;
    }

    .entry-menu-button {
        display: inline-flex;
        align-items: center;
        justify-content: center;
        gap: 8px;
        min-height: 46px;
        margin-top: 8px;
        padding: 0 22px;
        border: 0;
        border-radius: 8px;
        background: linear-gradient(135deg, var(--menu-accent), #ea580c);
        color: #ffffff;
        font-size: 15px;
        font-weight: 950;
        box-shadow: 0 14px 28px rgba(249, 115, 22, .28);
        cursor: pointer;
        transition: transform .15s ease, box-shadow .15s ease;
    }

    .entry-menu-button:hover {
        transform: translateY(-1px);
        box-shadow: 0 18px 34px rgba(249, 115, 22, .34);
    }

    .digital-order-confirmation {
        min-height: calc(100dvh - 36px);
        display: grid;
        align-content: center;
        justify-items: center;
        gap: 14px;
        text-align: center;
    }

    .digital-order-confirmation h1,
    .digital-order-confirmation p {
        margin: 0;
    }

    .confirmation-icon {
        display: grid;
        place-items: center;
        width: 76px;
        height: 76px;
        border-radius: 999px;
        background: #16a34a;
        color: #ffffff;
        font-size: 46px;
        box-shadow: 0 18px 44px rgba(22, 163, 74, .24);
    }

    .confirmation-grid {
        width: 100%;
        display: grid;
        grid-template-columns: repeat(2, minmax(0, 1fr));
        gap: 10px;
        margin: 6px 0;
    }

    .confirmation-grid div,
    .confirmation-status {
        border: 1px solid var(--menu-border);
        border-radius: 8px;
        background: var(--menu-surface);
        color: var(--menu-text);
    }

    .confirmation-grid div {
        padding: 12px;
    }

    .confirmation-grid span,
    .confirmation-grid strong,
    .confirmation-status strong,
    .confirmation-status small {
        display: block;
    }

    .confirmation-grid span,
    .confirmation-status small {
        color: var(--menu-muted);
        font-size: 12px;
    }

    .confirmation-status {
        width: 100%;
        display: grid;
        grid-template-columns: 38px minmax(0, 1fr);
        gap: 10px;
        align-items: center;
        padding: 12px;
        text-align: left;
    }

    .confirmation-status .material-icons {
        color: var(--menu-accent);
    }

    html.pos-dark-theme .digital-menu-shell,
    body.pos-dark-theme .digital-menu-shell {
        --menu-bg: #0f172a;
        --menu-surface: #111827;
        --menu-surface-soft: #1f2937;
        --menu-border: rgba(148, 163, 184, .22);
        --menu-text: #f8fafc;
        --menu-muted: #cbd5e1;
        --menu-brand: #ef4444;
        --menu-accent: #fb923c;
        --menu-ink: #f8fafc;
    }

    .digital-menu-top {
        display: grid;
        grid-template-columns: 42px minmax(0, 1fr) auto;
        gap: 10px;
        align-items: center;
        margin-bottom: 18px;
    }

    .brand-mark,
    .plate-ring {
        display: grid;
        place-items: center;
        border-radius: 999px;
        background: var(--menu-brand);
        color: #ffffff;
        font-weight: 950;
        text-transform: uppercase;
    }

    .brand-mark {
        width: 42px;
        height: 42px;
        box-shadow: 0 10px 24px rgba(185, 28, 28, .28);
    }

    .digital-menu-top strong,
    .digital-menu-top span {
        display: block;
        overflow: hidden;
        text-overflow: ellipsis;
        white-space: nowrap;
    }

    .digital-menu-top span,
    .digital-menu-hero p,
    .digital-menu-item small,
    .menu-list-head span,
    .menu-empty-state small {
        color: var(--menu-muted);
        font-size: 13px;
    }

    .table-pill {
        display: inline-flex;
        align-items: center;
        gap: 5px;
        min-height: 36px;
        padding: 0 10px;
        border: 1px solid var(--menu-border);
        border-radius: 999px;
        background: var(--menu-surface);
        color: var(--menu-text);
    }

    .digital-menu-hero {
        position: relative;
        display: grid;
        grid-template-columns: 118px minmax(0, 1fr) minmax(220px, 300px);
        gap: 22px;
        align-items: center;
        margin: 20px 0 16px;
        padding: 26px;
        border: 1px solid var(--menu-border);
        border-radius: 8px;
        background:
            linear-gradient(135deg, rgba(255, 255, 255, .92), rgba(255, 247, 237, .9)),
            linear-gradient(90deg, var(--menu-surface), var(--menu-surface-soft));
        box-shadow: 0 18px 44px rgba(15, 23, 42, .12);
        overflow: hidden;
    }

    .digital-menu-hero::after {
        content: "";
        position: absolute;
        right: -32px;
        bottom: -32px;
        width: 170px;
        height: 170px;
        border: 22px solid rgba(249, 115, 22, .14);
        border-radius: 999px;
    }

    .brand-graphic {
        position: relative;
        display: grid;
        place-items: center;
        min-height: 110px;
    }

    .plate-ring {
        width: 86px;
        height: 86px;
        border: 8px solid rgba(255, 255, 255, .68);
        box-shadow: 0 16px 38px rgba(185, 28, 28, .28);
        z-index: 1;
    }

    .steam {
        position: absolute;
        top: 0;
        width: 8px;
        height: 28px;
        border-radius: 999px;
        background: rgba(249, 115, 22, .34);
    }

    .steam-one { left: 30px; }
    .steam-two { left: 46px; height: 36px; }
    .steam-three { left: 62px; }

    .hero-kicker {
        display: block;
        color: var(--menu-accent);
        font-size: 11px;
        font-weight: 950;
        letter-spacing: 0;
        text-transform: uppercase;
    }

    .digital-menu-hero h1,
    .digital-menu-hero p,
    .digital-menu-list h2 {
        margin: 0;
    }

    .digital-menu-hero h1 {
        font-size: 34px;
        line-height: 1.15;
    }

    .menu-hero-stats {
        position: relative;
        z-index: 1;
        display: grid;
        grid-template-columns: repeat(3, minmax(0, 1fr));
        gap: 8px;
    }

    .menu-hero-stats div {
        display: grid;
        gap: 2px;
        min-height: 70px;
        align-content: center;
        padding: 10px;
        border: 1px solid rgba(249, 115, 22, .22);
        border-radius: 8px;
        background: rgba(255, 255, 255, .72);
        backdrop-filter: blur(10px);
    }

    .menu-hero-stats strong,
    .menu-hero-stats span {
        display: block;
        overflow: hidden;
        text-overflow: ellipsis;
        white-space: nowrap;
    }

    .menu-hero-stats strong {
        color: var(--menu-ink);
        font-size: 22px;
        line-height: 1;
    }

    .menu-hero-stats span {
        color: var(--menu-muted);
        font-size: 11px;
        font-weight: 900;
        text-transform: uppercase;
    }

    .digital-menu-workspace {
        display: grid;
        grid-template-columns: minmax(0, 1fr) 340px;
        gap: 18px;
        align-items: start;
    }

    .digital-menu-main {
        display: grid;
        gap: 14px;
        min-width: 0;
    }

    .digital-menu-categories {
        display: grid;
        grid-template-columns: repeat(auto-fill, minmax(136px, 1fr));
        gap: 10px;
    }

    .digital-menu-categories button {
        display: grid;
        justify-items: center;
        gap: 5px;
        min-height: 102px;
        padding: 12px;
        border: 1px solid var(--menu-border);
        border-radius: 8px;
        background:
            linear-gradient(180deg, var(--menu-surface), rgba(248, 250, 252, .72));
        color: var(--menu-text);
        font-size: 12px;
        font-weight: 850;
        box-shadow: 0 10px 22px rgba(15, 23, 42, .05);
        cursor: pointer;
        transition: transform .15s ease, border-color .15s ease, box-shadow .15s ease;
    }

    .digital-menu-categories button:hover {
        border-color: rgba(249, 115, 22, .45);
        box-shadow: 0 14px 28px rgba(15, 23, 42, .08);
        transform: translateY(-1px);
    }

    .digital-menu-categories button small {
        color: var(--menu-muted);
    }

    .digital-menu-categories button.active {
        border-color: var(--menu-accent);
        color: var(--menu-accent);
        box-shadow: inset 0 -3px 0 var(--menu-accent);
    }

    .digital-menu-list {
        display: grid;
        gap: 12px;
    }

    .menu-list-head {
        display: flex;
        align-items: center;
        justify-content: space-between;
        gap: 10px;
    }

    .menu-list-head h2 {
        font-size: 18px;
    }

    .menu-page-size {
        width: 86px;
    }

    .digital-menu-item {
        display: grid;
        grid-template-columns: 74px minmax(0, 1fr) 46px;
        gap: 14px;
        align-items: center;
        padding: 14px;
        border: 1px solid var(--menu-border);
        border-radius: 8px;
        background:
            linear-gradient(180deg, var(--menu-surface), rgba(248, 250, 252, .72));
        box-shadow: 0 12px 26px rgba(15, 23, 42, .06);
        transition: transform .15s ease, border-color .15s ease, box-shadow .15s ease;
    }

    .digital-menu-item:hover {
        border-color: rgba(249, 115, 22, .34);
        box-shadow: 0 18px 34px rgba(15, 23, 42, .09);
        transform: translateY(-1px);
    }

    .food-thumb {
        position: relative;
        overflow: hidden;
        display: grid;
        place-items: center;
        width: 74px;
        height: 74px;
        border-radius: 8px;
        color: #ffffff;
    }

    .food-thumb::after {
        content: "";
        position: absolute;
        inset: auto -18px -22px auto;
        width: 54px;
        height: 54px;
        border-radius: 999px;
        border: 10px solid rgba(255, 255, 255, .22);
    }

    .food-thumb .material-icons {
        position: relative;
        z-index: 1;
        font-size: 34px;
    }

    .food-thumb.warm { background: linear-gradient(135deg, #b91c1c, #fb923c); }
    .food-thumb.green { background: linear-gradient(135deg, #047857, #14b8a6); }
    .food-thumb.gold { background: linear-gradient(135deg, #a16207, #facc15); }
    .food-thumb.cool { background: linear-gradient(135deg, #0369a1, #38bdf8); }

    .menu-item-copy strong,
    .menu-item-copy small,
    .menu-item-copy b {
        display: block;
    }

    .variant-select {
        margin: 6px 0;
    }

    .menu-item-copy strong {
        overflow-wrap: anywhere;
    }

    .add-item-button,
    .menu-pager button {
        display: grid;
        place-items: center;
        border: 1px solid #fb923c;
        border-radius: 8px;
        background: var(--menu-surface);
        color: var(--menu-accent);
    }

    .add-item-button {
        width: 42px;
        height: 38px;
        cursor: pointer;
        transition: background .15s ease, color .15s ease, transform .15s ease;
    }

    .add-item-button:hover:not(:disabled) {
        background: var(--menu-accent);
        color: #ffffff;
        transform: translateY(-1px);
    }

    .add-item-button:disabled {
        opacity: .45;
        cursor: not-allowed;
    }

    .veg-dot {
        display: inline-block;
        width: 10px;
        height: 10px;
        margin-bottom: 6px;
        border-radius: 2px;
        border: 2px solid currentColor;
    }

    .veg-dot.veg { color: #16a34a; }
    .veg-dot.non-veg { color: #b45309; }

    .menu-empty-state {
        display: grid;
        place-items: center;
        gap: 4px;
        min-height: 150px;
        border: 1px dashed var(--menu-border);
        border-radius: 8px;
        background: var(--menu-surface);
        text-align: center;
    }

    .menu-pager {
        display: inline-flex;
        justify-content: center;
        align-items: center;
        gap: 12px;
        padding: 8px 0;
        color: var(--menu-text);
    }

    .menu-pager button {
        width: 34px;
        height: 34px;
    }

    .menu-pager button:disabled {
        cursor: not-allowed;
        opacity: .45;
    }

    .digital-cart-bar {
        position: fixed;
        left: 50%;
        bottom: 14px;
        width: min(398px, calc(100vw - 32px));
        transform: translateX(-50%);
        display: flex;
        align-items: center;
        justify-content: space-between;
        gap: 12px;
        padding: 12px;
        border-radius: 8px;
        background: #111827;
        color: #ffffff;
        box-shadow: 0 18px 44px rgba(15, 23, 42, .28);
    }

    .digital-cart-bar strong,
    .digital-cart-bar span {
        display: block;
    }

    .digital-cart-panel {
        position: sticky;
        top: 18px;
        display: grid;
        gap: 14px;
        padding: 16px;
        border: 1px solid var(--menu-border);
        border-radius: 8px;
        background: var(--menu-surface);
        color: var(--menu-text);
        box-shadow: 0 18px 44px rgba(15, 23, 42, .1);
    }

    .cart-panel-head,
    .cart-panel-line,
    .cart-panel-total {
        display: flex;
        align-items: center;
        justify-content: space-between;
        gap: 12px;
    }

    .cart-panel-head {
        padding-bottom: 12px;
        border-bottom: 1px solid var(--menu-border);
    }

    .cart-panel-head span,
    .cart-panel-line small,
    .cart-panel-total span,
    .cart-panel-empty small {
        color: var(--menu-muted);
    }

    .cart-panel-head strong,
    .cart-panel-head span,
    .cart-panel-line strong,
    .cart-panel-line small,
    .cart-panel-total strong,
    .cart-panel-total span,
    .cart-panel-empty strong,
    .cart-panel-empty small {
        display: block;
    }

    .cart-panel-head > .material-icons {
        display: grid;
        place-items: center;
        width: 42px;
        height: 42px;
        border-radius: 999px;
        background: var(--menu-brand);
        color: #ffffff;
    }

    .cart-panel-empty {
        display: grid;
        place-items: center;
        align-content: center;
        gap: 6px;
        min-height: 220px;
        text-align: center;
    }

    .cart-panel-empty .material-icons {
        color: var(--menu-accent);
        font-size: 42px;
    }

    .cart-panel-lines {
        display: grid;
        gap: 10px;
        max-height: 42vh;
        overflow: auto;
        padding-right: 2px;
    }

    .cart-panel-line {
        align-items: flex-start;
        padding: 10px;
        border: 1px solid var(--menu-border);
        border-radius: 8px;
        background: var(--menu-bg);
    }

    .cart-qty {
        display: inline-grid;
        grid-template-columns: 28px 30px 28px;
        align-items: center;
        overflow: hidden;
        border: 1px solid var(--menu-border);
        border-radius: 8px;
        background: var(--menu-surface);
        text-align: center;
        font-weight: 900;
    }

    .cart-qty button {
        height: 30px;
        border: 0;
        background: transparent;
        color: var(--menu-accent);
        font-size: 18px;
        cursor: pointer;
    }

    .cart-panel-total {
        padding-top: 12px;
        border-top: 1px solid var(--menu-border);
        font-size: 18px;
    }

    @media (min-width: 900px) {
        .digital-menu-shell {
            padding-bottom: 32px;
        }

        .digital-cart-bar {
            display: none;
        }
    }

    @media (max-width: 899px) {
        .digital-menu-shell {
            max-width: none;
            padding: 14px 14px 104px;
            background:
                radial-gradient(circle at -5% 3%, rgba(249, 115, 22, .18), transparent 28%),
                radial-gradient(circle at 108% 18%, rgba(185, 28, 28, .1), transparent 30%),
                linear-gradient(180deg, #fffaf6 0%, #f8fafc 44%, #eef2f7 100%);
        }

        .digital-menu-entry {
            min-height: calc(100dvh - 28px);
            border-radius: 0;
            background:
                radial-gradient(circle at 50% 100%, rgba(249, 115, 22, .1), transparent 28%),
                linear-gradient(180deg, #fffaf6 0%, #ffffff 48%, #fff7ed 100%);
        }

        .digital-menu-workspace {
            display: block;
        }

        .digital-cart-panel {
            display: none;
        }

        .digital-menu-hero {
            grid-template-columns: 86px minmax(0, 1fr);
            gap: 14px;
            margin: 14px 0 12px;
            padding: 16px;
            background:
                radial-gradient(circle at 98% 82%, rgba(249, 115, 22, .16), transparent 34%),
                linear-gradient(135deg, #ffffff 0%, #fff7ed 100%);
        }

        .menu-hero-stats {
            grid-column: 1 / -1;
        }

        .digital-menu-hero h1 {
            font-size: 22px;
        }

        .digital-menu-categories {
            grid-auto-flow: column;
            grid-auto-columns: 104px;
            grid-template-columns: none;
            overflow-x: auto;
            padding: 2px 2px 10px;
            scrollbar-width: none;
        }

        .digital-menu-categories::-webkit-scrollbar {
            display: none;
        }

        .digital-menu-categories button {
            min-height: 86px;
            padding: 10px 8px;
            background: #ffffff;
            box-shadow: 0 10px 24px rgba(15, 23, 42, .07);
        }

        .digital-menu-list {
            margin-top: 0;
        }

        .digital-menu-search {
            position: sticky;
            top: 0;
            z-index: 5;
            margin: 0 -2px 12px;
            padding: 6px 2px;
            background: linear-gradient(180deg, rgba(255, 250, 246, .98), rgba(255, 250, 246, .88));
            backdrop-filter: blur(12px);
        }

        .digital-menu-item {
            grid-template-columns: 58px minmax(0, 1fr) 42px;
            gap: 12px;
            padding: 12px;
            background: #ffffff;
            box-shadow: 0 12px 28px rgba(15, 23, 42, .08);
        }

        .food-thumb {
            width: 58px;
            height: 58px;
        }

        .add-item-button {
            width: 38px;
            height: 34px;
        }

        .digital-cart-bar {
            width: min(430px, calc(100vw - 24px));
            bottom: 10px;
            border-radius: 14px;
            background: linear-gradient(135deg, #111827, #312e81);
        }
    }

    @media (min-width: 900px) and (max-width: 1120px) {
        .digital-menu-workspace {
            grid-template-columns: minmax(0, 1fr) 300px;
        }

        .digital-menu-categories {
            grid-template-columns: repeat(auto-fill, minmax(118px, 1fr));
        }
    }

    @media (max-width: 560px) {
        .digital-menu-shell {
            padding-inline: 12px;
        }

        .digital-menu-shell:has(.digital-menu-entry) {
            padding: 0;
        }

        .entry-card {
            width: min(294px, calc(100vw - 64px));
            padding: 24px 20px;
        }

        .entry-card h1 {
            font-size: 20px;
        }

        .entry-ring.ring-one {
            top: -52px;
            left: -58px;
        }

        .entry-ring.ring-two {
            right: -66px;
            bottom: -54px;
        }

        .digital-menu-top {
            grid-template-columns: 42px minmax(0, 1fr) auto;
            margin-bottom: 10px;
        }

        .table-pill {
            grid-column: auto;
            min-height: 32px;
            padding: 0 9px;
            background: #fff7ed;
            border-color: rgba(249, 115, 22, .26);
            color: #172033;
        }

        .digital-menu-hero {
            grid-template-columns: 72px minmax(0, 1fr);
            text-align: left;
            border-color: rgba(249, 115, 22, .24);
            box-shadow: 0 16px 38px rgba(15, 23, 42, .1);
        }

        .menu-hero-stats {
            grid-template-columns: repeat(3, minmax(0, 1fr));
            gap: 6px;
            grid-column: 1 / -1;
        }

        .brand-graphic {
            min-height: 72px;
        }

        .plate-ring {
            width: 64px;
            height: 64px;
            border-width: 6px;
        }

        .plate-ring .material-icons {
            font-size: 28px;
        }

        .steam {
            width: 6px;
            height: 22px;
        }

        .steam-one { left: 16px; }
        .steam-two { left: 28px; height: 28px; }
        .steam-three { left: 40px; }

        .digital-menu-hero::after {
            width: 112px;
            height: 112px;
            right: -34px;
            bottom: -36px;
            border-width: 16px;
        }

        .digital-menu-hero h1 {
            color: #172033;
            font-size: 20px;
        }

        .digital-menu-hero p {
            color: #64748b;
            font-size: 12px;
            line-height: 1.3;
        }

        .menu-hero-stats div {
            min-height: 48px;
            padding: 8px 6px;
            background: rgba(255, 255, 255, .86);
        }

        .menu-hero-stats strong {
            font-size: 17px;
        }

        .menu-hero-stats span {
            font-size: 9px;
        }

        .menu-list-head {
            align-items: flex-end;
        }

        .menu-page-size {
            width: 76px;
        }

        .digital-menu-categories .material-icons {
            display: grid;
            place-items: center;
            width: 34px;
            height: 34px;
            border-radius: 999px;
            background: #fff7ed;
            color: var(--menu-accent);
        }

        .digital-menu-categories button.active .material-icons {
            background: var(--menu-accent);
            color: #ffffff;
        }

        .digital-menu-item {
            grid-template-columns: 54px minmax(0, 1fr) 38px;
            gap: 10px;
            padding: 10px;
        }

        .food-thumb {
            width: 54px;
            height: 54px;
        }

        .food-thumb .material-icons {
            font-size: 28px;
        }

        .menu-item-copy strong {
            font-size: 14px;
            line-height: 1.25;
        }

        .menu-item-copy small {
            font-size: 12px;
        }

        .variant-select {
            margin: 4px 0;
        }

        .add-item-button {
            width: 36px;
            height: 34px;
            border-radius: 10px;
            background: #fff7ed;
        }

        .digital-cart-bar .mud-button-root {
            min-width: 128px;
        }
    }
</style>
""";

    /// <summary>
    /// One cart row: the menu item it came from, the chosen variant id or null, the unit price
    /// fixed at creation, and a quantity that AddItem, IncreaseCartLine and DecreaseCartLine change
    /// in place.
    /// </summary>
    private sealed class CartLine
    {
        public CartLine(DigitalMenuItemDto item, int? productVariantId, decimal unitPrice, int quantity)
        {
            Item = item;
            ProductVariantId = productVariantId;
            UnitPrice = unitPrice;
            Quantity = quantity;
        }

        /// <summary>
        /// Keeps the item so CartLineName can look up the variant name and PlaceOrderAsync can read
        /// ProductId.
        /// </summary>
        public DigitalMenuItemDto Item { get; }
        public int? ProductVariantId { get; }
        /// <summary>
        /// Read-only after construction, so a different price shown in the menu later does not
        /// change lines already in the cart.
        /// </summary>
        public decimal UnitPrice { get; }
        /// <summary>
        /// The only mutable member, changed in place. The UI shows each change because every cart
        /// handler runs through an EventCallback that re-renders the component.
        /// </summary>
        public int Quantity { get; set; }
    }
}
