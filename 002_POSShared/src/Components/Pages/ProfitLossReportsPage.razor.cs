/*
 * Shows a profit-and-loss report page and lets the user export it. The render tree is built by
 * hand, and every render reads the private fields (`_report`, `_period`, `_outletId`, the custom
 * dates and `_activePlTab`). Startup runs in a fixed order: check the user's report permission,
 * take the period from the URL, load currency formatting, load outlets, then load the report. The
 * toolbar changes those fields. Period buttons also rewrite the URL and reload at once, while
 * outlet, date and tab changes wait for "Run P&L" or only switch the visible table. The PDF and
 * Excel exports share one HTML-encoded document from `BuildReportHtml`, which is passed to
 * browser-side `posPrint` functions.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using POS.Shared.Components.Shared;
using POS.Shared.Dtos;
using POS.Shared.Services;
using System.Text;

namespace POS.Shared.Components.Pages;

/// <summary>
/// Only signed-in users reach the page. The second route fills `PeriodRoute` from the last URL
/// segment, so "/reports/profit-loss/quarter" opens on the quarter view, and the bare route keeps
/// the default period.
/// </summary>
[Authorize]
[Layout(typeof(Components.Layout.PosMainLayout))]
[Route("/reports/profit-loss")]
[Route("/reports/profit-loss/{PeriodRoute}")]
public class ProfitLossReportsPage : ComponentBase
{
    /// <summary>
    /// These period names serve three purposes. They are the labels on the period buttons, the
    /// value sent as `Period` in the report request, and, once lowercased, the URL segment written
    /// by `SetPeriodAsync`.
    /// </summary>
    private const string TodayPeriod = "Today";
    private const string MonthPeriod = "Month";
    private const string QuarterPeriod = "Quarter";
    private const string YearPeriod = "Year";
    private const string CustomPeriod = "Custom";
    /// <summary>
    /// Keys for the three result tabs. `BuildRenderTree` compares `_activePlTab` to these with
    /// exact equality, so only the click handlers should assign it, and each handler writes one of
    /// these constants.
    /// </summary>
    private const string PlProductTab = "product";
    private const string PlCategoryTab = "category";
    private const string PlExpenseTab = "expenses";

    [Inject]
    private IClientAuthService AuthService { get; set; } = default!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    /// <summary>
    /// Formats every money value on the page and in the exports through `Money`.
    /// `OnInitializedAsync` loads it before the first real report arrives.
    /// </summary>
    [Inject]
    private CurrencyDisplayService CurrencyDisplay { get; set; } = default!;

    /// <summary>
    /// Used here only to fetch the outlet list for the outlet filter and for the export header
    /// label.
    /// </summary>
    [Inject]
    private OwnerAdminApiClient OwnerAdminApiClient { get; set; } = default!;

    /// <summary>
    /// Supplies the profit-and-loss report itself. All totals, margins and rows shown on the page
    /// come from its result, and this class computes none of them.
    /// </summary>
    [Inject]
    private InvoicesApiClient InvoicesApiClient { get; set; } = default!;

    /// <summary>
    /// Starts as an empty report so the first render has an object to read before any load
    /// finishes. `LoadAsync` replaces it after each request, and falls back to a new empty report
    /// when the API returns no data.
    /// </summary>
    private ProfitLossReportDto _report = new();
    private List<OutletDto> _outlets = [];
    /// <summary>
    /// An outlet id of 0 means "All outlets". It matches the first select item, and `LoadAsync`
    /// sends it as a null `OutletId`.
    /// </summary>
    private int _outletId;
    /// <summary>
    /// The page opens on the month view unless the route names another period.
    /// </summary>
    private string _period = MonthPeriod;
    /// <summary>
    /// The default custom range runs from the first day of the current month to today. These dates
    /// are only sent when `_period` is Custom, and they keep their values when the user switches
    /// between periods.
    /// </summary>
    private DateTime? _fromDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
    private DateTime? _toDate = DateTime.Today;
    /// <summary>
    /// Written by both `LoadOutletsAsync` and `LoadAsync` and shown by `ApiUnavailableAlert`. At
    /// startup the report load runs second, so its error (or null) replaces any outlet error.
    /// </summary>
    private string? _errorMessage;
    /// <summary>
    /// True while a request is in flight; the `ReportLoader` is shown while it is set.
    /// </summary>
    private bool _isLoading;
    private string _activePlTab = PlProductTab;
    /// <summary>
    /// Becomes true only after the permission check in `OnInitializedAsync` passes.
    /// `OnParametersSet` checks it, so a user who was refused never triggers report loads by
    /// changing the URL.
    /// </summary>
    private bool _canViewReports;
    /// <summary>
    /// Carries the "period changed via URL" decision from the synchronous `OnParametersSet` to
    /// `OnParametersSetAsync`, because the load itself must be awaited.
    /// </summary>
    private bool _reloadForRoute;
    /// <summary>
    /// Fixes the order of the period buttons in the toolbar.
    /// </summary>
    private static readonly string[] Periods = [TodayPeriod, MonthPeriod, QuarterPeriod, YearPeriod, CustomPeriod];

    /// <summary>
    /// True when the loaded report has any sales or any row in its three collections. When it is
    /// false, the PDF and Excel buttons are disabled so an empty statement cannot be exported.
    /// </summary>
    private bool HasReportData =>
        _report.Summary.InvoiceCount > 0
        || _report.Lines.Any()
        || _report.Categories.Any()
        || _report.OperatingExpenses.Any();

    [Parameter]
    public string? PeriodRoute { get; set; }

    /// <summary>
    /// Sequence numbers are fixed per call site so Blazor's diff can match frames between renders.
    /// The loop over `Periods` reuses 23–27 for every button, and the three table sections wrap
    /// their rows in regions so their own numbering starts fresh. Conditional blocks (the date
    /// pickers, the loader and each tab) keep distinct numbers, so frames that appear or disappear
    /// do not shift the numbers of the others.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "pl-report-page");

        // Passes the current error message to the shared alert component. It renders on every
        // pass, even when `_errorMessage` is null.
        builder.OpenComponent<ApiUnavailableAlert>(2);
        builder.AddComponentParameter(3, "Message", _errorMessage);
        builder.CloseComponent();

        builder.OpenElement(5, "section");
        builder.AddAttribute(6, "class", "pl-hero");
        builder.AddMarkupContent(7, "<div><span>Finance report</span>\r\n            <h1>Profit and loss</h1>\r\n            <p>Real-world P&L from POS sales, returns, discounts, purchase cost, and operating expenses.</p></div>\r\n        ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "pl-hero-profit");
        builder.OpenElement(10, "small");
        // `RangeLabel` comes from the server report, so before the first load it shows whatever
        // the empty DTO holds.
        builder.AddContent(11, _report.RangeLabel);
        builder.CloseElement();
        builder.OpenElement(13, "strong");
        builder.AddContent(14, Money(_report.Summary.NetProfit));
        builder.CloseElement();
        builder.OpenElement(16, "em");
        // The "0.##" format keeps at most two decimals and drops trailing zeros. For example,
        // 12.345 shows as "12.35%" and 10 shows as "10%".
        builder.AddContent(17, $"{_report.Summary.NetMarginPercent:0.##}% net margin");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "section");
        builder.AddAttribute(20, "class", "pl-toolbar");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "pl-periods");
        // The foreach variable is a fresh variable on each pass in C#, so each button's lambda
        // captures its own period name and not the last one.
        foreach (var period in Periods)
        {
            builder.OpenElement(23, "button");
            builder.AddAttribute(24, "type", "button");
            // `PeriodClass` marks the button that matches `_period` with the "active" class, which
            // the styles highlight.
            builder.AddAttribute(25, "class", PeriodClass(period));
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPeriodAsync(period)));
            builder.AddContent(27, period);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "pl-filters");
        // The date pickers exist only in Custom mode. Leaving Custom removes them from the tree
        // but keeps `_fromDate` and `_toDate` as they are.
        if (_period == CustomPeriod)
        {
            builder.OpenComponent<MudDatePicker>(31);
            builder.AddComponentParameter(32, "Label", "From");
            builder.AddComponentParameter(33, "Variant", Variant.Outlined);
            builder.AddComponentParameter(34, "Margin", Margin.Dense);
            builder.AddComponentParameter(35, "Date", _fromDate);
            // Picking a date only stores it. Nothing reloads until "Run P&L" calls `LoadAsync`,
            // which also checks that From is not after To.
            builder.AddComponentParameter(36, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => { _fromDate = value; }));
            builder.CloseComponent();

            builder.OpenComponent<MudDatePicker>(38);
            builder.AddComponentParameter(39, "Label", "To");
            builder.AddComponentParameter(40, "Variant", Variant.Outlined);
            builder.AddComponentParameter(41, "Margin", Margin.Dense);
            builder.AddComponentParameter(42, "Date", _toDate);
            builder.AddComponentParameter(43, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => { _toDate = value; }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudSelect<int>>(44);
        builder.AddComponentParameter(45, "Label", "Outlet");
        builder.AddComponentParameter(46, "Variant", Variant.Outlined);
        builder.AddComponentParameter(47, "Margin", Margin.Dense);
        builder.AddComponentParameter(48, "Value", _outletId);
        // Like the dates, choosing an outlet only updates `_outletId`, and the report keeps
        // showing the previous outlet's figures until the user runs it again.
        builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => { _outletId = value; }));
        builder.AddAttribute(50, "ChildContent", (RenderFragment)(selectBuilder =>
        {
            selectBuilder.OpenComponent<MudSelectItem<int>>(51);
            // Value 0 stands for every outlet, and `LoadAsync` turns it into a null filter.
            selectBuilder.AddComponentParameter(52, "Value", 0);
            selectBuilder.AddAttribute(53, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(54, "All outlets")));
            selectBuilder.CloseComponent();

            // The outlets are sorted by name on every render, and each item shows "Name (Code)".
            // Its value is the outlet id that is later sent as `OutletId`.
            foreach (var outlet in _outlets.OrderBy(item => item.Name))
            {
                selectBuilder.OpenComponent<MudSelectItem<int>>(55);
                selectBuilder.AddComponentParameter(56, "Value", outlet.Id);
                selectBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(58, outlet.Name + " (" + outlet.Code + ")")));
                selectBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(60);
        builder.AddComponentParameter(61, "Variant", Variant.Filled);
        builder.AddComponentParameter(62, "Color", Color.Primary);
        // `StartIcon` takes an SVG fragment string, which MudBlazor places inside the button's
        // icon.
        builder.AddComponentParameter(63, "StartIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M13.03,7.06L14.09,6l1.41,1.41 L16.91,6l1.06,1.06l-1.41,1.41l1.41,1.41l-1.06,1.06L15.5,9.54l-1.41,1.41l-1.06-1.06l1.41-1.41L13.03,7.06z M6.25,7.72h5v1.5h-5 V7.72z M11.5,16h-2v2H8v-2H6v-1.5h2v-2h1.5v2h2V16z M18,17.25h-5v-1.5h5V17.25z M18,14.75h-5v-1.5h5V14.75z\"/></g>");
        // Runs the report with whatever period, dates and outlet are set at that moment. This is
        // the only way to apply date or outlet changes.
        builder.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
        builder.AddAttribute(65, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddMarkupContent(66, "Run P&L")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(68);
        builder.AddComponentParameter(69, "Variant", Variant.Outlined);
        builder.AddComponentParameter(70, "Color", Color.Primary);
        builder.AddComponentParameter(71, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 2H8c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V4c0-1.1-.9-2-2-2zm-8.5 7.5c0 .83-.67 1.5-1.5 1.5H9v2H7.5V7H10c.83 0 1.5.67 1.5 1.5v1zm5 2c0 .83-.67 1.5-1.5 1.5h-2.5V7H15c.83 0 1.5.67 1.5 1.5v3zm4-3H19v1h1.5V11H19v2h-1.5V7h3v1.5zM9 9.5h1v-1H9v1zM4 6H2v14c0 1.1.9 2 2 2h14v-2H4V6zm10 5.5h1v-3h-1v3z\"/>");
        // Both export buttons stay disabled until `HasReportData` is true, so an all-empty report
        // cannot be exported.
        builder.AddComponentParameter(72, "Disabled", !HasReportData);
        builder.AddComponentParameter(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportPdfAsync));
        builder.AddAttribute(74, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(75, "PDF")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(77);
        builder.AddComponentParameter(78, "Variant", Variant.Outlined);
        builder.AddComponentParameter(79, "Color", Color.Primary);
        builder.AddComponentParameter(80, "StartIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M10 10.02h5V21h-5zM17 21h3c1.1 0 2-.9 2-2v-9h-5v11zm3-18H5c-1.1 0-2 .9-2 2v3h19V5c0-1.1-.9-2-2-2zM3 19c0 1.1.9 2 2 2h3V10H3v9z\"/>");
        builder.AddComponentParameter(81, "Disabled", !HasReportData);
        builder.AddComponentParameter(82, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportExcelAsync));
        builder.AddAttribute(83, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(84, "EXCEL")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(86);
        builder.AddComponentParameter(87, "Variant", Variant.Outlined);
        builder.AddComponentParameter(88, "Color", Color.Primary);
        builder.AddComponentParameter(89, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.41-1.41L7.83 13H20v-2z\"/>");
        // Returns to the reports index without reloading the app.
        builder.AddComponentParameter(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
        builder.AddAttribute(91, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(92, "BACK")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // The loader is added above the statement, not in its place, so the previous figures stay
        // visible underneath while a reload runs.
        if (_isLoading)
        {
            builder.OpenComponent<ReportLoader>(93);
            builder.AddComponentParameter(94, "Title", "Loading profit and loss");
            builder.AddComponentParameter(95, "Message", "Calculating sales, purchase cost, operating expenses, and net profit.");
            builder.CloseComponent();
        }

        // Each card below prints a value that the server already calculated. The page does no
        // arithmetic, so any change to how net profit relates to these parts belongs to the API,
        // not here.
        builder.OpenElement(96, "section");
        builder.AddAttribute(97, "class", "pl-statement");
        builder.OpenElement(98, "div");
        builder.AddAttribute(99, "class", "pl-statement-main");
        builder.AddMarkupContent(100, "<small>Net profit</small>\r\n            ");
        builder.OpenElement(101, "strong");
        builder.AddContent(102, Money(_report.Summary.NetProfit));
        builder.CloseElement();
        builder.OpenElement(104, "span");
        // Shows the sales and return counts from the summary, for example "42 sales | 3 returns".
        builder.AddContent(105, $"{_report.Summary.InvoiceCount} sales | {_report.Summary.ReturnCount} returns");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(107, "div");
        builder.AddMarkupContent(108, "<span>Gross sales</span>");
        builder.OpenElement(109, "strong");
        builder.AddContent(110, Money(_report.Summary.GrossSales));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(112, "div");
        builder.AddMarkupContent(113, "<span>Less returns</span>");
        builder.OpenElement(114, "strong");
        builder.AddContent(115, Money(_report.Summary.SalesReturns));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(117, "div");
        builder.AddMarkupContent(118, "<span>Less discounts</span>");
        builder.OpenElement(119, "strong");
        builder.AddContent(120, Money(_report.Summary.Discounts));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(122, "div");
        builder.AddMarkupContent(123, "<span>POS net revenue</span>");
        builder.OpenElement(124, "strong");
        builder.AddContent(125, Money(_report.Summary.NetRevenue));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(127, "div");
        builder.AddMarkupContent(128, "<span>Repair revenue</span>");
        builder.OpenElement(129, "strong");
        builder.AddContent(130, Money(_report.Summary.RepairRevenue));
        builder.CloseElement();
        builder.AddMarkupContent(131, "<small>From delivered Jobsheets</small>");
        builder.CloseElement();

        builder.OpenElement(133, "div");
        builder.AddMarkupContent(134, "<span>COGS</span>");
        builder.OpenElement(135, "strong");
        builder.AddContent(136, Money(_report.Summary.CostOfGoodsSold));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(138, "div");
        builder.AddMarkupContent(139, "<span>Gross profit</span>");
        builder.OpenElement(140, "strong");
        builder.AddContent(141, Money(_report.Summary.GrossProfit));
        builder.CloseElement();
        builder.OpenElement(142, "small");
        builder.AddContent(143, $"{_report.Summary.GrossMarginPercent:0.##}% gross margin");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(145, "div");
        builder.AddMarkupContent(146, "<span>Operating expenses</span>");
        builder.OpenElement(147, "strong");
        builder.AddContent(148, Money(_report.Summary.OperatingExpenses));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(150, "div");
        builder.AddMarkupContent(151, "<span>Expense GST</span>");
        builder.OpenElement(152, "strong");
        builder.AddContent(153, Money(_report.Summary.OperatingExpenseTax));
        builder.CloseElement();
        builder.AddMarkupContent(154, "<small>Tracked separately</small>");
        builder.CloseElement();

        builder.OpenElement(156, "div");
        builder.AddMarkupContent(157, "<span>GST collected</span>");
        builder.OpenElement(158, "strong");
        builder.AddContent(159, Money(_report.Summary.TaxCollected));
        builder.CloseElement();
        builder.AddMarkupContent(160, "<small>Tax liability, not profit</small>");
        builder.CloseElement();

        builder.OpenElement(162, "div");
        builder.AddMarkupContent(163, "<span>Refunded</span>");
        builder.OpenElement(164, "strong");
        builder.AddContent(165, Money(_report.Summary.RefundedAmount));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // A fixed explanatory note, added as static markup and not touched by the diff on later
        // renders.
        builder.AddMarkupContent(167, "<section class=\"pl-note\"><span class=\"material-icons\">info</span>\r\n        <p>Operating expenses are deducted before net profit. Expense GST is shown separately so finance can review input tax treatment outside cash profit.</p></section>\r\n\r\n    ");

        // The tab buttons only set `_activePlTab`. Switching tabs re-renders from the report
        // already loaded, without a new request.
        builder.OpenElement(168, "section");
        builder.AddAttribute(169, "class", "pl-tab-strip");

        builder.OpenElement(170, "button");
        builder.AddAttribute(171, "type", "button");
        // `PlTabClass` gives the current tab the "active" class.
        builder.AddAttribute(172, "class", PlTabClass(PlProductTab));
        builder.AddAttribute(173, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _activePlTab = PlProductTab; }));
        builder.AddMarkupContent(174, "<span class=\"material-icons\">inventory_2</span>\r\n            ");
        builder.AddMarkupContent(175, "<strong>Product margin</strong>\r\n            ");
        builder.AddMarkupContent(176, "<small>Item-wise profit</small>");
        builder.CloseElement();

        builder.OpenElement(178, "button");
        builder.AddAttribute(179, "type", "button");
        builder.AddAttribute(180, "class", PlTabClass(PlCategoryTab));
        builder.AddAttribute(181, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _activePlTab = PlCategoryTab; }));
        builder.AddMarkupContent(182, "<span class=\"material-icons\">category</span>\r\n            ");
        builder.AddMarkupContent(183, "<strong>Category margin</strong>\r\n            ");
        builder.AddMarkupContent(184, "<small>Profit groups</small>");
        builder.CloseElement();

        builder.OpenElement(186, "button");
        builder.AddAttribute(187, "type", "button");
        builder.AddAttribute(188, "class", PlTabClass(PlExpenseTab));
        builder.AddAttribute(189, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _activePlTab = PlExpenseTab; }));
        builder.AddMarkupContent(190, "<span class=\"material-icons\">receipt_long</span>\r\n            ");
        builder.AddMarkupContent(191, "<strong>Overheads</strong>\r\n            ");
        builder.AddMarkupContent(192, "<small>Operating expenses</small>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(194, "div");
        builder.AddAttribute(195, "class", "pl-grid tabbed");

        // Only one of these three blocks renders at a time, because `_activePlTab` always holds
        // one of the three tab constants.
        if (_activePlTab == PlProductTab)
        {
            builder.OpenElement(196, "section");
            builder.AddAttribute(197, "class", "pl-card");
            builder.OpenElement(198, "header");
            builder.AddMarkupContent(199, "<div><span>Product margin</span>\r\n                    <h2>Item-wise profit</h2></div>\r\n                ");
            builder.OpenElement(200, "strong");
            builder.AddContent(201, _report.Lines.Count);
            builder.AddContent(202, " items");
            builder.CloseElement();
            builder.CloseElement();

            // The region gives `AddReportTable`, which numbers its frames from 0, its own sequence
            // space. Without it, those numbers would collide with this method's.
            builder.OpenRegion(204);
            // The row template is a curried lambda: `MudTable` supplies each line, and the
            // returned fragment writes that line's cells into the row builder.
            AddReportTable<ProfitLossLineDto>(
                builder,
                _report.Lines,
                ["Item", "Sold", "Returned", "Revenue", "COGS", "Profit", "Margin"],
                line => rowBuilder =>
                {
                    // The number passed to `AddCell` is the column position. `AddCell` opens a
                    // region with it, so each cell's contents can number from 0 again.
                    AddCell(rowBuilder, 0, cell =>
                    {
                        cell.OpenElement(0, "strong");
                        cell.AddContent(1, line.ProductName);
                        cell.CloseElement();
                        cell.AddMarkupContent(2, "<br>");
                        cell.OpenElement(3, "small");
                        // A blank variant or HSN code shows as "-". For example, a product with no
                        // variant renders "- | HSN 8471".
                        cell.AddContent(4, DisplayOrDash(line.VariantName));
                        cell.AddContent(5, " | HSN ");
                        cell.AddContent(6, DisplayOrDash(line.HsnCode));
                        cell.CloseElement();
                    });
                    AddCell(rowBuilder, 1, cell => cell.AddContent(0, line.SoldQuantity));
                    AddCell(rowBuilder, 2, cell => cell.AddContent(0, line.ReturnedQuantity));
                    AddCell(rowBuilder, 3, cell => cell.AddContent(0, Money(line.NetRevenue)));
                    AddCell(rowBuilder, 4, cell => cell.AddContent(0, Money(line.CostOfGoodsSold)));
                    AddCell(rowBuilder, 5, cell =>
                    {
                        cell.OpenElement(0, "strong");
                        // `ProfitClass` colours a loss red and zero or above green, through the
                        // profit-negative and profit-positive styles.
                        cell.AddAttribute(1, "class", ProfitClass(line.GrossProfit));
                        cell.AddContent(2, Money(line.GrossProfit));
                        cell.CloseElement();
                    });
                    // The margin uses the same two-decimal "0.##" format as the summary
                    // percentages.
                    AddCell(rowBuilder, 6, cell => cell.AddContent(0, $"{line.MarginPercent:0.##}%"));
                },
                "No profit rows found.");
            builder.CloseRegion();
            builder.CloseElement();
        }

        if (_activePlTab == PlCategoryTab)
        {
            // This block starts at 281, well past the product block's numbers, so its frames never
            // share sequence numbers with the other tabs.
            builder.OpenElement(281, "section");
            builder.AddAttribute(282, "class", "pl-card");
            builder.OpenElement(283, "header");
            builder.AddMarkupContent(284, "<div><span>Category margin</span>\r\n                    <h2>Profit by category</h2></div>\r\n                ");
            builder.OpenElement(285, "strong");
            builder.AddContent(286, _report.Categories.Count);
            builder.AddContent(287, " groups");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenRegion(289);
            // Category rows have only five columns. They show revenue, cost and gross profit per
            // group, without quantities.
            AddReportTable<ProfitLossCategoryDto>(
                builder,
                _report.Categories,
                ["Category", "Revenue", "COGS", "Profit", "Margin"],
                category => rowBuilder =>
                {
                    AddCell(rowBuilder, 0, cell =>
                    {
                        cell.OpenElement(0, "strong");
                        cell.AddContent(1, category.CategoryName);
                        cell.CloseElement();
                    });
                    AddCell(rowBuilder, 1, cell => cell.AddContent(0, Money(category.NetRevenue)));
                    AddCell(rowBuilder, 2, cell => cell.AddContent(0, Money(category.CostOfGoodsSold)));
                    AddCell(rowBuilder, 3, cell =>
                    {
                        cell.OpenElement(0, "strong");
                        cell.AddAttribute(1, "class", ProfitClass(category.GrossProfit));
                        cell.AddContent(2, Money(category.GrossProfit));
                        cell.CloseElement();
                    });
                    AddCell(rowBuilder, 4, cell => cell.AddContent(0, $"{category.MarginPercent:0.##}%"));
                },
                "No category margin found.");
            builder.CloseRegion();
            builder.CloseElement();
        }

        if (_activePlTab == PlExpenseTab)
        {
            builder.OpenElement(345, "section");
            builder.AddAttribute(346, "class", "pl-card");
            builder.OpenElement(347, "header");
            builder.AddMarkupContent(348, "<div><span>Overheads</span>\r\n                    <h2>Operating expenses</h2></div>\r\n                ");
            builder.OpenElement(349, "strong");
            builder.AddContent(350, _report.OperatingExpenses.Count);
            // The header counts expense category groups, not individual expense entries. Each
            // row's Entries column shows how many entries were summed into that group.
            builder.AddContent(351, " groups");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenRegion(353);
            // The expense table shows the net amount, the tax on it, and the total of both,
            // matching the summary's separate tracking of expense GST.
            AddReportTable<ProfitLossExpenseCategoryDto>(
                builder,
                _report.OperatingExpenses,
                ["Category", "Entries", "Amount", "GST / Tax", "Total"],
                expense => rowBuilder =>
                {
                    AddCell(rowBuilder, 0, cell =>
                    {
                        cell.OpenElement(0, "strong");
                        cell.AddContent(1, expense.Category);
                        cell.CloseElement();
                    });
                    AddCell(rowBuilder, 1, cell => cell.AddContent(0, expense.Count));
                    AddCell(rowBuilder, 2, cell => cell.AddContent(0, Money(expense.Amount)));
                    AddCell(rowBuilder, 3, cell => cell.AddContent(0, Money(expense.TaxAmount)));
                    AddCell(rowBuilder, 4, cell =>
                    {
                        cell.OpenElement(0, "strong");
                        cell.AddContent(1, Money(expense.TotalAmount));
                        cell.CloseElement();
                    });
                },
                "No operating expenses recorded for this range.");
            builder.CloseRegion();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        // The stylesheet is emitted as markup inside the component on every render, so the page
        // carries its own styles.
        builder.AddMarkupContent(409, PageStyles);
    }

    /// <summary>
    /// Wraps every result table in the same `MudTable` setup: dense hover rows, a fixed header with
    /// a 420px scroll height, and 10 rows per page with a pager offering 5, 10, 25 or 50. Paging
    /// happens on the client over the whole items collection passed in.
    /// </summary>
    private static void AddReportTable<TItem>(RenderTreeBuilder builder, IEnumerable<TItem> items, string[] headers, RenderFragment<TItem> rowTemplate, string emptyText)
    {
        builder.OpenComponent<MudTable<TItem>>(0);
        builder.AddComponentParameter(1, "Class", "pl-data-table");
        builder.AddComponentParameter(2, "Items", items);
        builder.AddComponentParameter(3, "Dense", true);
        builder.AddComponentParameter(4, "Hover", true);
        builder.AddComponentParameter(5, "FixedHeader", true);
        builder.AddComponentParameter(6, "Height", "420px");
        builder.AddComponentParameter(7, "RowsPerPage", 10);
        // One header cell is written per string in `headers`. Callers must list them in the same
        // order as their row template's `AddCell` positions.
        builder.AddComponentParameter(8, "HeaderContent", (RenderFragment)(headerBuilder =>
        {
            foreach (var header in headers)
            {
                headerBuilder.OpenComponent<MudTh>(9);
                headerBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(cell => cell.AddContent(11, header)));
                headerBuilder.CloseComponent();
            }
        }));
        // `MudTable` calls this template once for each item on the visible page.
        builder.AddComponentParameter(12, "RowTemplate", rowTemplate);
        // Shown when the items collection is empty, for example a range with no operating
        // expenses. Callers pass a fixed sentence.
        builder.AddComponentParameter(13, "NoRecordsContent", (RenderFragment)(emptyBuilder =>
            emptyBuilder.AddMarkupContent(14, "<div class=\"pl-empty\">" + emptyText + "</div>")));
        builder.AddComponentParameter(15, "PagerContent", (RenderFragment)(pagerBuilder =>
        {
            pagerBuilder.OpenComponent<MudTablePager>(16);
            pagerBuilder.AddComponentParameter(17, "PageSizeOptions", new[] { 5, 10, 25, 50 });
            pagerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Puts one `MudTd` into a row. The region keyed by `sequence` lets every caller's content
    /// fragment number its frames from 0 without clashing with the row's other cells.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTd>(0);
        builder.AddAttribute(1, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The steps run in a fixed order. Currency settings must load before report values are
    /// formatted, outlets load before the report so the select can label them, and `LoadAsync`
    /// switches the loading state off at the end.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // The loader shows during the permission lookup. Both exit paths below reset the flag.
        _isLoading = true;

        var currentUser = await AuthService.GetCurrentUserAsync();
        // A refused user gets a message and nothing is fetched. `_canViewReports` stays false, so
        // later URL changes do not load either.
        if (!CanViewSalesReports(currentUser))
        {
            _errorMessage = "Profit and loss reporting is not enabled for your role. Ask the Owner Admin to assign View sales reports or View reports, then sign in again.";
            _isLoading = false;
            return;
        }

        _canViewReports = true;
        // Applying the route period here matters because Blazor calls `OnParametersSet` only after
        // this method finishes. By then `_period` already matches the URL, so that call sees no
        // change and does not load the report a second time.
        ApplyPeriodFromRoute();
        await CurrencyDisplay.LoadAsync();
        await LoadOutletsAsync();
        await LoadAsync();
    }

    /// <summary>
    /// Null users are refused. Any one of five grants is enough: SuperAdmin user type, the OWNER
    /// role, the "*" wildcard permission, "reports.view", or "reports.sales.view". All comparisons
    /// ignore case, so a `RoleCode` of "owner" passes.
    /// </summary>
    private static bool CanViewSalesReports(AuthUserDto? user)
        => user is not null
           && (user.UserType.Equals("SuperAdmin", StringComparison.OrdinalIgnoreCase)
               || user.RoleCode.Equals("OWNER", StringComparison.OrdinalIgnoreCase)
               || user.PermissionCodes.Contains("*", StringComparer.OrdinalIgnoreCase)
               || user.PermissionCodes.Contains("reports.view", StringComparer.OrdinalIgnoreCase)
               || user.PermissionCodes.Contains("reports.sales.view", StringComparer.OrdinalIgnoreCase));

    /// <summary>
    /// Runs again when navigation changes the period segment, including SetPeriodAsync's own
    /// NavigateTo. The period is re-derived from the URL, and an empty segment keeps the current
    /// choice. A period changed by the URL (back, or a link) reloads the report.
    /// </summary>
    protected override void OnParametersSet()
    {
        // The period before this navigation, kept so a real change can be detected.
        var previousPeriod = _period;
        ApplyPeriodFromRoute();
        // When `SetPeriodAsync` navigates, it has already set `_period`, so this comparison finds
        // no change and avoids a duplicate load. Going back from ".../year" to ".../month" changes
        // `_period` from Year to Month, which sets the flag.
        _reloadForRoute = _canViewReports && _period != previousPeriod;
    }

    protected override async Task OnParametersSetAsync()
    {
        if (_reloadForRoute)
        {
            // The flag is cleared before the await, so a further parameter pass during the load
            // does not queue a second load for the same change.
            _reloadForRoute = false;
            await LoadAsync();
        }
    }

    /// <summary>
    /// A null outlet list becomes empty, so the select still shows "All outlets". The call's error
    /// text goes to `_errorMessage`, which may be cleared again by the report load that follows.
    /// </summary>
    private async Task LoadOutletsAsync()
    {
        var result = await OwnerAdminApiClient.GetOutletsAsync();
        _outlets = result.Data ?? [];
        _errorMessage = result.ErrorMessage;
    }

    /// <summary>
    /// Loads the report for the current filters and replaces `_report`. A Custom range with From
    /// after To is refused with a warning before any request is sent. The check runs only when both
    /// dates are set, so a Custom request can go out with one or both dates null.
    /// </summary>
    private async Task LoadAsync()
    {
        if (_period == CustomPeriod && _fromDate.HasValue && _toDate.HasValue && _fromDate.Value > _toDate.Value)
        {
            Snackbar.Add("From date cannot be after to date.", Severity.Warning);
            return;
        }

        _isLoading = true;
        // Renders once before the request so the loader appears while the call is awaited.
        await InvokeAsync(StateHasChanged);

        try
        {
            // Dates are sent only in Custom mode; other periods send null dates and rely on
            // `Period` alone. Outlet 0 becomes null, meaning no outlet filter.
            var result = await InvoicesApiClient.GetProfitLossReportAsync(new SalesReportRequestDto
            {
                Period = _period,
                FromDate = _period == CustomPeriod ? _fromDate : null,
                ToDate = _period == CustomPeriod ? _toDate : null,
                OutletId = _outletId > 0 ? _outletId : null
            });

            _errorMessage = result.ErrorMessage;
            // A result without data empties the report. The previous figures disappear and the
            // export buttons are disabled again.
            _report = result.Data ?? new();
        }
        finally
        {
            _isLoading = false;
        }
    }

    /// <summary>
    /// Called by the period buttons. It sets and normalizes the period, puts it in the URL as a
    /// lowercase segment without a full page load, then loads the report itself. For example,
    /// "Quarter" leads to "/reports/profit-loss/quarter".
    /// </summary>
    private async Task SetPeriodAsync(string period)
    {
        _period = NormalizePeriod(period);
        NavigationManager.NavigateTo("/reports/profit-loss/" + _period.ToLowerInvariant(), false);
        await LoadAsync();
    }

    /// <summary>
    /// A blank or missing segment leaves `_period` as it is, which is why the bare route keeps the
    /// page's current choice.
    /// </summary>
    private void ApplyPeriodFromRoute()
    {
        if (!string.IsNullOrWhiteSpace(PeriodRoute))
        {
            _period = NormalizePeriod(PeriodRoute);
        }
    }

    /// <summary>
    /// Maps a route or button value to one of the five canonical names, ignoring case. "quarterly"
    /// maps to Quarter, "annual" and "annually" to Year, and anything unrecognised, such as
    /// "weekly" or "month", to Month.
    /// </summary>
    private static string NormalizePeriod(string period)
        => string.Equals(period, TodayPeriod, StringComparison.OrdinalIgnoreCase) ? TodayPeriod
            : string.Equals(period, QuarterPeriod, StringComparison.OrdinalIgnoreCase) || string.Equals(period, "quarterly", StringComparison.OrdinalIgnoreCase) ? QuarterPeriod
            : string.Equals(period, YearPeriod, StringComparison.OrdinalIgnoreCase) || string.Equals(period, "annual", StringComparison.OrdinalIgnoreCase) || string.Equals(period, "annually", StringComparison.OrdinalIgnoreCase) ? YearPeriod
            : string.Equals(period, CustomPeriod, StringComparison.OrdinalIgnoreCase) ? CustomPeriod
            : MonthPeriod;

    /// <summary>
    /// The "active" class marks the selected period button; other buttons get an empty class.
    /// </summary>
    private string PeriodClass(string period) => string.Equals(_period, period, StringComparison.OrdinalIgnoreCase) ? "active" : string.Empty;

    private string PlTabClass(string tab)
        => string.Equals(_activePlTab, tab, StringComparison.OrdinalIgnoreCase) ? "active" : string.Empty;

    /// <summary>
    /// All amounts go through the injected currency formatter, so the symbol and decimal layout
    /// depend on what `CurrencyDisplay.LoadAsync` loaded.
    /// </summary>
    private string Money(decimal value) => CurrencyDisplay.Format(value);
    private static string DisplayOrDash(string? value) => string.IsNullOrWhiteSpace(value) ? "-" : value;

    /// <summary>
    /// Zero counts as positive, so a break-even row is shown in the profit colour.
    /// </summary>
    private static string ProfitClass(decimal value) => value < 0 ? "profit-negative" : "profit-positive";

    /// <summary>
    /// The browser function reports whether its print window opened. A false result means it was
    /// blocked, and the user is asked to allow popups.
    /// </summary>
    private async Task ExportPdfAsync()
    {
        var opened = await JSRuntime.InvokeAsync<bool>("posPrint.printHtml", "Profit and Loss Report", BuildReportHtml(), "report");
        Snackbar.Add(
            opened ? "Profit and loss report opened for PDF export." : "Browser blocked the export window. Allow popups and try again.",
            opened ? Severity.Success : Severity.Warning);
    }

    private void GoBack()
    {
        NavigationManager.NavigateTo("/reports", false);
    }

    /// <summary>
    /// Sends the same HTML document used for PDF with an .xls file name and the ms-excel MIME type.
    /// The name has the local date and time as year-month-day and hour-minute. The success message
    /// is shown once the JavaScript call returns, without any result check.
    /// </summary>
    private async Task ExportExcelAsync()
    {
        await JSRuntime.InvokeVoidAsync(
            "posPrint.downloadText",
            $"profit-loss-{DateTime.Now:yyyyMMdd-HHmm}.xls",
            BuildReportHtml(),
            "application/vnd.ms-excel;charset=utf-8");
        Snackbar.Add("Profit and loss Excel downloaded.", Severity.Success);
    }

    /// <summary>
    /// Builds one self-contained HTML document: a header with range, outlet, generation time and
    /// net profit, then four tables in fixed order (statement, operating expenses, items,
    /// categories), then a note and a footer. Every dynamic value goes through `Html` before it is
    /// appended.
    /// </summary>
    private string BuildReportHtml()
    {
        var builder = new StringBuilder();
        builder.Append("<main class=\"shift-report-print pnl-report-print\"><header><div><span>Finance Report</span><h1>Profit and Loss Statement</h1><p>")
            .Append(Html(_report.RangeLabel)).Append(" | ").Append(Html(SelectedOutletLabel))
            .Append("</p><p>Generated ").Append(Html(DateTime.Now.ToString("dd MMM yyyy HH:mm"))).Append("</p></div><div class=\"print-badge\"><small>Net Profit</small><strong>")
            .Append(Html(Money(_report.Summary.NetProfit))).Append("</strong></div></header>");

        // The statement table always has the same 15 rows, whatever the data. Each amount is
        // pre-formatted with `Money`, and each percentage uses the "0.##" format.
        AppendTable(builder, "Profit and Loss Statement", ["Particulars", "Amount"],
        [
            ["Gross sales", Money(_report.Summary.GrossSales)],
            ["Less: sales returns", Money(_report.Summary.SalesReturns)],
            ["Less: discounts and offers", Money(_report.Summary.Discounts)],
            ["POS net revenue before GST", Money(_report.Summary.NetRevenue)],
            ["Repair service revenue", Money(_report.Summary.RepairRevenue)],
            ["Less: cost of goods sold", Money(_report.Summary.CostOfGoodsSold)],
            ["Gross profit", Money(_report.Summary.GrossProfit)],
            ["Gross margin", $"{_report.Summary.GrossMarginPercent:0.##}%"],
            ["Less: operating expenses", Money(_report.Summary.OperatingExpenses)],
            ["Net profit", Money(_report.Summary.NetProfit)],
            ["Net margin", $"{_report.Summary.NetMarginPercent:0.##}%"],
            ["GST collected (tax liability, not profit)", Money(_report.Summary.TaxCollected)],
            ["Expense GST / tax tracked", Money(_report.Summary.OperatingExpenseTax)],
            ["Refunded amount", Money(_report.Summary.RefundedAmount)],
            ["Invoices / returns", $"{_report.Summary.InvoiceCount} / {_report.Summary.ReturnCount}"]
        ]);

        // An empty expense list still produces the section and header row, with an empty body.
        AppendTable(builder, "Operating Expenses", ["Category", "Entries", "Amount", "GST / Tax", "Total"], _report.OperatingExpenses.Select(expense =>
            new[]
            {
                expense.Category,
                expense.Count.ToString(),
                Money(expense.Amount),
                Money(expense.TaxAmount),
                Money(expense.TotalAmount)
            }));

        // Unlike the on-screen table, the export gives variant and HSN their own columns. Blanks
        // show as "-".
        AppendTable(builder, "Item-wise Profit", ["Item", "Variant", "HSN", "Sold", "Returned", "Revenue", "COGS", "Profit", "Margin"], _report.Lines.Select(line =>
            new[]
            {
                line.ProductName,
                DisplayOrDash(line.VariantName),
                DisplayOrDash(line.HsnCode),
                line.SoldQuantity.ToString(),
                line.ReturnedQuantity.ToString(),
                Money(line.NetRevenue),
                Money(line.CostOfGoodsSold),
                Money(line.GrossProfit),
                $"{line.MarginPercent:0.##}%"
            }));

        AppendTable(builder, "Category Profit", ["Category", "Revenue", "COGS", "Profit", "Margin"], _report.Categories.Select(category =>
            new[]
            {
                category.CategoryName,
                Money(category.NetRevenue),
                Money(category.CostOfGoodsSold),
                Money(category.GrossProfit),
                $"{category.MarginPercent:0.##}%"
            }));

        // Fixed closing text for the export; it carries no report data.
        builder.Append("<section class=\"note\"><strong>Note:</strong> This P&L calculates gross profit using product purchase cost and deducts recorded operating expenses such as rent, salary, packaging, commissions, wastage, utilities and other overheads for the selected filter.</section>");
        builder.Append("<footer>End of profit and loss statement</footer></main>");
        return builder.ToString();
    }

    /// <summary>
    /// Appends one titled table section. Headers and cells are encoded. Each row's cells are
    /// written in array order, without checking that the count matches the headers.
    /// </summary>
    private static void AppendTable(StringBuilder builder, string title, string[] headers, IEnumerable<string[]> rows)
    {
        builder.Append("<section class=\"section\"><h2>").Append(Html(title)).Append("</h2><table><thead><tr>");
        foreach (var header in headers)
        {
            builder.Append("<th>").Append(Html(header)).Append("</th>");
        }
        builder.Append("</tr></thead><tbody>");

        foreach (var row in rows)
        {
            builder.Append("<tr>");
            foreach (var cell in row)
            {
                builder.Append("<td>").Append(Html(cell)).Append("</td>");
            }
            builder.Append("</tr>");
        }

        builder.Append("</tbody></table></section>");
    }

    /// <summary>
    /// Null becomes an empty string before encoding, so missing values produce empty cells rather
    /// than an error.
    /// </summary>
    private static string Html(string? value) => System.Net.WebUtility.HtmlEncode(value ?? string.Empty);

    /// <summary>
    /// Names the outlet filter for the export header. It returns "All outlets" for id 0, "Name
    /// (Code)" when the id is in the loaded list, and "Selected outlet" when it is not (for
    /// example, after the outlet list failed to load).
    /// </summary>
    private string SelectedOutletLabel =>
        _outletId <= 0
            ? "All outlets"
            : _outlets.FirstOrDefault(outlet => outlet.Id == _outletId) is { } outlet
                ? $"{outlet.Name} ({outlet.Code})"
                : "Selected outlet";

    /// <summary>
    /// Dark-theme rules apply only when both html and body carry the pos-dark-theme class. Below
    /// 1180px the statement, grid and tab strip use two columns, and below 760px they use one.
    /// </summary>
    private const string PageStyles = @"<style>
    .pl-report-page {
        max-width: 1680px;
        margin: 0 auto;
        padding: 14px;
        display: flex;
        flex-direction: column;
        gap: 14px;
    }

    .pl-hero,
    .pl-toolbar,
    .pl-statement,
    .pl-note,
    .pl-tab-strip,
    .pl-card {
        border: 1px solid #d8e3dc;
        border-radius: 18px;
        background: #fff;
        box-shadow: 0 16px 36px rgba(15, 23, 42, .08);
    }

    .pl-hero {
        display: flex;
        justify-content: space-between;
        gap: 18px;
        padding: 20px;
        color: #fff;
        background: linear-gradient(135deg, #0b1f33, #0f766e);
    }

    .pl-hero span,
    .pl-hero-profit small,
    .pl-hero-profit em,
    .pl-card header span,
    .pl-statement span,
    .pl-statement small {
        font-size: 11px;
        font-weight: 950;
        text-transform: uppercase;
    }

    .pl-hero span,
    .pl-hero-profit small,
    .pl-hero-profit em {
        color: #d9fff0;
    }

    .pl-hero h1 {
        margin: 4px 0;
        font-size: 30px;
        font-weight: 950;
    }

    .pl-hero p {
        margin: 0;
        color: #e7fff4;
        font-weight: 750;
    }

    .pl-hero-profit {
        min-width: 250px;
        padding: 16px;
        border-radius: 16px;
        background: rgba(255, 255, 255, .12);
        text-align: right;
    }

    .pl-hero-profit strong {
        display: block;
        font-size: 34px;
        font-weight: 950;
    }

    .pl-toolbar,
    .pl-periods,
    .pl-filters {
        display: flex;
        align-items: center;
        gap: 10px;
        flex-wrap: wrap;
    }

    .pl-toolbar {
        justify-content: space-between;
        padding: 10px;
    }

    .pl-periods button {
        min-height: 42px;
        padding: 0 16px;
        border: 1px solid #cbd5e1;
        border-radius: 999px;
        color: #334155;
        background: #fff;
        font-weight: 950;
        cursor: pointer;
    }

    .pl-periods button.active {
        border-color: #0f766e;
        color: #fff;
        background: #0f766e;
    }

    .pl-statement {
        display: grid;
        grid-template-columns: 1.4fr repeat(4, minmax(0, 1fr));
        gap: 10px;
        padding: 12px;
        background: #f8fafc;
    }

    .pl-statement > div {
        padding: 13px;
        border: 1px solid #d8e3dc;
        border-radius: 15px;
        background: #fff;
    }

    .pl-statement strong {
        display: block;
        margin: 4px 0;
        color: #0f172a;
        font-size: 21px;
        font-weight: 950;
    }

    .pl-statement-main {
        color: #fff;
        background: linear-gradient(135deg, #0b3f22, #0f766e) !important;
    }

    .pl-statement-main strong {
        color: #fff;
        font-size: 28px;
    }

    .pl-statement-main span,
    .pl-statement-main small {
        color: #d9fff0;
    }

    .pl-note {
        display: flex;
        align-items: center;
        gap: 10px;
        padding: 12px 14px;
        color: #334155;
        background: #f8fafc;
        font-weight: 800;
    }

    .pl-note p {
        margin: 0;
    }

    .pl-note .material-icons {
        color: #0f766e;
    }

    .pl-grid {
        display: grid;
        grid-template-columns: 1.1fr .9fr;
        gap: 14px;
    }

    .pl-grid.tabbed {
        grid-template-columns: 1fr;
    }

    .pl-tab-strip {
        display: grid;
        grid-template-columns: repeat(3, minmax(0, 1fr));
        gap: 8px;
        padding: 8px;
        background:
            linear-gradient(135deg, rgba(240, 253, 250, .72), rgba(255, 255, 255, .96));
    }

    .pl-tab-strip button {
        min-height: 54px;
        display: grid;
        grid-template-columns: 34px minmax(0, 1fr);
        grid-template-rows: auto auto;
        align-items: center;
        gap: 10px;
        column-gap: 10px;
        row-gap: 2px;
        padding: 8px 12px;
        border: 1px solid #d8e3dc;
        border-radius: 12px;
        color: #0f172a;
        background: rgba(255, 255, 255, .86);
        text-align: left;
        cursor: pointer;
    }

    .pl-tab-strip button .material-icons {
        grid-row: 1 / 3;
        grid-column: 1;
        width: 34px;
        height: 34px;
        display: inline-flex;
        align-items: center;
        justify-content: center;
        border-radius: 10px;
        color: #0f766e;
        background: #e6f8f2;
        font-size: 19px;
    }

    .pl-tab-strip button strong,
    .pl-tab-strip button small {
        display: block;
    }

    .pl-tab-strip button strong {
        grid-column: 2;
        grid-row: 1;
        font-size: 14px;
        font-weight: 950;
        line-height: 1.15;
        white-space: normal;
    }

    .pl-tab-strip button small {
        grid-column: 2;
        grid-row: 2;
        margin-top: 3px;
        color: #64748b;
        font-size: 11px;
        font-weight: 850;
        line-height: 1.2;
        white-space: normal;
    }

    .pl-tab-strip button.active {
        border-color: #0f766e;
        color: #fff;
        background: linear-gradient(135deg, #0b5f45, #0f766e);
        box-shadow: 0 14px 26px rgba(15, 118, 110, .2);
    }

    .pl-tab-strip button.active .material-icons {
        color: #0f766e;
        background: #d9fff0;
    }

    .pl-tab-strip button.active small {
        color: #d9fff0;
    }

    .pl-card {
        overflow: hidden;
    }

    .pl-card header {
        display: flex;
        align-items: center;
        justify-content: space-between;
        gap: 12px;
        padding: 14px 16px;
        border-bottom: 1px solid #e2e8f0;
        background: #f8fafc;
    }

    .pl-card h2 {
        margin: 2px 0 0;
        font-size: 21px;
        font-weight: 950;
    }

    .pl-card header strong {
        color: #0f766e;
        font-weight: 950;
    }

    .profit-positive {
        color: #0f766e;
    }

    .profit-negative {
        color: #dc2626;
    }

    .pl-empty {
        min-height: 120px;
        display: grid;
        place-items: center;
        color: #64748b;
        font-weight: 850;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-report-page {
        color: #f8fafc;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-hero {
        border-color: rgba(45, 212, 191, .38);
        background: linear-gradient(135deg, rgba(6, 22, 39, .98), rgba(13, 116, 105, .94));
        box-shadow: 0 18px 38px rgba(0, 0, 0, .28);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-hero-profit {
        border: 1px solid rgba(204, 251, 241, .16);
        background: rgba(255, 255, 255, .12);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-toolbar,
    html.pos-dark-theme body.pos-dark-theme .pl-statement,
    html.pos-dark-theme body.pos-dark-theme .pl-note,
    html.pos-dark-theme body.pos-dark-theme .pl-tab-strip,
    html.pos-dark-theme body.pos-dark-theme .pl-card {
        border-color: rgba(51, 65, 85, .95);
        background: #111827;
        box-shadow: 0 18px 36px rgba(0, 0, 0, .24);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-toolbar,
    html.pos-dark-theme body.pos-dark-theme .pl-tab-strip {
        background: linear-gradient(180deg, rgba(17, 24, 39, .98), rgba(15, 23, 42, .98));
    }

    html.pos-dark-theme body.pos-dark-theme .pl-periods button {
        border-color: rgba(148, 163, 184, .42);
        color: #e2e8f0;
        background: #0f172a;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-periods button.active {
        border-color: rgba(45, 212, 191, .75);
        color: #ffffff;
        background: linear-gradient(135deg, #047857, #0f766e);
        box-shadow: 0 12px 24px rgba(20, 184, 166, .16);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-filters .mud-input-control {
        color: #f8fafc;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-filters .mud-input,
    html.pos-dark-theme body.pos-dark-theme .pl-filters .mud-input-slot {
        color: #f8fafc;
        background: #0f172a;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-filters .mud-input-label,
    html.pos-dark-theme body.pos-dark-theme .pl-filters .mud-input-adornment {
        color: #93c5fd;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-filters .mud-input-outlined-border {
        border-color: rgba(148, 163, 184, .36);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-filters .mud-button {
        border-color: rgba(148, 163, 184, .42);
        color: #f8fafc;
        background: #0f172a;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-filters .mud-button-filled {
        border-color: rgba(45, 212, 191, .58);
        background: #0f766e;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-statement > div {
        border-color: rgba(51, 65, 85, .95);
        background: linear-gradient(145deg, rgba(19, 78, 74, .72), rgba(15, 23, 42, .98) 70%);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-statement strong {
        color: #ffffff;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-statement span,
    html.pos-dark-theme body.pos-dark-theme .pl-statement small,
    html.pos-dark-theme body.pos-dark-theme .pl-card header span {
        color: #a7f3d0;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-note {
        color: #e2e8f0;
        background: rgba(15, 23, 42, .98);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-note .material-icons {
        color: #22c55e;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-tab-strip button {
        border-color: rgba(51, 65, 85, .95);
        color: #f8fafc;
        background: rgba(19, 78, 74, .66);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-tab-strip button .material-icons {
        color: #22c55e;
        background: rgba(34, 197, 94, .16);
        border: 1px solid rgba(34, 197, 94, .35);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-tab-strip button small {
        color: #cbd5e1;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-tab-strip button.active {
        border-color: rgba(45, 212, 191, .76);
        background: linear-gradient(135deg, #047857, #0f766e);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-tab-strip button.active .material-icons {
        color: #064e3b;
        background: #d1fae5;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-card header {
        border-color: rgba(51, 65, 85, .95);
        background: rgba(19, 78, 74, .72);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-card h2,
    html.pos-dark-theme body.pos-dark-theme .pl-card header strong {
        color: #ffffff;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-data-table,
    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-container,
    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-root,
    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-body,
    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-foot,
    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-pagination {
        color: #f8fafc;
        background: #111827;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-head {
        background: #0f766e;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-head .mud-table-cell {
        border-color: rgba(94, 234, 212, .18);
        color: #ecfeff;
        font-weight: 950;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-cell {
        border-color: rgba(51, 65, 85, .95);
        color: #ffffff;
        font-weight: 750;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-row:hover {
        background: rgba(20, 184, 166, .10);
    }

    html.pos-dark-theme body.pos-dark-theme .pl-data-table small {
        color: #cbd5e1;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-pagination-toolbar,
    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-pagination-caption,
    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-select,
    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-select-input {
        color: #f8fafc;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-pagination-actions .mud-icon-button {
        margin-left: 6px;
        border: 1px solid rgba(148, 163, 184, .18);
        background: rgba(30, 41, 59, .78);
        color: #cbd5e1;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-data-table .mud-table-pagination-actions .mud-icon-button:not(.mud-button-disabled):hover {
        border-color: rgba(45, 212, 191, .55);
        background: rgba(20, 184, 166, .18);
        color: #ffffff;
    }

    html.pos-dark-theme body.pos-dark-theme .profit-positive {
        color: #14b8a6;
    }

    html.pos-dark-theme body.pos-dark-theme .profit-negative {
        color: #f87171;
    }

    html.pos-dark-theme body.pos-dark-theme .pl-empty {
        color: #cbd5e1;
    }

    @media (max-width: 1180px) {
        .pl-statement,
        .pl-grid,
        .pl-tab-strip {
            grid-template-columns: 1fr 1fr;
        }

        .pl-statement-main {
            grid-column: 1 / -1;
        }
    }

    @media (max-width: 760px) {
        .pl-report-page {
            padding: 8px;
        }

        .pl-hero,
        .pl-toolbar {
            flex-direction: column;
            align-items: stretch;
        }

        .pl-hero-profit {
            min-width: 0;
            text-align: left;
        }

        .pl-statement,
        .pl-grid,
        .pl-tab-strip {
            grid-template-columns: 1fr;
        }
    }
</style>";
}
