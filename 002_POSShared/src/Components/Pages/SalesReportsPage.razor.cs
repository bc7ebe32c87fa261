/*
 * Renders a permission-gated sales report page by building its Blazor render tree by hand instead
 * of from Razor markup. On first load the page checks the signed-in user, takes the period from
 * the URL, loads currency settings and the outlet list, then fetches one SalesReportDto into
 * _report. Every panel, tab badge, summary tile and both exports read from that single _report, so
 * a reload updates them all at once. Period buttons, the outlet select and the date pickers only
 * change the filter fields; the report is fetched again by the period buttons, a period change in
 * the URL, or Run Report. The PDF and Excel exports turn the same data into an HTML or CSV string
 * and pass it to the browser-side posPrint functions.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.Globalization;
using System.Net;
using System.Text;
using POS.Shared.Dtos;
using POS.Shared.Components.Layout;
using POS.Shared.Components.Shared;
using POS.Shared.Services;

namespace POS.Shared.Components.Pages;

/// <summary>
/// The page answers both /reports/sales and /reports/sales/{PeriodRoute}. A bare URL has no period
/// segment, so it keeps whatever _period already holds. A URL with a segment is run through
/// NormalizePeriod, so /reports/sales/quarterly and /reports/sales/Quarter both select the Quarter
/// report.
/// </summary>
[Authorize]
[Layout(typeof(PosMainLayout))]
[Route("/reports/sales")]
[Route("/reports/sales/{PeriodRoute}")]
public class SalesReportsPage : ComponentBase
{
    /// <summary>
    /// Filled from the optional route segment. ApplyPeriodFromRoute reads it on init and on every
    /// later parameter change. A blank value leaves _period as it is, and any text NormalizePeriod
    /// does not recognise falls back to Today.
    /// </summary>
    [Parameter]
    public string? PeriodRoute { get; set; }

    /// <summary>
    /// Used only once, in OnInitializedAsync, to fetch the current user for the CanViewSalesReports
    /// check. Later renders and reloads do not check again.
    /// </summary>
    [Inject]
    private IClientAuthService AuthService { get; set; } = default!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    /// <summary>
    /// Money sends every monetary value through this service's Format. OnInitializedAsync awaits
    /// its LoadAsync before the first report request, so report figures are formatted with the
    /// loaded settings.
    /// </summary>
    [Inject]
    private CurrencyDisplayService CurrencyDisplay { get; set; } = default!;

    /// <summary>
    /// Supplies the outlet list for the Outlet select and for SelectedOutletLabel in the exports.
    /// It is read once during initialisation.
    /// </summary>
    [Inject]
    private OwnerAdminApiClient OwnerAdminApiClient { get; set; } = default!;

    /// <summary>
    /// Source of the whole report. LoadAsync sends it a SalesReportRequestDto built from the
    /// period, dates and outlet fields.
    /// </summary>
    [Inject]
    private InvoicesApiClient InvoicesApiClient { get; set; } = default!;

    /// <summary>
    /// Starts as an empty instance so the first render, which runs before any data arrives, always
    /// has an object to read. LoadAsync replaces it with a fresh empty instance when a response has
    /// no Data.
    /// </summary>
    private SalesReportDto _report = new();
    /// <summary>
    /// Empty until LoadOutletsAsync finishes. A response with null Data also leaves it empty, and
    /// then the select offers only "All outlets".
    /// </summary>
    private List<OutletDto> _outlets = [];
    /// <summary>
    /// 0 means all outlets. LoadAsync sends OutletId only when this is above zero, and
    /// SelectedOutletLabel treats any value of zero or less as "All outlets".
    /// </summary>
    private int _outletId;
    /// <summary>
    /// Shown through ApiUnavailableAlert at the top of the page. It is written by the access-denied
    /// path, by LoadOutletsAsync and by each LoadAsync. During initialisation the report load runs
    /// last, so its ErrorMessage, null included, replaces any message left by the outlet load.
    /// </summary>
    private string? _errorMessage;
    /// <summary>
    /// While true, ReportLoader is drawn in addition to the summary and panels, not in place of
    /// them. LoadAsync resets it in a finally block.
    /// </summary>
    private bool _isLoading;
    /// <summary>
    /// Becomes true only after the permission check passes in OnInitializedAsync.
    /// OnParametersSetAsync checks it so that a URL change cannot fetch a report for a user who was
    /// denied.
    /// </summary>
    private bool _canViewReports;
    /// <summary>
    /// Always holds one of the five period constants, because every assignment goes through
    /// NormalizePeriod. The toolbar buttons and the request's Period field depend on that.
    /// </summary>
    private string _period = TodayPeriod;
    /// <summary>
    /// Both dates default to today. They are sent to the server only when _period is Custom; for
    /// every other period they are kept but ignored.
    /// </summary>
    private DateTime? _fromDate = DateTime.Today;
    private DateTime? _toDate = DateTime.Today;
    /// <summary>
    /// Holds one of the four tab keys. BuildRenderTree draws only the panel whose key matches, and
    /// only AddReportTab's click handler changes it.
    /// </summary>
    private string _activeReportTab = SalesPerformanceTab;
    /// <summary>
    /// Controls only whether the full daily-trend table is drawn under the bar chart. It does not
    /// affect loading or the exports.
    /// </summary>
    private bool _showTrendDetails;

    /// <summary>
    /// The period values are shown as button text, sent as the request Period, and lower-cased for
    /// the URL segment, so renaming one changes all three.
    /// </summary>
    private const string TodayPeriod = "Today";
    private const string MonthPeriod = "Month";
    private const string QuarterPeriod = "Quarter";
    private const string YearPeriod = "Year";
    private const string CustomPeriod = "Custom";
    /// <summary>
    /// Tab keys are compared with == in BuildRenderTree and case-insensitively in ReportTabClass.
    /// Both stay consistent only because _activeReportTab is only ever assigned from these
    /// constants.
    /// </summary>
    private const string SalesPerformanceTab = "performance";
    private const string SalesSettlementTab = "settlement";
    private const string SalesOffersTab = "offers";
    private const string SalesTrendTab = "trend";
    /// <summary>
    /// The order of this array is the left-to-right order of the period buttons in the toolbar.
    /// </summary>
    private static readonly string[] Periods = [TodayPeriod, MonthPeriod, QuarterPeriod, YearPeriod, CustomPeriod];

    /// <summary>
    /// SVG path markup passed as MudButton's StartIcon. Each of these four constants goes to
    /// exactly one toolbar button in BuildToolbar.
    /// </summary>
    private const string ReportIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zM9 17H7v-5h2v5zm4 0h-2v-3h2v3zm0-5h-2v-2h2v2zm4 5h-2V7h2v10z\"/>";
    private const string PdfIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 2H8c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V4c0-1.1-.9-2-2-2zm-8.5 7.5c0 .83-.67 1.5-1.5 1.5H9v2H7.5V7H10c.83 0 1.5.67 1.5 1.5v1zm5 2c0 .83-.67 1.5-1.5 1.5h-2.5V7H15c.83 0 1.5.67 1.5 1.5v3zm4-3H19v1h1.5V11H19v2h-1.5V7h3v1.5zM9 9.5h1v-1H9v1zM4 6H2v14c0 1.1.9 2 2 2h14v-2H4V6zm10 5.5h1v-3h-1v3z\"/>";
    private const string TableIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M10 10.02h5V21h-5zM17 21h3c1.1 0 2-.9 2-2v-9h-5v11zm3-18H5c-1.1 0-2 .9-2 2v3h19V5c0-1.1-.9-2-2-2zM3 19c0 1.1.9 2 2 2h3V10H3v9z\"/>";
    private const string BackIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.41-1.41L7.83 13H20v-2z\"/>";

    /// <summary>
    /// Enables the PDF and Excel buttons. It is true when the summary counts at least one invoice,
    /// any top item exists, or any trend day has invoices. For example, a report whose only rows
    /// are payments or coupons, with zero invoices and no items, still leaves both export buttons
    /// disabled.
    /// </summary>
    private bool HasReportData => _report.Summary.InvoiceCount > 0 || _report.TopItems.Any() || _report.DailyTrend.Any(row => row.InvoiceCount > 0);
    /// <summary>
    /// Keeps the trend days that have bills or a non-zero total, sorted by date ascending. It is a
    /// computed property, so each read re-filters and re-sorts _report.DailyTrend; the trend stats
    /// and TrendBarHeight all read it again rather than sharing one list.
    /// </summary>
    private List<SalesDailyTrendDto> ActiveTrendRows => _report.DailyTrend
        .Where(row => row.InvoiceCount > 0 || row.GrandTotal != 0)
        .OrderBy(row => row.Date)
        .ToList();
    private decimal TrendSalesTotal => ActiveTrendRows.Sum(row => row.GrandTotal);
    private int TrendBillTotal => ActiveTrendRows.Sum(row => row.InvoiceCount);
    /// <summary>
    /// Averages only over active days, so days with no activity do not lower it. For example,
    /// totals of 100 and 300 give 200. With no active days it returns 0 instead of dividing by
    /// zero.
    /// </summary>
    private decimal TrendDailyAverage => ActiveTrendRows.Count == 0 ? 0 : TrendSalesTotal / ActiveTrendRows.Count;
    /// <summary>
    /// Picks the active day with the highest GrandTotal and formats it as "dd MMM". The input is
    /// already date-ordered and OrderByDescending is stable, so the earliest day wins a tie. With
    /// no active days the label is a dash.
    /// </summary>
    private string BestTrendDayLabel => ActiveTrendRows.OrderByDescending(row => row.GrandTotal).FirstOrDefault()?.Date.ToString("dd MMM") ?? "—";

    /// <summary>
    /// Sequence numbers here are literal constants in source order, which Blazor uses to match
    /// frames between renders. Each helper is wrapped in its own region, so it can number its
    /// frames from 0 without colliding with this method's numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sales-report-page");
        // The error alert is always present as a component and receives _errorMessage even when
        // that is null.
        builder.OpenComponent<ApiUnavailableAlert>(2);
        builder.AddComponentParameter(3, "Message", _errorMessage);
        builder.CloseComponent();

        builder.OpenRegion(4);
        BuildHero(builder);
        builder.CloseRegion();

        builder.OpenRegion(5);
        BuildToolbar(builder);
        builder.CloseRegion();

        // The loader is added on top of the existing content, so the previous report stays visible
        // underneath while a new one is being fetched.
        if (_isLoading)
        {
            builder.OpenComponent<ReportLoader>(6);
            builder.AddComponentParameter(7, "Title", "Loading sales report");
            builder.AddComponentParameter(8, "Message", "Fetching sales, payments, GST, coupons, returns, and top-selling items.");
            builder.CloseComponent();
        }

        builder.OpenRegion(9);
        BuildSummaryBoard(builder);
        builder.CloseRegion();

        builder.OpenRegion(10);
        BuildTabStrip(builder);
        builder.CloseRegion();

        // Only one of the four tab checks below can match, since _activeReportTab holds a single
        // key. Any other value would leave this layout div empty.
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "sales-report-layout tabbed");
        if (_activeReportTab == SalesPerformanceTab)
        {
            builder.OpenRegion(13);
            BuildPerformancePanel(builder);
            builder.CloseRegion();
        }

        if (_activeReportTab == SalesSettlementTab)
        {
            builder.OpenRegion(14);
            BuildSettlementPanels(builder);
            builder.CloseRegion();
        }

        if (_activeReportTab == SalesOffersTab)
        {
            builder.OpenRegion(15);
            BuildOffersPanel(builder);
            builder.CloseRegion();
        }

        if (_activeReportTab == SalesTrendTab)
        {
            builder.OpenRegion(16);
            BuildTrendPanels(builder);
            builder.CloseRegion();
        }

        builder.CloseElement();
        builder.CloseElement();
        // The style block is emitted as raw markup after the page div on every render. This keeps
        // the page's CSS next to the component with no separate stylesheet.
        builder.AddMarkupContent(17, PageStyles);
    }

    /// <summary>
    /// Combines static heading markup with three live values from _report: the server's range
    /// label, the grand total formatted through Money, and the invoice count shown as "N bills".
    /// </summary>
    private void BuildHero(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "sales-report-hero");
        builder.AddMarkupContent(2, "<div><span>Sales intelligence</span> <h1>Sales and inventory performance</h1> <p>Track revenue, payment settlement, GST, offers, coupons, returns, overhead, and top-selling items.</p> <div class=\"sales-hero-tags\"><small><span class=\"material-icons\">payments</span> Payment settlement</small> <small><span class=\"material-icons\">receipt_long</span> GST ready</small> <small><span class=\"material-icons\">inventory_2</span> Demand insight</small></div></div>");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "sales-report-hero-total");
        builder.OpenElement(5, "small");
        builder.AddContent(6, _report.RangeLabel);
        builder.CloseElement();
        builder.OpenElement(7, "strong");
        builder.AddContent(8, Money(_report.Summary.GrandTotal));
        builder.CloseElement();
        builder.OpenElement(9, "em");
        builder.AddContent(10, $"{_report.Summary.InvoiceCount} bills");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Lays out the period buttons, then the filter group: the optional custom date pickers, the
    /// outlet select, and four action buttons. Only the period buttons and Run Report trigger a
    /// fetch; changing dates or the outlet just updates fields until Run Report is pressed.
    /// </summary>
    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "sales-report-toolbar");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "sales-periods");
        // Each button reuses sequence numbers 4 to 8 inside the loop, which Blazor accepts for
        // repeated siblings. Diffing then matches the buttons by position in the array.
        foreach (var period in Periods)
        {
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "class", PeriodClass(period));
            // The foreach variable is a fresh variable on each pass, so every button's lambda
            // calls SetPeriodAsync with its own period rather than the last one in the array.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPeriodAsync(period)));
            builder.AddContent(8, period);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "sales-filters");
        // The From and To pickers exist only while Custom is selected. Their values survive
        // switching away and back, because the fields are not reset.
        if (_period == CustomPeriod)
        {
            AddDatePicker(builder, 11, "From", _fromDate, value => _fromDate = value);
            AddDatePicker(builder, 12, "To", _toDate, value => _toDate = value);
        }

        // ValueChanged only stores the chosen id. The new outlet takes effect on the next Run
        // Report or period click, not immediately.
        builder.OpenComponent<MudSelect<int>>(13);
        builder.AddComponentParameter(14, "Label", "Outlet");
        builder.AddComponentParameter(15, "Variant", Variant.Outlined);
        builder.AddComponentParameter(16, "Margin", Margin.Dense);
        builder.AddComponentParameter(17, "Value", _outletId);
        builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _outletId = value));
        // The option list always starts with "All outlets" mapped to 0, followed by the loaded
        // outlets sorted by name and labelled "Name (Code)". Id 0 is therefore reserved for the
        // all-outlets choice.
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(items =>
        {
            items.OpenComponent<MudSelectItem<int>>(0);
            items.AddComponentParameter(1, "Value", 0);
            items.AddAttribute(2, "ChildContent", TextContent("All outlets"));
            items.CloseComponent();
            foreach (var outlet in _outlets.OrderBy(item => item.Name))
            {
                items.OpenComponent<MudSelectItem<int>>(3);
                items.AddComponentParameter(4, "Value", outlet.Id);
                items.AddAttribute(5, "ChildContent", TextContent($"{outlet.Name} ({outlet.Code})"));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();

        // Run Report and Back pass null for disabled, so AddButton leaves out the Disabled
        // parameter. The two export buttons are disabled whenever HasReportData is false.
        AddButton(builder, 20, Variant.Filled, ReportIcon, null, EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync), "Run Report");
        AddButton(builder, 21, Variant.Outlined, PdfIcon, !HasReportData, EventCallback.Factory.Create<MouseEventArgs>(this, ExportPdfAsync), "Download PDF");
        AddButton(builder, 22, Variant.Outlined, TableIcon, !HasReportData, EventCallback.Factory.Create<MouseEventArgs>(this, ExportExcelAsync), "Download Excel");
        AddButton(builder, 23, Variant.Outlined, BackIcon, null, EventCallback.Factory.Create<MouseEventArgs>(this, GoBack), "BACK");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The region gives each picker its own numbering, so the From and To pickers can both use
    /// inner sequences 0 to 5. The setDate delegate writes the chosen value straight into _fromDate
    /// or _toDate, and because the callback targets this component, a re-render follows.
    /// </summary>
    private void AddDatePicker(RenderTreeBuilder builder, int sequence, string label, DateTime? date, Action<DateTime?> setDate)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudDatePicker>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "Date", date);
        builder.AddComponentParameter(5, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, setDate));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wraps one MudButton in a region keyed by the caller's sequence. A null disabled value means
    /// the Disabled parameter is not set at all, leaving MudButton's own default; a value of false
    /// is passed through explicitly.
    /// </summary>
    private static void AddButton(RenderTreeBuilder builder, int sequence, Variant variant, string icon, bool? disabled, EventCallback<MouseEventArgs> onClick, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", variant);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        builder.AddComponentParameter(3, "StartIcon", icon);
        if (disabled.HasValue)
        {
            builder.AddComponentParameter(4, "Disabled", disabled.Value);
        }

        builder.AddComponentParameter(5, "OnClick", onClick);
        builder.AddAttribute(6, "ChildContent", TextContent(text));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Draws a highlighted main tile followed by six tiles: gross sale, discounts, tax, overhead,
    /// collected and returns. The CSS grid for this board is 1.4fr plus six equal columns, so
    /// adding or removing a tile also needs the grid-template-columns rule in PageStyles updated.
    /// </summary>
    private void BuildSummaryBoard(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "sales-summary-board");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "sales-summary-main");
        builder.AddMarkupContent(4, "<small>Total sales</small>");
        builder.OpenElement(5, "strong");
        builder.AddContent(6, Money(_report.Summary.GrandTotal));
        builder.CloseElement();
        builder.OpenElement(7, "span");
        // _report.Period is the period string returned by the server. It is shown as-is, not
        // mapped back through the local period constants.
        builder.AddContent(8, $"{_report.Period} report | {Money(_report.Summary.AverageBill)} avg bill");
        builder.CloseElement();
        builder.CloseElement();

        AddSummaryTile(builder, 9, "Gross sale", Money(_report.Summary.GrossSales), "before bill discount");
        AddSummaryTile(builder, 10, "Discounts", Money(_report.Summary.BillDiscount), $"{Money(_report.Summary.CouponDiscount)} coupon");
        // The note counts GST rows in _report.Taxes, not distinct rates. Two rows with the same
        // rate but different GST types would show as "2 slab(s)".
        AddSummaryTile(builder, 11, "GST / Tax", Money(_report.Summary.Tax), $"{_report.Taxes.Count} slab(s)");
        AddSummaryTile(builder, 12, "Overhead", Money(_report.Summary.OperatingExpenses), $"{Money(_report.Summary.NetSalesAfterOperatingExpenses)} after overhead");
        AddSummaryTile(builder, 13, "Collected", Money(_report.Summary.PaidAmount), $"{Money(_report.Summary.CreditDue)} due");
        AddSummaryTile(builder, 14, "Returns", Money(_report.Summary.ReturnAmount), $"{_report.Summary.ReturnCount} bill(s)");
        builder.CloseElement();
    }

    /// <summary>
    /// Draws one label, value and note tile. The region keeps its inner sequence numbers 0 to 6
    /// separate from the six sibling tiles.
    /// </summary>
    private static void AddSummaryTile(RenderTreeBuilder builder, int sequence, string label, string value, string note)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "span");
        builder.AddContent(2, label);
        builder.CloseElement();
        builder.OpenElement(3, "strong");
        builder.AddContent(4, value);
        builder.CloseElement();
        builder.OpenElement(5, "small");
        builder.AddContent(6, note);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The four tabs always appear in this order. Each tab's key must match one of the checks in
    /// BuildRenderTree, otherwise clicking it shows an empty layout.
    /// </summary>
    private void BuildTabStrip(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "report-tab-strip sales-tabs");
        AddReportTab(builder, 2, SalesPerformanceTab, "inventory_2", "Performance", "Top items and demand");
        AddReportTab(builder, 3, SalesSettlementTab, "payments", "Settlement", "Payment and GST");
        AddReportTab(builder, 4, SalesOffersTab, "local_offer", "Offers", "Discounts and coupons");
        AddReportTab(builder, 5, SalesTrendTab, "timeline", "Trend", "Daily movement");
        builder.CloseElement();
    }

    /// <summary>
    /// A click only sets _activeReportTab; no data is fetched, because every tab reads the already
    /// loaded _report. The em badge text comes from ReportTabBadge and updates whenever the report
    /// changes.
    /// </summary>
    private void AddReportTab(RenderTreeBuilder builder, int sequence, string tab, string icon, string title, string subtitle)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", ReportTabClass(tab));
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _activeReportTab = tab));
        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "material-icons");
        builder.AddContent(6, icon);
        builder.CloseElement();
        builder.OpenElement(7, "span");
        builder.OpenElement(8, "strong");
        builder.AddContent(9, title);
        builder.CloseElement();
        builder.OpenElement(10, "small");
        builder.AddContent(11, subtitle);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(12, "em");
        builder.AddContent(13, ReportTabBadge(tab));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Shows the top-items list in a paged MudTable. The panel pill shows the summary's
    /// QuantitySold, which comes from the summary rather than from summing the listed rows.
    /// </summary>
    private void BuildPerformancePanel(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "sales-report-panel top-items sales-list-panel");
        AddPanelHead(builder, 2, "Inventory demand", "Top selling items", null, $"{_report.Summary.QuantitySold} sold");
        // Passes a 380px height, 10 rows per page and page-size options of 10, 25 and 50. The row
        // template is a lambda that takes an item and returns a RenderFragment for that row.
        AddTable(builder, 3, _report.TopItems, "380px", 10, "sales-branded-table",
            HeaderCells("Item", "Sold", "Returned", "Net Qty", "Net Sales"),
            item => row =>
            {
                // Cells use sequences 0, 2, 4, 6 and 8 because AddCell uses both sequence and
                // sequence+1.
                AddCell(row, 0, cell =>
                {
                    cell.OpenElement(0, "div");
                    cell.AddAttribute(1, "class", "sales-item-cell");
                    cell.OpenElement(2, "span");
                    cell.AddAttribute(3, "class", "sales-item-rank");
                    // The rank is the item's position in _report.TopItems plus one, so it follows
                    // the server's ordering and stays correct across table pages. For example, the
                    // first row on page 2 at 10 rows per page shows 11.
                    cell.AddContent(4, _report.TopItems.IndexOf(item) + 1);
                    cell.CloseElement();
                    cell.OpenElement(5, "div");
                    cell.OpenElement(6, "strong");
                    cell.AddContent(7, item.ProductName);
                    cell.CloseElement();
                    cell.OpenElement(8, "small");
                    // A blank variant or HSN code becomes "-", so the line reads "- | HSN -"
                    // instead of showing empty gaps.
                    cell.AddContent(9, $"{DisplayOrDash(item.VariantName)} | HSN {DisplayOrDash(item.HsnCode)}");
                    cell.CloseElement();
                    cell.CloseElement();
                    cell.CloseElement();
                });
                AddCell(row, 2, ChipContent(item.SoldQuantity.ToString()));
                AddCell(row, 4, TextContent(item.ReturnedQuantity.ToString()));
                AddCell(row, 6, StrongContent(item.NetQuantity.ToString()));
                AddCell(row, 8, NotedContent(Money(item.NetSales), $"Tax {Money(item.TaxAmount)}"));
            },
            records =>
            {
                records.OpenComponent<MudText>(0);
                records.AddComponentParameter(1, "Typo", Typo.body2);
                records.AddComponentParameter(2, "Color", Color.Secondary);
                records.AddAttribute(3, "ChildContent", TextContent("No sold items found for this period."));
                records.CloseComponent();
            },
            [10, 25, 50]);
        builder.CloseElement();
    }

    /// <summary>
    /// Builds three stacked sections: payments, employee commission and GST. They sit in one
    /// region, so their outer sequence numbers 0 to 11 must stay unique within this method.
    /// </summary>
    private void BuildSettlementPanels(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "sales-report-panel sales-list-panel");
        AddPanelHead(builder, 2, "Settlement", "Payment details", null, Money(_report.Summary.PaidAmount));
        AddTable(builder, 3, _report.Payments, "300px", 5, "sales-branded-table compact",
            HeaderCells("Mode", "Transactions", "Share", "Amount"),
            payment => row =>
            {
                AddCell(row, 0, IconContent(PaymentIcon(payment.MethodName), payment.MethodName, "Payment method"));
                AddCell(row, 2, ChipContent(payment.Transactions.ToString()));
                // Formats with "0.##" in the current culture. For example, 12.5 shows as "12.5%",
                // 33.333 as "33.33%", and 40 as "40%" with no decimal part.
                AddCell(row, 4, TextContent($"{payment.Percentage:0.##}%"));
                AddCell(row, 6, StrongContent(Money(payment.Amount)));
            },
            EmptyRowContent("No payment collected in this period."),
            [5, 10, 25]);
        builder.CloseElement();

        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "sales-report-panel sales-list-panel");
        // The pill sums NetCommission over all commission rows, not just the visible page, and
        // shows zero when the list is empty.
        AddPanelHead(builder, 6, "Team incentives", "Employee sales commission", "Net merchandise value after discounts; GST excluded and returns reversed.", Money(_report.EmployeeCommissions.Sum(row => row.NetCommission)));
        AddTable(builder, 7, _report.EmployeeCommissions, "300px", 5, "sales-branded-table compact",
            HeaderCells("Employee", "Bills / units", "Eligible sales", "Earned", "Return reversal", "Net payable"),
            commission => row =>
            {
                AddCell(row, 0, IconContent("workspace_premium", commission.EmployeeName, commission.EmployeeRole));
                // Puts the bill count in a chip and the units on a second line, using sequences 0
                // to 5 inside this one cell.
                AddCell(row, 2, cell =>
                {
                    cell.OpenElement(0, "span");
                    cell.AddAttribute(1, "class", "metric-chip");
                    cell.AddContent(2, $"{commission.InvoiceCount} bills");
                    cell.CloseElement();
                    cell.AddMarkupContent(3, "<br>");
                    cell.OpenElement(4, "small");
                    cell.AddContent(5, $"{commission.UnitsSold} units");
                    cell.CloseElement();
                });
                AddCell(row, 4, TextContent(Money(commission.EligibleSales)));
                AddCell(row, 6, TextContent(Money(commission.GrossCommission)));
                AddCell(row, 8, TextContent(Money(commission.ReturnReversal)));
                AddCell(row, 10, StrongContent(Money(commission.NetCommission)));
            },
            EmptyRowContent("No employee commission earned in this period."),
            [5, 10, 25]);
        builder.CloseElement();

        builder.OpenElement(8, "section");
        builder.AddAttribute(9, "class", "sales-report-panel sales-list-panel");
        AddPanelHead(builder, 10, "Tax and GST", "GST breakup", null, Money(_report.Summary.Tax));
        AddTable(builder, 11, _report.Taxes, "300px", 5, "sales-branded-table compact",
            HeaderCells("GST Type", "Taxable", "Lines", "Tax"),
            tax => row =>
            {
                // The label joins the GST type with the rate formatted as "0.##". For example, a
                // TaxRate of 5.00 prints as "5%".
                AddCell(row, 0, IconContent("receipt_long", $"{tax.GstType} {tax.TaxRate:0.##}%", "GST slab"));
                AddCell(row, 2, TextContent(Money(tax.TaxableAmount)));
                AddCell(row, 4, ChipContent(tax.LineCount.ToString()));
                AddCell(row, 6, StrongContent(Money(tax.TaxAmount)));
            },
            EmptyRowContent("No GST rows found."),
            [5, 10, 25]);
        builder.CloseElement();
    }

    /// <summary>
    /// Shows the bill-discount total in the pill, three tiles for the manual, coupon and line
    /// discounts, then the coupon table. The tiles are not summed here; each shows its own summary
    /// field.
    /// </summary>
    private void BuildOffersPanel(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "sales-report-panel sales-list-panel");
        AddPanelHead(builder, 2, "Offers", "Discount and coupons", null, Money(_report.Summary.BillDiscount));
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "sales-discount-grid");
        AddDiscountTile(builder, 5, "Manual", Money(_report.Summary.ManualDiscount));
        AddDiscountTile(builder, 6, "Coupon", Money(_report.Summary.CouponDiscount));
        AddDiscountTile(builder, 7, "Line", Money(_report.Summary.LineDiscount));
        builder.CloseElement();
        AddTable(builder, 8, _report.Coupons, "260px", 5, "sales-branded-table coupon-table",
            HeaderCells("Coupon", "Redeemed", "Discount", "Sales"),
            coupon => row =>
            {
                AddCell(row, 0, IconContent("local_offer", coupon.Code, coupon.Name));
                AddCell(row, 2, ChipContent(coupon.Redemptions.ToString()));
                AddCell(row, 4, StrongContent(Money(coupon.DiscountAmount)));
                AddCell(row, 6, TextContent(Money(coupon.SalesAfterDiscount)));
            },
            EmptyRowContent("No coupon redemptions in this period."),
            [5, 10, 25]);
        builder.CloseElement();
    }

    /// <summary>
    /// The same shape as AddSummaryTile without the note line. It is used only for the three
    /// discount tiles.
    /// </summary>
    private static void AddDiscountTile(RenderTreeBuilder builder, int sequence, string label, string value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "span");
        builder.AddContent(2, label);
        builder.CloseElement();
        builder.OpenElement(3, "strong");
        builder.AddContent(4, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds the reconciliation table and then the compact trend section. The trend section always
    /// draws its heading, stats and bar chart, and draws the detail table only while
    /// _showTrendDetails is true.
    /// </summary>
    private void BuildTrendPanels(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "sales-report-panel sales-list-panel");
        AddPanelHead(builder, 2, "Day close control", "Daily outlet profit and shift reconciliation", "Sales and profit follow the business day. Expected drawer equals opening cash plus net cash collections.", $"{_report.DailyReconciliation.Count} outlet-days");
        AddTable(builder, 3, _report.DailyReconciliation, "420px", 10, "sales-branded-table compact",
            HeaderCells("Date / outlet", "Bills", "Net sales", "Gross profit", "Expenses", "Net profit", "Expected cash", "Counted cash", "Cash variance", "Shift sales variance", "Status"),
            day => row =>
            {
                // Dates use "dd MMM yyyy" in the current culture, so month names follow the user's
                // locale.
                AddCell(row, 0, NotedContent(day.BusinessDate.ToString("dd MMM yyyy"), day.OutletName));
                AddCell(row, 2, cell =>
                {
                    cell.AddContent(0, day.InvoiceCount);
                    cell.AddContent(1, " ");
                    cell.OpenElement(2, "small");
                    cell.AddContent(3, $"({day.ReturnCount} return)");
                    cell.CloseElement();
                });
                AddCell(row, 4, StrongContent(Money(day.NetSales)));
                AddCell(row, 6, TextContent(Money(day.GrossProfit)));
                AddCell(row, 8, TextContent(Money(day.OperatingExpenses)));
                // The net-profit cell is coloured by ProfitValueClass: negative values are marked
                // as alerts, while zero and positive values are marked ok.
                AddCell(row, 10, StrongContent(Money(day.NetProfit), ProfitValueClass(day.NetProfit)));
                AddCell(row, 12, TextContent(Money(day.ExpectedCash)));
                AddCell(row, 14, TextContent(Money(day.CountedCash)));
                // Both variance columns show an explicit sign through SignedMoney. They are
                // coloured ok only when the absolute variance is below 0.01.
                AddCell(row, 16, StrongContent(SignedMoney(day.CashVariance), VarianceValueClass(day.CashVariance)));
                AddCell(row, 18, StrongContent(SignedMoney(day.ShiftSalesVariance), VarianceValueClass(day.ShiftSalesVariance)));
                // The server's status text is shown as-is. ReconciliationClass maps it to a colour
                // class, and unrecognised statuses get the pending style.
                AddCell(row, 20, cell =>
                {
                    cell.OpenElement(0, "span");
                    cell.AddAttribute(1, "class", "reconciliation-status " + ReconciliationClass(day.ReconciliationStatus));
                    cell.AddContent(2, day.ReconciliationStatus);
                    cell.CloseElement();
                });
            },
            EmptyRowContent("No outlet activity is available for this business-day range."),
            [10, 25, 50]);
        builder.CloseElement();

        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "sales-report-panel daily compact-trend-panel");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "sales-panel-head compact-trend-head");
        builder.AddMarkupContent(8, "<div><span>Trend</span> <h2>Daily sales movement</h2> <small>Quick direction only. Use the reconciliation table above for day-close control.</small></div>");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "compact-trend-actions");
        builder.OpenElement(11, "strong");
        builder.AddAttribute(12, "class", "sales-panel-pill");
        // Counts active days only, so days with no bills and a zero total are left out of this
        // pill, though they still appear in the detail table.
        builder.AddContent(13, $"{ActiveTrendRows.Count} days");
        builder.CloseElement();
        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "type", "button");
        builder.AddAttribute(16, "class", "trend-detail-toggle");
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleTrendDetails));
        builder.OpenElement(18, "span");
        builder.AddAttribute(19, "class", "material-icons");
        builder.AddContent(20, _showTrendDetails ? "expand_less" : "table_rows");
        builder.CloseElement();
        builder.AddContent(21, _showTrendDetails ? "Hide details" : "View details");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "compact-trend-summary");
        // These four stats cover every active day in the range, while the bar chart below draws
        // only the last 14 of them.
        AddTrendStat(builder, 24, "Period sales", Money(TrendSalesTotal));
        AddTrendStat(builder, 25, "Total bills", TrendBillTotal.ToString());
        AddTrendStat(builder, 26, "Daily average", Money(TrendDailyAverage));
        AddTrendStat(builder, 27, "Best day", BestTrendDayLabel);
        builder.CloseElement();

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "compact-trend-chart");
        builder.AddAttribute(30, "role", "img");
        builder.AddAttribute(31, "aria-label", "Daily sales bar trend");
        // With no active days the chart shows a message instead of bars, and TrendBarHeight is
        // never called.
        if (ActiveTrendRows.Count == 0)
        {
            builder.AddMarkupContent(32, "<span class=\"compact-trend-empty\">No sales activity in this period.</span>");
        }
        else
        {
            // Draws bars only for the 14 latest active days. For example, with 30 active days only
            // the last 14 appear. The bar scale in TrendBarHeight still uses the maximum over all
            // active days, so a peak outside the window can make every visible bar shorter.
            foreach (var trend in ActiveTrendRows.TakeLast(14))
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "trend-bar-column");
                builder.AddAttribute(35, "title", $"{trend.Date:dd MMM}: {Money(trend.GrandTotal)}");
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "trend-bar-track");
                builder.OpenElement(38, "i");
                // The bar height is a percentage string from TrendBarHeight applied as inline CSS
                // on the i element inside the fixed-height track.
                builder.AddAttribute(39, "style", "height:" + TrendBarHeight(trend.GrandTotal) + "%");
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(40, "small");
                builder.AddContent(41, trend.Date.ToString("dd MMM"));
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        builder.CloseElement();

        // The detail table lists the full DailyTrend newest first, including inactive days. It
        // passes null for the empty content, so AddTable leaves MudTable's default empty state.
        if (_showTrendDetails)
        {
            AddTable(builder, 42, _report.DailyTrend.OrderByDescending(row => row.Date), "300px", 10, "sales-branded-table compact trend-detail-table",
                HeaderCells("Date", "Bills", "Sales", "Discount", "GST"),
                trend => row =>
                {
                    AddCell(row, 0, TextContent(trend.Date.ToString("dd MMM yyyy")));
                    AddCell(row, 2, TextContent(trend.InvoiceCount.ToString()));
                    AddCell(row, 4, StrongContent(Money(trend.GrandTotal)));
                    AddCell(row, 6, TextContent(Money(trend.Discount)));
                    AddCell(row, 8, TextContent(Money(trend.Tax)));
                },
                null,
                [10, 25, 50]);
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Draws one small label and value pair in the compact trend summary, inside its own region.
    /// </summary>
    private static void AddTrendStat(RenderTreeBuilder builder, int sequence, string label, string value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "small");
        builder.AddContent(2, label);
        builder.CloseElement();
        builder.OpenElement(3, "strong");
        builder.AddContent(4, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Draws the shared panel header: eyebrow label, h2 title, optional note and a value pill. When
    /// the note is null, its small element and sequences 7 and 8 are skipped.
    /// </summary>
    private static void AddPanelHead(RenderTreeBuilder builder, int sequence, string label, string title, string? note, string pill)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sales-panel-head");
        builder.OpenElement(2, "div");
        builder.OpenElement(3, "span");
        builder.AddContent(4, label);
        builder.CloseElement();
        builder.OpenElement(5, "h2");
        builder.AddContent(6, title);
        builder.CloseElement();
        if (note is not null)
        {
            builder.OpenElement(7, "small");
            builder.AddContent(8, note);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.OpenElement(9, "strong");
        builder.AddAttribute(10, "class", "sales-panel-pill");
        builder.AddContent(11, pill);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// A generic wrapper that sets up a dense, hover-enabled MudTable with a fixed header, the
    /// given height and page size, and a pager. The header, row template and pager are passed as
    /// attributes. NoRecordsContent is set only when supplied, otherwise MudTable's default
    /// applies.
    /// </summary>
    private static void AddTable<TItem>(RenderTreeBuilder builder, int sequence, IEnumerable<TItem> items, string height, int rowsPerPage, string cssClass, RenderFragment header, RenderFragment<TItem> rowTemplate, RenderFragment? noRecords, int[] pageSizes)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTable<TItem>>(0);
        builder.AddComponentParameter(1, "Items", items);
        builder.AddComponentParameter(2, "Hover", true);
        builder.AddComponentParameter(3, "Dense", true);
        builder.AddComponentParameter(4, "FixedHeader", true);
        builder.AddComponentParameter(5, "Height", height);
        builder.AddComponentParameter(6, "RowsPerPage", rowsPerPage);
        builder.AddComponentParameter(7, "Class", cssClass);
        builder.AddAttribute(8, "HeaderContent", header);
        builder.AddAttribute(9, "RowTemplate", rowTemplate);
        if (noRecords is not null)
        {
            builder.AddAttribute(10, "NoRecordsContent", noRecords);
        }

        // Every table gets a MudTablePager whose page-size options come from the caller; pageSizes
        // should include rowsPerPage so the selector matches the starting page size.
        builder.AddAttribute(11, "PagerContent", (RenderFragment)(pager =>
        {
            pager.OpenComponent<MudTablePager>(0);
            pager.AddComponentParameter(1, "PageSizeOptions", pageSizes);
            pager.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Returns a fragment that emits one MudTh per title, in order. The number of titles should
    /// match the cells each row template adds, otherwise columns shift.
    /// </summary>
    private static RenderFragment HeaderCells(params string[] titles) => builder =>
    {
        foreach (var title in titles)
        {
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "ChildContent", TextContent(title));
            builder.CloseComponent();
        }
    };

    /// <summary>
    /// Uses sequence for the MudTd and sequence+1 for its content, which is why row templates step
    /// cell sequences by 2.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, RenderFragment content)
    {
        builder.OpenComponent<MudTd>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// AddContent renders the string as text, so any markup characters in report values are shown
    /// literally rather than interpreted.
    /// </summary>
    private static RenderFragment TextContent(string? value) => builder => builder.AddContent(0, value);

    /// <summary>
    /// The class attribute is added only when a CSS class is given. The reconciliation cells use it
    /// for the ok and alert colours.
    /// </summary>
    private static RenderFragment StrongContent(string? value, string? cssClass = null) => builder =>
    {
        builder.OpenElement(0, "strong");
        if (cssClass is not null)
        {
            builder.AddAttribute(1, "class", cssClass);
        }

        builder.AddContent(2, value);
        builder.CloseElement();
    };

    private static RenderFragment ChipContent(string value) => builder =>
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "metric-chip");
        builder.AddContent(2, value);
        builder.CloseElement();
    };

    /// <summary>
    /// Draws a bold value and a small note separated by a literal br element. It is used for item
    /// net sales with tax and for date-and-outlet cells.
    /// </summary>
    private static RenderFragment NotedContent(string? value, string? note) => builder =>
    {
        builder.OpenElement(0, "strong");
        builder.AddContent(1, value);
        builder.CloseElement();
        builder.AddMarkupContent(2, "<br>");
        builder.OpenElement(3, "small");
        builder.AddContent(4, note);
        builder.CloseElement();
    };

    /// <summary>
    /// The icon text is a Material Icons ligature name rendered inside a material-icons span. The
    /// wrapper class sales-coupon-cell is reused for payment, employee and GST cells as well as
    /// coupons.
    /// </summary>
    private static RenderFragment IconContent(string icon, string? title, string? note) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sales-coupon-cell");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "sales-mini-icon material-icons");
        builder.AddContent(4, icon);
        builder.CloseElement();
        builder.OpenElement(5, "div");
        builder.OpenElement(6, "strong");
        builder.AddContent(7, title);
        builder.CloseElement();
        builder.OpenElement(8, "small");
        builder.AddContent(9, note);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// Builds the dashed "empty-row" message used as NoRecordsContent by most tables.
    /// </summary>
    private static RenderFragment EmptyRowContent(string message) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "empty-row");
        builder.AddContent(2, message);
        builder.CloseElement();
    };

    /// <summary>
    /// The steps run in a fixed order: show the loader, check access, apply the route period, load
    /// currency settings, load outlets, then fetch the report. Currency must load before the report
    /// so that Money formats the first figures correctly.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _isLoading = true;
        // Requests a render right away so the loader is visible while the user lookup and API
        // calls are pending.
        await InvokeAsync(StateHasChanged);

        var authUser = await AuthService.GetCurrentUserAsync();
        // On denial no data is loaded and _canViewReports stays false. The page keeps showing the
        // empty report with the explanatory message.
        if (!CanViewSalesReports(authUser))
        {
            // Uses RoleName when it is non-blank, otherwise RoleCode. When there is no user at all
            // it falls back to the word "current".
            var roleLabel = string.IsNullOrWhiteSpace(authUser?.RoleName) ? authUser?.RoleCode ?? "current" : authUser.RoleName;
            _errorMessage = $"Sales report access is restricted for the {roleLabel} role. Your operational pages remain available, but business-wide revenue, profit, tax, discount, and employee performance totals require View sales reports or View reports. Ask the Owner Admin to grant the appropriate report permission, then sign out and sign in again.";
            _isLoading = false;
            return;
        }

        _canViewReports = true;
        ApplyPeriodFromRoute();
        await CurrencyDisplay.LoadAsync();
        await LoadOutletsAsync();
        await LoadAsync();
    }

    /// <summary>
    /// Grants access to a SuperAdmin user type, the OWNER role, the wildcard permission, or either
    /// reports permission. All comparisons ignore case, so a permission code "REPORTS.VIEW" also
    /// passes. A null user is always refused.
    /// </summary>
    private static bool CanViewSalesReports(AuthUserDto? user)
    {
        if (user is null)
        {
            return false;
        }

        return user.UserType.Equals("SuperAdmin", StringComparison.OrdinalIgnoreCase) ||
               user.RoleCode.Equals("OWNER", StringComparison.OrdinalIgnoreCase) ||
               user.PermissionCodes.Contains("*", StringComparer.OrdinalIgnoreCase) ||
               user.PermissionCodes.Contains("reports.view", StringComparer.OrdinalIgnoreCase) ||
               user.PermissionCodes.Contains("reports.sales.view", StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// This runs on later parameter changes too, such as navigating between period URLs. A period
    /// changed by the URL reloads the report; SetPeriodAsync sets _period before navigating, so a
    /// period button loads once.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // Blazor calls this after OnInitializedAsync completes, and by then the route period has
        // already been applied. The first call therefore sees no change and does not fetch the
        // report a second time.
        var previousPeriod = _period;
        ApplyPeriodFromRoute();
        if (_canViewReports && _period != previousPeriod) await LoadAsync();
    }

    /// <summary>
    /// Stores the outlets and the call's error message. The report load that follows in
    /// initialisation overwrites that message.
    /// </summary>
    private async Task LoadOutletsAsync()
    {
        var outlets = await OwnerAdminApiClient.GetOutletsAsync();
        _outlets = outlets.Data ?? [];
        _errorMessage = outlets.ErrorMessage;
    }

    private async Task LoadAsync()
    {
        // Rejects a custom range whose From date is after its To date, with a warning and no
        // request, so the previous report stays on screen. When either date is empty this check is
        // skipped and the missing date is sent as null.
        if (_period == CustomPeriod && _fromDate.HasValue && _toDate.HasValue && _fromDate.Value > _toDate.Value)
        {
            Snackbar.Add("From date cannot be after to date.", Severity.Warning);
            return;
        }

        _isLoading = true;
        await InvokeAsync(StateHasChanged);
        try
        {
            // Dates are sent only for Custom, and the outlet only when one is chosen. For example,
            // Month with outlet 0 sends Period "Month" with null dates and a null OutletId.
            var response = await InvoicesApiClient.GetSalesReportAsync(new SalesReportRequestDto
            {
                Period = _period,
                FromDate = _period == CustomPeriod ? _fromDate : null,
                ToDate = _period == CustomPeriod ? _toDate : null,
                OutletId = _outletId > 0 ? _outletId : null
            });
            _errorMessage = response.ErrorMessage;
            // A response without Data replaces the old report with an empty one, so the page never
            // shows an earlier period's figures next to a new error message.
            _report = response.Data ?? new SalesReportDto();
        }
        finally
        {
            // Clears the loading flag even when the API client throws. The exception itself is not
            // caught here and still reaches the caller.
            _isLoading = false;
        }
    }

    /// <summary>
    /// Sets the normalized period, updates the URL so it can be bookmarked or revisited, then
    /// fetches. Because _period already matches when the route parameter arrives, the parameter
    /// handler does not fetch again.
    /// </summary>
    private async Task SetPeriodAsync(string period)
    {
        _period = NormalizePeriod(period);
        // The URL segment is the lower-cased constant, for example "/reports/sales/quarter".
        // NormalizePeriod maps it back to Quarter when the page reads the route.
        NavigationManager.NavigateTo($"/reports/sales/{_period.ToLowerInvariant()}");
        await LoadAsync();
    }

    /// <summary>
    /// Only a non-blank route segment changes _period. Navigating to the bare /reports/sales URL
    /// keeps the current period instead of resetting it to Today.
    /// </summary>
    private void ApplyPeriodFromRoute()
    {
        if (!string.IsNullOrWhiteSpace(PeriodRoute))
        {
            _period = NormalizePeriod(PeriodRoute);
        }
    }

    /// <summary>
    /// Accepts each period name in any case plus the aliases monthly, quarterly, annual and
    /// annually. Any other input falls back to Today, for example "weekly" or "daily". The result
    /// is always one of the five constants.
    /// </summary>
    private static string NormalizePeriod(string period)
    {
        if (string.Equals(period, MonthPeriod, StringComparison.OrdinalIgnoreCase) || string.Equals(period, "monthly", StringComparison.OrdinalIgnoreCase))
        {
            return MonthPeriod;
        }

        if (string.Equals(period, QuarterPeriod, StringComparison.OrdinalIgnoreCase) || string.Equals(period, "quarterly", StringComparison.OrdinalIgnoreCase))
        {
            return QuarterPeriod;
        }

        if (string.Equals(period, YearPeriod, StringComparison.OrdinalIgnoreCase) || string.Equals(period, "annual", StringComparison.OrdinalIgnoreCase) || string.Equals(period, "annually", StringComparison.OrdinalIgnoreCase))
        {
            return YearPeriod;
        }

        return string.Equals(period, CustomPeriod, StringComparison.OrdinalIgnoreCase) ? CustomPeriod : TodayPeriod;
    }

    /// <summary>
    /// Returns "active" for the selected period's button and an empty class for the others; the
    /// comparison ignores case.
    /// </summary>
    private string PeriodClass(string period)
    {
        return string.Equals(_period, period, StringComparison.OrdinalIgnoreCase) ? "active" : string.Empty;
    }

    private string ReportTabClass(string tab)
    {
        return string.Equals(_activeReportTab, tab, StringComparison.OrdinalIgnoreCase) ? "active" : string.Empty;
    }

    /// <summary>
    /// The settlement badge adds up three lists. For example, 3 payment rows, 2 GST rows and 4
    /// employees give "9 rows". Any key that is not a tab yields an empty badge.
    /// </summary>
    private string ReportTabBadge(string tab)
    {
        return tab switch
        {
            SalesPerformanceTab => $"{_report.TopItems.Count} items",
            SalesSettlementTab => $"{_report.Payments.Count + _report.Taxes.Count + _report.EmployeeCommissions.Count} rows",
            SalesOffersTab => $"{_report.Coupons.Count} coupons",
            SalesTrendTab => $"{_report.DailyReconciliation.Count} outlet-days",
            _ => string.Empty
        };
    }

    /// <summary>
    /// The single formatting path for money on screen and in both exports, so currency display
    /// settings apply everywhere.
    /// </summary>
    private string Money(decimal value)
    {
        return CurrencyDisplay.Format(value);
    }

    /// <summary>
    /// Flips the detail-table visibility. Because it runs through an EventCallback on this
    /// component, the page re-renders afterwards.
    /// </summary>
    private void ToggleTrendDetails()
    {
        _showTrendDetails = !_showTrendDetails;
    }

    /// <summary>
    /// Scales a day's total to a percentage of the highest active day, rounds it to a whole number
    /// and clamps it between 4 and 100. For example, with a peak of 2000, a day of 500 gives 25,
    /// and a day of 50 gives 2.5, which rounds to 2 and is clamped up to 4. When the peak is zero
    /// or negative, every bar is 4.
    /// </summary>
    private string TrendBarHeight(decimal value)
    {
        var max = ActiveTrendRows.Count == 0 ? 0 : ActiveTrendRows.Max(row => row.GrandTotal);
        if (max <= 0)
        {
            return "4";
        }

        var height = Math.Clamp(Math.Round(value * 100m / max, 0), 4m, 100m);
        // Invariant culture keeps the CSS height value in a form the browser parses, whatever the
        // user's locale.
        return height.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Zero gets no sign. Otherwise a "+" or "-" is placed before the formatted absolute value. For
    /// example, -12.5 becomes "-" followed by Money(12.5), so the currency symbol comes after the
    /// sign.
    /// </summary>
    private string SignedMoney(decimal value)
    {
        if (value == 0)
        {
            return Money(0);
        }

        return $"{(value > 0 ? "+" : "-")}{Money(Math.Abs(value))}";
    }

    /// <summary>
    /// Treats any absolute variance below 0.01 as balanced. For example, 0.004 counts as ok, while
    /// -0.01 is an alert.
    /// </summary>
    private static string VarianceValueClass(decimal value)
    {
        return Math.Abs(value) < 0.01m ? "reconciliation-ok" : "reconciliation-alert";
    }

    /// <summary>
    /// Only strictly negative profit is marked as an alert; zero counts as ok.
    /// </summary>
    private static string ProfitValueClass(decimal value)
    {
        return value < 0 ? "reconciliation-alert" : "reconciliation-ok";
    }

    /// <summary>
    /// Matches status text exactly and with case. "Shared overhead" and any unlisted status both
    /// map to the pending style.
    /// </summary>
    private static string ReconciliationClass(string status)
    {
        return status switch
        {
            "Matched" => "matched",
            "Shift open" => "open",
            "Review variance" => "review",
            "Shared overhead" => "pending",
            _ => "pending"
        };
    }

    /// <summary>
    /// Returns a dash for null, empty or whitespace-only text. It is used for variant names and HSN
    /// codes on screen and in both exports.
    /// </summary>
    private static string DisplayOrDash(string? value) => string.IsNullOrWhiteSpace(value) ? "-" : value;

    /// <summary>
    /// Picks an icon by substring, ignoring case, in a fixed order: card, then UPI or QR, then
    /// credit, then a generic icon. Because card is checked first, "Credit Card" gets the card icon
    /// while plain "Credit" gets the wallet icon. A null method gets the generic icon.
    /// </summary>
    private static string PaymentIcon(string? method)
    {
        var normalized = method ?? string.Empty;
        if (normalized.Contains("card", StringComparison.OrdinalIgnoreCase))
        {
            return "credit_card";
        }
        if (normalized.Contains("upi", StringComparison.OrdinalIgnoreCase) || normalized.Contains("qr", StringComparison.OrdinalIgnoreCase))
        {
            return "qr_code_2";
        }
        if (normalized.Contains("credit", StringComparison.OrdinalIgnoreCase))
        {
            return "account_balance_wallet";
        }
        return "payments";
    }

    /// <summary>
    /// The whole HTML report is built before the JS call. The posPrint.printHtml function is
    /// expected to return true when its window opened, and the snackbar reports that result.
    /// </summary>
    private async Task ExportPdfAsync()
    {
        var opened = await JSRuntime.InvokeAsync<bool>("posPrint.printHtml", "Sales and Inventory Performance Report", BuildReportHtml(), "report");
        Snackbar.Add(opened ? "Sales performance report opened. Choose Save as PDF to download." : "Browser blocked the PDF window. Allow popups and try again.", opened ? Severity.Success : Severity.Warning);
    }

    private void GoBack()
    {
        NavigationManager.NavigateTo("/reports");
    }

    /// <summary>
    /// The file name carries a local timestamp in yyyyMMdd-HHmm form. The content is CSV with a
    /// UTF-8 MIME type, although the button and snackbar call it Excel.
    /// </summary>
    private async Task ExportExcelAsync()
    {
        await JSRuntime.InvokeVoidAsync("posPrint.downloadText", $"sales-inventory-performance-{DateTime.Now:yyyyMMdd-HHmm}.csv", BuildReportCsv(), "text/csv;charset=utf-8");
        Snackbar.Add("Sales performance Excel CSV downloaded.", Severity.Success);
    }

    /// <summary>
    /// Builds the printable report as one HTML string. Every dynamic value, including formatted
    /// money and dates, passes through Html before it is appended. The sections follow the same
    /// order and row shapes as BuildReportCsv, so a change to one usually needs the same change in
    /// the other.
    /// </summary>
    private string BuildReportHtml()
    {
        var builder = new StringBuilder();
        builder.Append("<main class=\"sales-performance-print\">")
            .Append("<header class=\"report-header\"><div><span>Sales Report</span><h1>Sales and Inventory Performance</h1><p>")
            .Append(Html(_report.RangeLabel)).Append(" | ").Append(Html(SelectedOutletLabel)).Append("</p><p>Generated ")
            .Append(Html(DateTime.Now.ToString("dd MMM yyyy HH:mm"))).Append("</p></div><div class=\"report-total\"><small>Total sales</small><strong>")
            .Append(Html(Money(_report.Summary.GrandTotal)))
            .Append("</strong></div></header>");

        // The summary table pairs two metrics per row to fill a four-column header. The last row
        // uses its second pair for a fixed explanatory note.
        AppendTable(builder, "Performance Summary", ["Metric", "Value", "Metric", "Value"], new[]
        {
            new[] { "Invoices", _report.Summary.InvoiceCount.ToString(), "Average bill", Money(_report.Summary.AverageBill) },
            new[] { "Gross sales", Money(_report.Summary.GrossSales), "Net sales before GST", Money(_report.Summary.NetSalesBeforeTax) },
            new[] { "Discounts", Money(_report.Summary.BillDiscount), "GST / Tax", Money(_report.Summary.Tax) },
            new[] { "Grand total", Money(_report.Summary.GrandTotal), "Collected", Money(_report.Summary.PaidAmount) },
            new[] { "Operating expenses", Money(_report.Summary.OperatingExpenses), "Expense GST / Tax", Money(_report.Summary.OperatingExpenseTax) },
            new[] { "Net after overhead", Money(_report.Summary.NetSalesAfterOperatingExpenses), "Credit due", Money(_report.Summary.CreditDue) },
            new[] { "Return amount", Money(_report.Summary.ReturnAmount), "Refunded amount", Money(_report.Summary.RefundedAmount) },
            new[] { "Qty sold / returned", $"{_report.Summary.QuantitySold} / {_report.Summary.QuantityReturned}", "Report note", "Overhead is shown for profitability, not sales tax filing." }
        });

        AppendTable(builder, "Discount and Offer Performance", ["Type", "Amount", "Note"], new[]
        {
            new[] { "Bill discount", Money(_report.Summary.BillDiscount), "Total bill-level discount" },
            new[] { "Manual discount", Money(_report.Summary.ManualDiscount), "Manual cashier/manager discount" },
            new[] { "Coupon discount", Money(_report.Summary.CouponDiscount), "Coupon redeemed discount" },
            new[] { "Line discount", Money(_report.Summary.LineDiscount), "Item/line-level discount" }
        });

        // Lists are passed as lazy Select projections. AppendTable enumerates each one exactly
        // once, formatting money as it goes.
        AppendTable(builder, "Payment Details", ["Method", "Transactions", "Amount", "Share"], _report.Payments.Select(payment => new[]
        {
            payment.MethodName,
            payment.Transactions.ToString(),
            Money(payment.Amount),
            $"{payment.Percentage:0.##}%"
        }));

        AppendTable(builder, "Employee Sales Commission", ["Employee", "Role", "Bills", "Units", "Eligible Sales", "Earned", "Returns", "Net Payable"], _report.EmployeeCommissions.Select(row => new[]
        {
            row.EmployeeName,
            row.EmployeeRole,
            row.InvoiceCount.ToString(),
            row.UnitsSold.ToString(),
            Money(row.EligibleSales),
            Money(row.GrossCommission),
            Money(row.ReturnReversal),
            Money(row.NetCommission)
        }));

        AppendTable(builder, "GST Breakup", ["GST Type", "Rate", "Taxable", "Tax", "Lines"], _report.Taxes.Select(tax => new[]
        {
            tax.GstType,
            $"{tax.TaxRate:0.##}%",
            Money(tax.TaxableAmount),
            Money(tax.TaxAmount),
            tax.LineCount.ToString()
        }));

        AppendTable(builder, "Top Selling Items", ["Item", "Variant", "HSN", "Sold", "Returned", "Net Qty", "Gross Sales", "Net Sales", "Tax"], _report.TopItems.Select(item => new[]
        {
            item.ProductName,
            DisplayOrDash(item.VariantName),
            DisplayOrDash(item.HsnCode),
            item.SoldQuantity.ToString(),
            item.ReturnedQuantity.ToString(),
            item.NetQuantity.ToString(),
            Money(item.GrossSales),
            Money(item.NetSales),
            Money(item.TaxAmount)
        }));

        AppendTable(builder, "Coupon Redemption Performance", ["Coupon", "Name", "Redemptions", "Discount", "Sales After Discount"], _report.Coupons.Select(coupon => new[]
        {
            coupon.Code,
            coupon.Name,
            coupon.Redemptions.ToString(),
            Money(coupon.DiscountAmount),
            Money(coupon.SalesAfterDiscount)
        }));

        AppendTable(builder, "Returns and Credit Settlement", ["Metric", "Value"], new[]
        {
            new[] { "Return bills", _report.Summary.ReturnCount.ToString() },
            new[] { "Return amount", Money(_report.Summary.ReturnAmount) },
            new[] { "Refunded amount", Money(_report.Summary.RefundedAmount) },
            new[] { "Credit due", Money(_report.Summary.CreditDue) },
            new[] { "Paid amount", Money(_report.Summary.PaidAmount) }
        });

        AppendTable(builder, "Operating Expense Impact", ["Metric", "Value"], new[]
        {
            new[] { "Recorded overhead before GST", Money(_report.Summary.OperatingExpenses) },
            new[] { "Expense GST / tax", Money(_report.Summary.OperatingExpenseTax) },
            new[] { "Sales after recorded overhead", Money(_report.Summary.NetSalesAfterOperatingExpenses) }
        });

        AppendTable(builder, "Daily Outlet Profit and Shift Reconciliation", ["Date", "Outlet", "Bills", "Net Sales", "Gross Profit", "Expenses", "Net Profit", "Expected Cash", "Counted Cash", "Cash Variance", "Shift Sales Variance", "Status"], _report.DailyReconciliation.Select(row => new[]
        {
            row.BusinessDate.ToString("dd MMM yyyy"),
            row.OutletName,
            row.InvoiceCount.ToString(),
            Money(row.NetSales),
            Money(row.GrossProfit),
            Money(row.OperatingExpenses),
            Money(row.NetProfit),
            Money(row.ExpectedCash),
            Money(row.CountedCash),
            SignedMoney(row.CashVariance),
            SignedMoney(row.ShiftSalesVariance),
            row.ReconciliationStatus
        }));

        // This filter is broader than ActiveTrendRows: a day with no bills and a zero total but a
        // non-zero discount or tax appears in the exports but not in the on-screen bars or stats.
        AppendTable(builder, "Daily Sales Trend", ["Date", "Bills", "Sales", "Discount", "GST"], _report.DailyTrend
            .Where(row => row.InvoiceCount > 0 || row.GrandTotal != 0 || row.Discount != 0 || row.Tax != 0)
            .OrderBy(row => row.Date)
            .Select(row => new[]
            {
                row.Date.ToString("dd MMM yyyy"),
                row.InvoiceCount.ToString(),
                Money(row.GrandTotal),
                Money(row.Discount),
                Money(row.Tax)
            }));

        builder.Append("<footer>End of sales and inventory performance report</footer></main>");
        return builder.ToString();
    }

    /// <summary>
    /// Returns "All outlets" for zero or less, "Name (Code)" when the id is in _outlets, and
    /// "Selected outlet" when the id is set but not in the loaded list.
    /// </summary>
    private string SelectedOutletLabel
    {
        get
        {
            if (_outletId <= 0)
            {
                return "All outlets";
            }

            var outlet = _outlets.FirstOrDefault(outlet => outlet.Id == _outletId);
            return outlet is null ? "Selected outlet" : $"{outlet.Name} ({outlet.Code})";
        }
    }

    /// <summary>
    /// Builds the CSV export. It starts with a byte-order mark so spreadsheet tools read the text
    /// as UTF-8, then a title block with range, outlet and generation time, then the same sections
    /// as the HTML report.
    /// </summary>
    private string BuildReportCsv()
    {
        var builder = new StringBuilder();
        builder.Append('\uFEFF');
        AppendCsvTitle(builder, "Sales and Inventory Performance");
        AppendCsvRow(builder, new[] { "Range", _report.RangeLabel });
        AppendCsvRow(builder, new[] { "Outlet", SelectedOutletLabel });
        AppendCsvRow(builder, new[] { "Generated", DateTime.Now.ToString("dd MMM yyyy HH:mm") });
        // A blank line separates the title block from the first table, and AppendCsvTable ends
        // every section with one too.
        builder.AppendLine();

        AppendCsvTable(builder, "Performance Summary", ["Metric", "Value", "Metric", "Value"], new[]
        {
            new[] { "Invoices", _report.Summary.InvoiceCount.ToString(), "Average bill", Money(_report.Summary.AverageBill) },
            new[] { "Gross sales", Money(_report.Summary.GrossSales), "Net sales before GST", Money(_report.Summary.NetSalesBeforeTax) },
            new[] { "Discounts", Money(_report.Summary.BillDiscount), "GST / Tax", Money(_report.Summary.Tax) },
            new[] { "Grand total", Money(_report.Summary.GrandTotal), "Collected", Money(_report.Summary.PaidAmount) },
            new[] { "Operating expenses", Money(_report.Summary.OperatingExpenses), "Expense GST / Tax", Money(_report.Summary.OperatingExpenseTax) },
            new[] { "Net after overhead", Money(_report.Summary.NetSalesAfterOperatingExpenses), "Credit due", Money(_report.Summary.CreditDue) },
            new[] { "Return amount", Money(_report.Summary.ReturnAmount), "Refunded amount", Money(_report.Summary.RefundedAmount) },
            new[] { "Qty sold / returned", $"{_report.Summary.QuantitySold} / {_report.Summary.QuantityReturned}", "Report note", "Overhead is shown for profitability, not sales tax filing." }
        });

        AppendCsvTable(builder, "Discount and Offer Performance", ["Type", "Amount", "Note"], new[]
        {
            new[] { "Bill discount", Money(_report.Summary.BillDiscount), "Total bill-level discount" },
            new[] { "Manual discount", Money(_report.Summary.ManualDiscount), "Manual cashier/manager discount" },
            new[] { "Coupon discount", Money(_report.Summary.CouponDiscount), "Coupon redeemed discount" },
            new[] { "Line discount", Money(_report.Summary.LineDiscount), "Item/line-level discount" }
        });

        AppendCsvTable(builder, "Payment Details", ["Method", "Transactions", "Amount", "Share"], _report.Payments.Select(payment => new[]
        {
            payment.MethodName,
            payment.Transactions.ToString(),
            Money(payment.Amount),
            $"{payment.Percentage:0.##}%"
        }));

        AppendCsvTable(builder, "Employee Sales Commission", ["Employee", "Role", "Bills", "Units", "Eligible Sales", "Earned", "Returns", "Net Payable"], _report.EmployeeCommissions.Select(row => new[]
        {
            row.EmployeeName,
            row.EmployeeRole,
            row.InvoiceCount.ToString(),
            row.UnitsSold.ToString(),
            Money(row.EligibleSales),
            Money(row.GrossCommission),
            Money(row.ReturnReversal),
            Money(row.NetCommission)
        }));

        AppendCsvTable(builder, "GST Breakup", ["GST Type", "Rate", "Taxable", "Tax", "Lines"], _report.Taxes.Select(tax => new[]
        {
            tax.GstType,
            $"{tax.TaxRate:0.##}%",
            Money(tax.TaxableAmount),
            Money(tax.TaxAmount),
            tax.LineCount.ToString()
        }));

        AppendCsvTable(builder, "Top Selling Items", ["Item", "Variant", "HSN", "Sold", "Returned", "Net Qty", "Gross Sales", "Net Sales", "Tax"], _report.TopItems.Select(item => new[]
        {
            item.ProductName,
            DisplayOrDash(item.VariantName),
            DisplayOrDash(item.HsnCode),
            item.SoldQuantity.ToString(),
            item.ReturnedQuantity.ToString(),
            item.NetQuantity.ToString(),
            Money(item.GrossSales),
            Money(item.NetSales),
            Money(item.TaxAmount)
        }));

        AppendCsvTable(builder, "Coupon Redemption Performance", ["Coupon", "Name", "Redemptions", "Discount", "Sales After Discount"], _report.Coupons.Select(coupon => new[]
        {
            coupon.Code,
            coupon.Name,
            coupon.Redemptions.ToString(),
            Money(coupon.DiscountAmount),
            Money(coupon.SalesAfterDiscount)
        }));

        AppendCsvTable(builder, "Returns and Credit Settlement", ["Metric", "Value"], new[]
        {
            new[] { "Return bills", _report.Summary.ReturnCount.ToString() },
            new[] { "Return amount", Money(_report.Summary.ReturnAmount) },
            new[] { "Refunded amount", Money(_report.Summary.RefundedAmount) },
            new[] { "Credit due", Money(_report.Summary.CreditDue) },
            new[] { "Paid amount", Money(_report.Summary.PaidAmount) }
        });

        AppendCsvTable(builder, "Operating Expense Impact", ["Metric", "Value"], new[]
        {
            new[] { "Recorded overhead before GST", Money(_report.Summary.OperatingExpenses) },
            new[] { "Expense GST / tax", Money(_report.Summary.OperatingExpenseTax) },
            new[] { "Sales after recorded overhead", Money(_report.Summary.NetSalesAfterOperatingExpenses) }
        });

        AppendCsvTable(builder, "Daily Outlet Profit and Shift Reconciliation", ["Date", "Outlet", "Bills", "Net Sales", "Gross Profit", "Expenses", "Net Profit", "Expected Cash", "Counted Cash", "Cash Variance", "Shift Sales Variance", "Status"], _report.DailyReconciliation.Select(row => new[]
        {
            row.BusinessDate.ToString("dd MMM yyyy"),
            row.OutletName,
            row.InvoiceCount.ToString(),
            Money(row.NetSales),
            Money(row.GrossProfit),
            Money(row.OperatingExpenses),
            Money(row.NetProfit),
            Money(row.ExpectedCash),
            Money(row.CountedCash),
            SignedMoney(row.CashVariance),
            SignedMoney(row.ShiftSalesVariance),
            row.ReconciliationStatus
        }));

        AppendCsvTable(builder, "Daily Sales Trend", ["Date", "Bills", "Sales", "Discount", "GST"], _report.DailyTrend
            .Where(row => row.InvoiceCount > 0 || row.GrandTotal != 0 || row.Discount != 0 || row.Tax != 0)
            .OrderBy(row => row.Date)
            .Select(row => new[]
            {
                row.Date.ToString("dd MMM yyyy"),
                row.InvoiceCount.ToString(),
                Money(row.GrandTotal),
                Money(row.Discount),
                Money(row.Tax)
            }));

        return builder.ToString();
    }

    /// <summary>
    /// Writes one titled HTML table. It counts rows while appending them, so lazy sequences are
    /// enumerated only once. An empty sequence produces a single placeholder row whose colspan
    /// equals the header count.
    /// </summary>
    private static void AppendTable(StringBuilder builder, string title, string[] headers, IEnumerable<string[]> rows)
    {
        builder.Append("<section class=\"section report-section\"><h2>").Append(Html(title)).Append("</h2><table><thead><tr>");
        foreach (var header in headers)
        {
            builder.Append("<th>").Append(Html(header)).Append("</th>");
        }

        builder.Append("</tr></thead><tbody>");
        var count = 0;
        foreach (var row in rows)
        {
            count++;
            builder.Append("<tr>");
            foreach (var cell in row)
            {
                builder.Append("<td>").Append(Html(cell)).Append("</td>");
            }

            builder.Append("</tr>");
        }

        if (count == 0)
        {
            builder.Append("<tr><td colspan=\"").Append(headers.Length).Append("\">No data available for the selected filter.</td></tr>");
        }

        builder.Append("</tbody></table></section>");
    }

    /// <summary>
    /// HTML-encodes the value and turns null into an empty string, so missing DTO fields print as
    /// blank cells.
    /// </summary>
    private static string Html(string? value)
    {
        return WebUtility.HtmlEncode(value ?? string.Empty);
    }

    private static void AppendCsvTitle(StringBuilder builder, string title)
    {
        AppendCsvRow(builder, new[] { title });
    }

    /// <summary>
    /// Each section is a title row, a header row, the data rows or a one-cell placeholder when
    /// there are none, and a trailing blank line.
    /// </summary>
    private static void AppendCsvTable(StringBuilder builder, string title, string[] headers, IEnumerable<string[]> rows)
    {
        AppendCsvTitle(builder, title);
        AppendCsvRow(builder, headers);
        var count = 0;
        foreach (var row in rows)
        {
            count++;
            AppendCsvRow(builder, row);
        }

        if (count == 0)
        {
            AppendCsvRow(builder, new[] { "No data available for the selected filter." });
        }

        builder.AppendLine();
    }

    /// <summary>
    /// Joins the quoted cells with commas. AppendLine ends each row with the platform's newline.
    /// </summary>
    private static void AppendCsvRow(StringBuilder builder, IEnumerable<string> cells)
    {
        builder.AppendLine(string.Join(",", cells.Select(Csv)));
    }

    /// <summary>
    /// Every cell is wrapped in double quotes and any inner quotes are doubled. For example, He
    /// said "hi" becomes "He said ""hi""", and commas or line breaks inside a value stay within one
    /// cell.
    /// </summary>
    private static string Csv(string? value)
    {
        var text = value ?? string.Empty;
        return $"\"{text.Replace("\"", "\"\"")}\"";
    }

    /// <summary>
    /// The page's entire stylesheet as a raw string literal, added by BuildRenderTree on every
    /// render. It covers the hero, toolbar, summary board, tab strip, panels, tables, trend bars
    /// and reconciliation colours, with dark-theme overrides for both body.pos-dark-theme and
    /// .dark-theme, and breakpoints at 1180px, 800px and 760px. A later .report-tab-strip button
    /// rule overrides the earlier grid columns to make room for the badge.
    /// </summary>
    private const string PageStyles = """
    <style>
        .sales-report-page {
            max-width: 1680px;
            margin: 0 auto;
            padding: 14px;
            display: flex;
            flex-direction: column;
            gap: 14px;
        }

        .sales-report-hero,
        .sales-report-toolbar,
        .report-tab-strip,
        .sales-summary-board,
        .sales-report-panel {
            border: 1px solid #d8e3dc;
            border-radius: 18px;
            background: #fff;
            box-shadow: 0 16px 36px rgba(15, 23, 42, .08);
        }

        .sales-report-hero {
            display: flex;
            align-items: center;
            justify-content: space-between;
            gap: 18px;
            padding: 22px;
            color: #fff;
            background:
                radial-gradient(circle at 92% 18%, rgba(255, 255, 255, .14), transparent 30%),
                linear-gradient(135deg, #09233f, #0f766e);
        }

        .reconciliation-status {
            display: inline-flex;
            align-items: center;
            min-height: 26px;
            padding: 4px 9px;
            border-radius: 999px;
            white-space: nowrap;
            font-size: 11px;
            font-weight: 950;
            text-transform: uppercase;
        }

        .reconciliation-status.matched { color: #065f46; background: #d1fae5; }
        .reconciliation-status.open { color: #075985; background: #e0f2fe; }
        .reconciliation-status.review { color: #b91c1c; background: #fee2e2; }
        .reconciliation-status.pending { color: #92400e; background: #fef3c7; }
        .reconciliation-ok { color: #047857; }
        .reconciliation-alert { color: #dc2626; }

        .compact-trend-panel { overflow: hidden; }
        .compact-trend-head { padding: 11px 14px !important; }
        .compact-trend-head h2 { font-size: 18px; }
        .compact-trend-head small { color: #64748b; font-weight: 750; }
        .compact-trend-actions { display: flex; align-items: center; gap: 8px; }
        .trend-detail-toggle {
            min-height: 34px;
            display: inline-flex;
            align-items: center;
            gap: 5px;
            padding: 0 12px;
            border: 1px solid #0f766e;
            border-radius: 999px;
            color: #0f766e;
            background: #fff;
            font-weight: 900;
            cursor: pointer;
        }
        .trend-detail-toggle .material-icons { font-size: 17px; }
        .compact-trend-summary {
            display: grid;
            grid-template-columns: repeat(4, minmax(0, 1fr));
            border-top: 1px solid #e2e8f0;
            border-bottom: 1px solid #e2e8f0;
            background: #f8fafc;
        }
        .compact-trend-summary > div { padding: 9px 14px; border-right: 1px solid #e2e8f0; }
        .compact-trend-summary > div:last-child { border-right: 0; }
        .compact-trend-summary small,
        .compact-trend-summary strong { display: block; }
        .compact-trend-summary small { color: #64748b; font-size: 10px; font-weight: 900; text-transform: uppercase; }
        .compact-trend-summary strong { margin-top: 2px; color: #0f172a; font-size: 16px; font-weight: 950; }
        .compact-trend-chart {
            min-height: 92px;
            display: flex;
            align-items: flex-end;
            gap: 8px;
            padding: 10px 14px 8px;
        }
        .trend-bar-column { min-width: 30px; flex: 1; text-align: center; }
        .trend-bar-track { height: 54px; display: flex; align-items: flex-end; border-radius: 7px; background: #eef7f4; overflow: hidden; }
        .trend-bar-track i { width: 100%; display: block; border-radius: 7px 7px 3px 3px; background: linear-gradient(180deg, #14b8a6, #047857); }
        .trend-bar-column small { display: block; margin-top: 4px; color: #64748b; font-size: 9px; font-weight: 850; }
        .compact-trend-empty { margin: auto; color: #64748b; font-weight: 800; }
        .trend-detail-table { border-top: 1px solid #d8e3dc; }

        @media (max-width: 800px) {
            .compact-trend-summary { grid-template-columns: repeat(2, minmax(0, 1fr)); }
            .compact-trend-head { align-items: flex-start !important; }
            .compact-trend-actions { flex-wrap: wrap; justify-content: flex-end; }
        }

        .sales-report-hero > div > span,
        .sales-report-hero-total small,
        .sales-panel-head span,
        .sales-summary-board span,
        .sales-summary-board small {
            color: #64748b;
            font-size: 11px;
            font-weight: 950;
            text-transform: uppercase;
        }

        .sales-report-hero > div > span,
        .sales-report-hero-total small,
        .sales-report-hero-total em {
            color: #d9fff0;
        }

        .sales-report-hero h1 {
            margin: 4px 0;
            font-size: 30px;
            font-weight: 950;
        }

        .sales-report-hero p {
            margin: 0;
            color: #e7fff4;
            font-weight: 750;
        }

        .sales-hero-tags {
            display: flex;
            flex-wrap: wrap;
            gap: 8px;
            margin-top: 14px;
        }

        .sales-hero-tags small {
            min-height: 32px;
            display: inline-flex;
            align-items: center;
            gap: 6px;
            padding: 0 10px;
            border: 1px solid rgba(255, 255, 255, .22);
            border-radius: 999px;
            color: #e7fff4;
            background: rgba(255, 255, 255, .1);
            font-weight: 900;
        }

        .sales-hero-tags .material-icons {
            font-size: 18px;
        }

        .sales-report-hero-total {
            min-width: 240px;
            padding: 16px;
            border-radius: 16px;
            background: rgba(255, 255, 255, .12);
            border: 1px solid rgba(255, 255, 255, .2);
            text-align: right;
        }

        .sales-report-hero-total strong {
            display: block;
            font-size: 34px;
            font-weight: 950;
        }

        .sales-report-toolbar,
        .sales-filters,
        .sales-periods {
            display: flex;
            align-items: center;
            gap: 10px;
            flex-wrap: wrap;
        }

        .sales-report-toolbar {
            justify-content: space-between;
            padding: 10px;
        }

        .sales-periods button {
            min-height: 42px;
            padding: 0 16px;
            border: 1px solid #cbd5e1;
            border-radius: 999px;
            color: #334155;
            background: #fff;
            font-weight: 950;
            cursor: pointer;
        }

        .sales-periods button.active {
            border-color: #0f766e;
            color: #fff;
            background: #0f766e;
            box-shadow: 0 10px 24px rgba(15, 118, 110, .24);
        }

        .sales-summary-board {
            display: grid;
            grid-template-columns: 1.4fr repeat(6, minmax(0, 1fr));
            gap: 0;
            padding: 0;
            overflow: hidden;
            background: #fff;
        }

        .sales-summary-board > div {
            min-height: 96px;
            padding: 16px;
            border: 0;
            border-left: 1px solid #e2e8f0;
            border-radius: 0;
            background: #fff;
        }

        .sales-summary-board > div:first-child {
            border-left: 0;
        }

        .sales-summary-board strong {
            display: block;
            margin: 4px 0;
            color: #0f172a;
            font-size: 21px;
            font-weight: 950;
        }

        .sales-summary-main {
            color: #fff;
            background: linear-gradient(135deg, #0b3f22, #0f766e) !important;
        }

        .sales-summary-main strong {
            color: #fff;
            font-size: 28px;
        }

        .sales-summary-main span,
        .sales-summary-main small {
            color: #d9fff0;
        }

        .sales-report-layout {
            display: grid;
            grid-template-columns: minmax(0, 1.35fr) minmax(340px, .65fr);
            gap: 14px;
        }

        .sales-report-layout.tabbed {
            grid-template-columns: 1fr;
        }

        .report-tab-strip {
            display: grid;
            grid-template-columns: repeat(4, minmax(0, 1fr));
            gap: 8px;
            padding: 8px;
            background:
                linear-gradient(135deg, rgba(240, 253, 250, .72), rgba(255, 255, 255, .96));
        }

        .report-tab-strip button {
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
            box-shadow: none;
        }

        .report-tab-strip button .material-icons {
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

        .report-tab-strip button strong,
        .report-tab-strip button small {
            display: block;
        }

        .report-tab-strip button strong {
            grid-column: 2;
            grid-row: 1;
            font-size: 14px;
            font-weight: 950;
            line-height: 1.15;
            white-space: normal;
        }

        .report-tab-strip button small {
            grid-column: 2;
            grid-row: 2;
            margin-top: 3px;
            color: #64748b;
            font-size: 11px;
            font-weight: 850;
            line-height: 1.2;
            white-space: normal;
        }

        .report-tab-strip button.active {
            border-color: #0f766e;
            color: #fff;
            background: linear-gradient(135deg, #0b5f45, #0f766e);
            box-shadow: 0 14px 26px rgba(15, 118, 110, .2);
        }

        .report-tab-strip button.active .material-icons {
            color: #0f766e;
            background: #d9fff0;
        }

        .report-tab-strip button.active small {
            color: #d9fff0;
        }

        .sales-report-panel {
            padding: 14px;
            min-width: 0;
        }

        .sales-list-panel {
            background:
                linear-gradient(180deg, rgba(240, 253, 250, .7), rgba(255, 255, 255, .96) 120px),
                #fff;
            overflow: hidden;
        }

        .sales-report-panel.top-items,
        .sales-report-panel.daily {
            grid-row: span 2;
        }

        .sales-panel-head {
            display: flex;
            align-items: center;
            justify-content: space-between;
            gap: 12px;
            margin-bottom: 12px;
        }

        .sales-panel-head h2 {
            margin: 2px 0 0;
            color: #0f172a;
            font-size: 21px;
            font-weight: 950;
        }

        .sales-panel-head > strong {
            color: #0f766e;
            font-size: 20px;
            font-weight: 950;
            white-space: nowrap;
        }

        .sales-panel-pill {
            min-height: 38px;
            display: inline-flex;
            align-items: center;
            justify-content: center;
            padding: 0 14px;
            border-radius: 999px;
            color: #fff !important;
            background: linear-gradient(135deg, #0f766e, #0b5f45);
            box-shadow: 0 10px 22px rgba(15, 118, 110, .2);
        }

        .sales-branded-table {
            border: 1px solid #d9ebe6;
            border-radius: 14px;
            overflow: hidden;
            background: rgba(255, 255, 255, .9);
        }

        .sales-branded-table .mud-table-head {
            background: #f1faf7;
        }

        .sales-branded-table .mud-table-head .mud-table-cell {
            border-bottom: 1px solid #cfe5dd;
            color: #475569;
            font-size: 12px;
            font-weight: 950;
            text-transform: uppercase;
            letter-spacing: .04em;
        }

        .sales-branded-table .mud-table-body .mud-table-row {
            transition: background .16s ease, transform .16s ease;
        }

        .sales-branded-table .mud-table-body .mud-table-row:hover {
            background: #f6fffc;
        }

        .sales-branded-table .mud-table-cell {
            border-bottom: 1px solid #e4eee9;
            color: #0f172a;
            font-size: 14px;
            vertical-align: middle;
        }

        .sales-branded-table .mud-table-pagination-toolbar {
            min-height: 54px;
            border-top: 1px solid #d9ebe6;
            background: #fbfefd;
        }

        .sales-item-cell {
            display: flex;
            align-items: center;
            gap: 12px;
            min-width: 220px;
        }

        .sales-item-cell strong,
        .sales-item-cell small {
            display: block;
        }

        .sales-item-cell strong {
            font-size: 15px;
            font-weight: 950;
        }

        .sales-item-cell small {
            margin-top: 2px;
            color: #64748b;
            font-weight: 800;
        }

        .sales-item-rank,
        .metric-chip {
            display: inline-flex;
            align-items: center;
            justify-content: center;
            min-width: 32px;
            height: 32px;
            padding: 0 8px;
            border-radius: 10px;
            color: #0f766e;
            background: #dcf8ef;
            font-weight: 950;
        }

        .metric-chip {
            min-width: 38px;
            border: 1px solid #bde8db;
            background: #f0fdfa;
        }

        .sales-coupon-cell {
            display: flex;
            align-items: center;
            gap: 12px;
            min-width: 220px;
        }

        .sales-coupon-cell strong,
        .sales-coupon-cell small {
            display: block;
        }

        .sales-coupon-cell strong {
            color: #0f172a;
            font-size: 15px;
            font-weight: 950;
        }

        .sales-coupon-cell small {
            margin-top: 2px;
            color: #64748b;
            font-weight: 850;
        }

        .coupon-table {
            margin-top: 10px;
        }

        .sales-payment-list,
        .sales-tax-list,
        .sales-coupon-list {
            display: grid;
            gap: 8px;
        }

        .sales-mini-row,
        .sales-discount-grid > div {
            padding: 10px 12px;
            border: 1px solid #dbe8e2;
            border-radius: 13px;
            background:
                linear-gradient(135deg, rgba(240, 253, 250, .78), rgba(255, 255, 255, .96));
            box-shadow: 0 10px 22px rgba(15, 23, 42, .04);
        }

        .sales-mini-row {
            display: grid;
            grid-template-columns: 34px minmax(0, 1fr) auto;
            align-items: center;
            gap: 10px;
            min-height: 62px;
        }

        .sales-tax-list .sales-mini-row,
        .sales-coupon-list .sales-mini-row {
            grid-template-columns: 34px minmax(0, 1fr);
        }

        .sales-mini-icon {
            width: 34px;
            height: 34px;
            display: inline-flex;
            align-items: center;
            justify-content: center;
            border-radius: 10px;
            color: #0f766e;
            background: #e0f7ef;
            font-size: 18px;
        }

        .sales-mini-main {
            min-width: 0;
        }

        .sales-mini-row em {
            color: #0f766e;
            font-size: 13px;
            font-style: normal;
            font-weight: 950;
            white-space: nowrap;
        }

        .coupon-row {
            background:
                linear-gradient(135deg, rgba(239, 246, 255, .8), rgba(255, 255, 255, .96));
        }

        .sales-payment-list span,
        .sales-tax-list span,
        .sales-coupon-list span,
        .sales-payment-list small,
        .sales-tax-list small,
        .sales-coupon-list small,
        .sales-discount-grid span {
            display: block;
            color: #64748b;
            font-size: 11px;
            font-weight: 900;
        }

        .sales-payment-list strong,
        .sales-tax-list strong,
        .sales-coupon-list strong,
        .sales-discount-grid strong {
            display: block;
            margin: 2px 0;
            color: #0f172a;
            font-size: 17px;
            font-weight: 950;
        }

        .sales-discount-grid > div {
            min-height: 74px;
        }

        .sales-discount-grid {
            display: grid;
            grid-template-columns: repeat(3, minmax(0, 1fr));
            gap: 8px;
            margin-bottom: 10px;
        }

        .empty-row {
            padding: 18px;
            border: 1px dashed #bde8db;
            border-radius: 14px;
            background: #f8fffd;
            color: #64748b;
            font-weight: 800;
            text-align: center;
        }

        .report-tab-strip button {
            position: relative;
            grid-template-columns: 38px minmax(0, 1fr) auto;
            grid-template-rows: auto;
        }

        .report-tab-strip button > span:not(.material-icons) {
            min-width: 0;
        }

        .report-tab-strip button em {
            justify-self: end;
            align-self: start;
            min-width: max-content;
            border-radius: 999px;
            padding: 4px 8px;
            font-size: 11px;
            font-style: normal;
            font-weight: 950;
            line-height: 1;
            color: #0f766e;
            background: #dcf8ef;
            border: 1px solid #bde8db;
        }

        body.pos-dark-theme .sales-report-page,
        .dark-theme .sales-report-page {
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .sales-report-toolbar,
        body.pos-dark-theme .report-tab-strip,
        body.pos-dark-theme .sales-summary-board,
        body.pos-dark-theme .sales-report-panel,
        .dark-theme .sales-report-toolbar,
        .dark-theme .report-tab-strip,
        .dark-theme .sales-summary-board,
        .dark-theme .sales-report-panel {
            background: var(--mud-palette-surface);
            border-color: var(--mud-palette-lines-default);
            color: var(--mud-palette-text-primary);
            box-shadow: 0 16px 36px rgba(0, 0, 0, .18);
        }

        body.pos-dark-theme .sales-report-toolbar,
        .dark-theme .sales-report-toolbar {
            background: color-mix(in srgb, var(--mud-palette-surface) 90%, #0f766e 10%);
        }

        body.pos-dark-theme .sales-periods button,
        .dark-theme .sales-periods button {
            background: color-mix(in srgb, var(--mud-palette-surface) 94%, var(--mud-palette-primary) 6%);
            border-color: var(--mud-palette-lines-default);
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .sales-periods button.active,
        .dark-theme .sales-periods button.active {
            background: linear-gradient(135deg, #087f5b, #0f766e);
            border-color: color-mix(in srgb, var(--mud-palette-primary) 60%, var(--mud-palette-lines-default));
            color: #ffffff;
        }

        body.pos-dark-theme .sales-report-toolbar input,
        body.pos-dark-theme .sales-report-toolbar .mud-input,
        body.pos-dark-theme .sales-report-toolbar .mud-input-root,
        body.pos-dark-theme .sales-report-toolbar .mud-select,
        .dark-theme .sales-report-toolbar input,
        .dark-theme .sales-report-toolbar .mud-input,
        .dark-theme .sales-report-toolbar .mud-input-root,
        .dark-theme .sales-report-toolbar .mud-select {
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .sales-report-toolbar .mud-input-label,
        body.pos-dark-theme .sales-report-toolbar .mud-input-adornment,
        .dark-theme .sales-report-toolbar .mud-input-label,
        .dark-theme .sales-report-toolbar .mud-input-adornment {
            color: var(--mud-palette-text-secondary);
        }

        body.pos-dark-theme .sales-report-toolbar fieldset,
        body.pos-dark-theme .sales-report-toolbar .mud-input-outlined-border,
        .dark-theme .sales-report-toolbar fieldset,
        .dark-theme .sales-report-toolbar .mud-input-outlined-border {
            border-color: var(--mud-palette-lines-default);
        }

        body.pos-dark-theme .sales-summary-board,
        .dark-theme .sales-summary-board {
            background: var(--mud-palette-surface);
        }

        body.pos-dark-theme .sales-summary-board > div,
        .dark-theme .sales-summary-board > div {
            background: color-mix(in srgb, var(--mud-palette-surface) 94%, var(--mud-palette-primary) 6%);
            border-left-color: var(--mud-palette-lines-default);
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .sales-summary-board strong,
        .dark-theme .sales-summary-board strong {
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .sales-summary-board span,
        body.pos-dark-theme .sales-summary-board small,
        .dark-theme .sales-summary-board span,
        .dark-theme .sales-summary-board small {
            color: var(--mud-palette-text-secondary);
        }

        body.pos-dark-theme .sales-summary-main,
        .dark-theme .sales-summary-main {
            background: linear-gradient(135deg, #065f46, #0f766e) !important;
        }

        body.pos-dark-theme .sales-summary-main *,
        .dark-theme .sales-summary-main * {
            color: #ffffff !important;
        }

        body.pos-dark-theme .report-tab-strip,
        .dark-theme .report-tab-strip {
            background: color-mix(in srgb, var(--mud-palette-surface) 88%, #0f766e 12%);
        }

        body.pos-dark-theme .report-tab-strip button,
        .dark-theme .report-tab-strip button {
            background: color-mix(in srgb, var(--mud-palette-surface) 90%, var(--mud-palette-primary) 10%);
            border-color: var(--mud-palette-lines-default);
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .report-tab-strip button .material-icons,
        .dark-theme .report-tab-strip button .material-icons {
            background: color-mix(in srgb, var(--mud-palette-primary) 16%, var(--mud-palette-surface));
            border: 1px solid color-mix(in srgb, var(--mud-palette-primary) 32%, var(--mud-palette-lines-default));
            border-radius: 999px;
            color: var(--mud-palette-primary);
        }

        body.pos-dark-theme .report-tab-strip button strong,
        .dark-theme .report-tab-strip button strong {
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .report-tab-strip button small,
        .dark-theme .report-tab-strip button small {
            color: var(--mud-palette-text-secondary);
        }

        body.pos-dark-theme .report-tab-strip button em,
        .dark-theme .report-tab-strip button em {
            background: color-mix(in srgb, var(--mud-palette-primary) 20%, var(--mud-palette-surface));
            border-color: color-mix(in srgb, var(--mud-palette-primary) 32%, var(--mud-palette-lines-default));
            color: var(--mud-palette-primary);
        }

        body.pos-dark-theme .report-tab-strip button.active,
        .dark-theme .report-tab-strip button.active {
            background: linear-gradient(135deg, #087f5b, #0f766e);
            border-color: color-mix(in srgb, var(--mud-palette-primary) 60%, var(--mud-palette-lines-default));
            color: #ffffff;
        }

        body.pos-dark-theme .report-tab-strip button.active strong,
        body.pos-dark-theme .report-tab-strip button.active small,
        body.pos-dark-theme .report-tab-strip button.active em,
        .dark-theme .report-tab-strip button.active strong,
        .dark-theme .report-tab-strip button.active small,
        .dark-theme .report-tab-strip button.active em {
            color: #ffffff;
        }

        body.pos-dark-theme .report-tab-strip button.active .material-icons,
        .dark-theme .report-tab-strip button.active .material-icons {
            background: rgba(255, 255, 255, .16);
            border-color: rgba(255, 255, 255, .32);
            color: #ffffff;
        }

        body.pos-dark-theme .report-tab-strip button.active em,
        .dark-theme .report-tab-strip button.active em {
            background: rgba(255, 255, 255, .18);
            border-color: rgba(255, 255, 255, .32);
        }

        body.pos-dark-theme .sales-list-panel,
        .dark-theme .sales-list-panel {
            background: linear-gradient(180deg, color-mix(in srgb, var(--mud-palette-surface) 84%, #0f766e 16%), var(--mud-palette-surface) 130px);
        }

        body.pos-dark-theme .sales-panel-head h2,
        body.pos-dark-theme .sales-payment-list strong,
        body.pos-dark-theme .sales-tax-list strong,
        body.pos-dark-theme .sales-coupon-list strong,
        body.pos-dark-theme .sales-discount-grid strong,
        body.pos-dark-theme .sales-item-cell strong,
        body.pos-dark-theme .sales-coupon-cell strong,
        .dark-theme .sales-panel-head h2,
        .dark-theme .sales-payment-list strong,
        .dark-theme .sales-tax-list strong,
        .dark-theme .sales-coupon-list strong,
        .dark-theme .sales-discount-grid strong,
        .dark-theme .sales-item-cell strong,
        .dark-theme .sales-coupon-cell strong {
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .sales-panel-head span,
        body.pos-dark-theme .sales-item-cell small,
        body.pos-dark-theme .sales-coupon-cell small,
        body.pos-dark-theme .sales-payment-list span,
        body.pos-dark-theme .sales-tax-list span,
        body.pos-dark-theme .sales-coupon-list span,
        body.pos-dark-theme .sales-payment-list small,
        body.pos-dark-theme .sales-tax-list small,
        body.pos-dark-theme .sales-coupon-list small,
        body.pos-dark-theme .sales-discount-grid span,
        .dark-theme .sales-panel-head span,
        .dark-theme .sales-item-cell small,
        .dark-theme .sales-coupon-cell small,
        .dark-theme .sales-payment-list span,
        .dark-theme .sales-tax-list span,
        .dark-theme .sales-coupon-list span,
        .dark-theme .sales-payment-list small,
        .dark-theme .sales-tax-list small,
        .dark-theme .sales-coupon-list small,
        .dark-theme .sales-discount-grid span {
            color: var(--mud-palette-text-secondary);
        }

        body.pos-dark-theme .sales-mini-row,
        body.pos-dark-theme .sales-discount-grid > div,
        body.pos-dark-theme .empty-row,
        .dark-theme .sales-mini-row,
        .dark-theme .sales-discount-grid > div,
        .dark-theme .empty-row {
            background: color-mix(in srgb, var(--mud-palette-surface) 90%, var(--mud-palette-primary) 10%);
            border-color: var(--mud-palette-lines-default);
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .sales-mini-icon,
        body.pos-dark-theme .sales-item-rank,
        body.pos-dark-theme .metric-chip,
        .dark-theme .sales-mini-icon,
        .dark-theme .sales-item-rank,
        .dark-theme .metric-chip {
            background: color-mix(in srgb, var(--mud-palette-primary) 18%, var(--mud-palette-surface));
            border-color: color-mix(in srgb, var(--mud-palette-primary) 32%, var(--mud-palette-lines-default));
            color: var(--mud-palette-primary);
        }

        body.pos-dark-theme .sales-branded-table,
        body.pos-dark-theme .sales-branded-table .mud-table,
        body.pos-dark-theme .sales-branded-table .mud-table-container,
        .dark-theme .sales-branded-table,
        .dark-theme .sales-branded-table .mud-table,
        .dark-theme .sales-branded-table .mud-table-container {
            background: var(--mud-palette-surface);
            border-color: var(--mud-palette-lines-default);
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .sales-branded-table .mud-table-head,
        .dark-theme .sales-branded-table .mud-table-head {
            background: color-mix(in srgb, var(--mud-palette-surface) 88%, var(--mud-palette-primary) 12%);
        }

        body.pos-dark-theme .sales-branded-table .mud-table-head .mud-table-cell,
        .dark-theme .sales-branded-table .mud-table-head .mud-table-cell {
            border-bottom-color: var(--mud-palette-lines-default);
            color: var(--mud-palette-text-secondary);
        }

        body.pos-dark-theme .sales-branded-table .mud-table-cell,
        .dark-theme .sales-branded-table .mud-table-cell {
            border-bottom-color: var(--mud-palette-lines-default);
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .sales-branded-table .mud-table-body .mud-table-row:hover,
        .dark-theme .sales-branded-table .mud-table-body .mud-table-row:hover {
            background: color-mix(in srgb, var(--mud-palette-surface) 84%, var(--mud-palette-primary) 16%);
        }

        body.pos-dark-theme .sales-branded-table .mud-table-pagination-toolbar,
        body.pos-dark-theme .sales-branded-table .mud-table-pagination,
        .dark-theme .sales-branded-table .mud-table-pagination-toolbar,
        .dark-theme .sales-branded-table .mud-table-pagination {
            background: color-mix(in srgb, var(--mud-palette-surface) 90%, var(--mud-palette-primary) 10%);
            border-top-color: var(--mud-palette-lines-default);
            color: var(--mud-palette-text-primary);
        }

        body.pos-dark-theme .sales-branded-table .mud-table-pagination-toolbar *,
        body.pos-dark-theme .sales-branded-table .mud-table-pagination *,
        .dark-theme .sales-branded-table .mud-table-pagination-toolbar *,
        .dark-theme .sales-branded-table .mud-table-pagination * {
            color: var(--mud-palette-text-primary);
        }

        @media (max-width: 1180px) {
            .sales-summary-board,
            .sales-report-layout,
            .report-tab-strip {
                grid-template-columns: 1fr 1fr;
            }

            .sales-summary-main,
            .sales-report-panel.top-items,
            .sales-report-panel.daily {
                grid-column: 1 / -1;
            }
        }

        @media (max-width: 760px) {
            .sales-report-page {
                padding: 8px;
            }

            .sales-report-hero,
            .sales-report-toolbar,
            .sales-panel-head {
                flex-direction: column;
                align-items: stretch;
            }

            .sales-report-hero-total {
                min-width: 0;
                text-align: left;
            }

            .sales-summary-board,
            .sales-report-layout,
            .sales-discount-grid,
            .report-tab-strip {
                grid-template-columns: 1fr;
            }

            .sales-mini-row {
                grid-template-columns: 38px minmax(0, 1fr);
            }

            .sales-mini-row em {
                grid-column: 2;
            }

            .sales-branded-table .mud-table-cell {
                font-size: 13px;
            }

            .sales-item-cell {
                min-width: 180px;
            }
        }
    </style>
    """;
}
