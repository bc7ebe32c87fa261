/*
 * Renders a cross-workspace register of subscription payments: filter controls, collection totals,
 * per-plan and per-month bars, a paged payment table, a receipt-delivery panel for one payment,
 * and the state of email and SMS notification setup. On first load, the date range is set to the
 * current India-time month, the client and plan lists are fetched, and Load runs. Filter controls
 * write into _filter as the user edits, but Load sends a JSON copy and keeps that copy in _applied
 * only when the request succeeds. Paging and CSV export start from _applied, so unapplied edits
 * never reach them. _busy disables the action buttons during API calls, and the download script
 * module is imported once, cached, and released on disposal.
 */
using System.Globalization;
using System.Text.Json;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components.Pages;

/// <summary>
/// The multi-tenant business's account for all its client workspaces.
/// </summary>
[Authorize(Roles = "SuperAdmin")]
[Layout(typeof(Layout.PosMainLayout))]
[Route("/platform-billing")]
public class PlatformBillingPage : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Valueless attribute added to each element this page renders, matching the same attribute
    /// written inside the literal markup blocks; styles that select on it only reach elements that
    /// carry it, so every Open call below is followed by adding it.
    /// </summary>
    private const string Scope = "b-oo1jn4wivc";

    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private OwnerAdminApiClient Owner { get; set; } = null!;
    [Inject] private SubscriptionBillingApiClient Billing { get; set; } = null!;
    /// <summary>
    /// Live form state that the controls edit directly; nothing is sent to the server until Apply,
    /// Reset or Page runs Load.
    /// </summary>
    private PlatformBillingFilter _filter = new();
    /// <summary>
    /// Null until a load succeeds, and set back to null when a load fails; totals, ledger and
    /// delivery panel are rendered only while it is set.
    /// </summary>
    private PlatformBillingOverview? _result;
    private List<ClientTenantDto> _clients = [];
    private List<SubscriptionPlanDto> _plans = [];
    private List<PaymentNotificationDto> _notices = [];
    /// <summary>
    /// Copy of the last filter whose load succeeded. A failed load leaves it unchanged, so
    /// Previous/Next and export keep working from the last good view.
    /// </summary>
    private PlatformBillingFilter? _applied;
    /// <summary>
    /// An empty string means no alert; BuildRenderTree compares against "" rather than null.
    /// </summary>
    private string _error = "";
    /// <summary>
    /// Offered as the Status filter choices, shown and sent as the same text.
    /// </summary>
    private static readonly string[] _statuses = ["Activated", "ReviewRequired", "Refunded", "Ready", "Creating", "CreationUnknown", "Cancelled"];
    private static readonly string[] _currencies = [
        "INR", "USD", "EUR", "GBP", "AED", "SAR", "QAR", "KWD", "BHD", "OMR", "SGD", "AUD",
        "CAD", "JPY", "CNY", "MYR"
    ];
    private PaymentNotificationReadiness? _readiness;
    /// <summary>
    /// Object shown by the client autocomplete; kept apart from _filter.ClientTenantId because the
    /// component needs the whole record while the filter holds only its Id.
    /// </summary>
    private ClientTenantDto? _client;
    /// <summary>
    /// Payment whose delivery panel is open; null hides the panel.
    /// </summary>
    private PlatformBillingPayment? _noticePayment;
    /// <summary>
    /// True while an API call is running. Blazor re-renders at a handler's first await, so the
    /// buttons rendered with this flag appear disabled for the rest of the call.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Script module used for file downloads; null until the first download, then reused.
    /// </summary>
    private IJSObjectReference? _module;

    /// <summary>
    /// Fixed order: title, hero, filters, error alert, then totals, ledger and the delivery panel
    /// only when a result exists, then readiness (independent of the result) and the closing note.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Business account | GaldaNo")));
        builder.CloseComponent();
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "platform-billing");
        builder.AddAttribute(5, Scope);
        // Literal markup block; its elements carry the scope attribute inline because they don't
        // pass through AddAttribute.
        builder.AddMarkupContent(6, "<header class=\"account-hero\" b-oo1jn4wivc><div b-oo1jn4wivc><span b-oo1jn4wivc>GALDANO · BUSINESS ACCOUNT</span><h1 b-oo1jn4wivc>A clear view of your collections</h1><p b-oo1jn4wivc>Client payments, subscription sales and receipt delivery in one place.</p></div><a href=\"/subscription\" b-oo1jn4wivc>Manage plans →</a></header>");
        RenderFilters(builder);
        if (_error != "")
        {
            builder.OpenElement(10, "p");
            builder.AddAttribute(11, "class", "account-error");
            builder.AddAttribute(12, "role", "alert");
            builder.AddAttribute(13, Scope);
            builder.AddContent(14, _error);
            builder.CloseElement();
        }
        if (_result is not null)
        {
            RenderTotals(builder, _result);
            RenderLedger(builder, _result);
            if (_noticePayment is not null) RenderDelivery(builder, _noticePayment);
        }
        if (_readiness is not null) RenderReadiness(builder, _readiness);
        builder.AddMarkupContent(990, "<p class=\"account-note\" b-oo1jn4wivc>This account shows GaldaNo subscription collections. Net collected is before gateway fees and bank settlement adjustments. Invoiced sales are before credit notes and are not a profit or revenue-recognition report. Client shop sales and balances remain in their own accounts.</p>");
        builder.CloseElement();
    }

    private void RenderFilters(RenderTreeBuilder builder)
    {
        builder.OpenElement(100, "section");
        builder.AddAttribute(101, "class", "account-filters");
        builder.AddAttribute(102, "aria-label", "Payment filters");
        builder.AddAttribute(103, Scope);
        // Each DateInput uses eight sequence numbers (110–117, 120–127), so blocks are spaced ten
        // apart to avoid overlap.
        DateInput(builder, 110, "Recorded from · India time", _filter.From, value => _filter.From = value);
        DateInput(builder, 120, "Through", _filter.To, value => _filter.To = value);

        builder.OpenElement(130, "label");
        builder.AddAttribute(131, Scope);
        builder.AddContent(132, "Payment mode");
        builder.OpenElement(133, "select");
        // The select's values are "True" and "False": the mode is written as that text and parsed
        // back from it, so the binding round-trips.
        builder.AddAttribute(134, "value", _filter.TestMode.ToString());
        builder.AddAttribute(135, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => _filter.TestMode = bool.Parse(value), _filter.TestMode.ToString()));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(136, Scope);
        builder.OpenElement(137, "option");
        builder.AddAttribute(138, "value", "True");
        builder.AddAttribute(139, Scope);
        builder.AddContent(140, "Test payments");
        builder.CloseElement();
        builder.OpenElement(141, "option");
        builder.AddAttribute(142, "value", "False");
        builder.AddAttribute(143, Scope);
        builder.AddContent(144, "Live payments");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Passing null for the "all" label leaves the currency select without an empty option, so
        // the user can't clear the currency from here.
        Choice(builder, 150, "Currency", _filter.Currency, value => _filter.Currency = value, null,
            _currencies.Select(c => (c, c)));

        builder.OpenElement(170, "div");
        builder.AddAttribute(171, "class", "account-client");
        builder.AddAttribute(172, Scope);
        builder.OpenComponent<MudAutocomplete<ClientTenantDto>>(173);
        builder.AddComponentParameter(174, "Label", "Client / workspace");
        builder.AddComponentParameter(175, "Value", _client);
        // Picking or clearing a client only updates _client and the filter's client id; the table
        // changes on the next Apply.
        builder.AddComponentParameter(176, "ValueChanged", EventCallback.Factory.Create<ClientTenantDto>(this, SelectClient));
        // Search runs locally over the client list fetched at start-up, not against the server.
        builder.AddComponentParameter(177, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ClientTenantDto>>>(SearchClients));
        // Clearable lets the value become null, so the display function must handle null and
        // returns an empty string.
        builder.AddComponentParameter(178, "ToStringFunc", new Func<ClientTenantDto, string>(c => c == null ? "" : c.Name + " · " + c.Code));
        builder.AddComponentParameter(179, "Clearable", true);
        builder.AddComponentParameter(180, "Dense", true);
        builder.AddComponentParameter(181, "Variant", Variant.Outlined);
        builder.CloseComponent();
        builder.CloseElement();

        // Choice consumes sequence numbers seq through seq+14, which is why the calls sit 20 apart
        // (190, 210, 230).
        Choice(builder, 190, "Status", _filter.Status, value => _filter.Status = value, "All statuses",
            _statuses.Select(s => (s, s)));
        Choice(builder, 210, "Plan", _filter.PlanCode, value => _filter.PlanCode = value, "All plans",
            _plans.Select(p => (p.Code, p.Name)));
        Choice(builder, 230, "Billing cycle", _filter.BillingCycle, value => _filter.BillingCycle = value, "All cycles",
            SubscriptionBillingCycles.Commercial.Select(m => (m, m)));
        // An emptied number field binds back as null, which leaves that bound unset in the filter.
        AmountInput(builder, 250, "Minimum order amount", _filter.MinAmount, value => _filter.MinAmount = value);
        AmountInput(builder, 260, "Maximum order amount", _filter.MaxAmount, value => _filter.MaxAmount = value);

        builder.OpenElement(270, "label");
        builder.AddAttribute(271, "class", "account-search");
        builder.AddAttribute(272, Scope);
        builder.AddContent(273, "Find a payment");
        builder.OpenElement(274, "input");
        builder.AddAttribute(275, "maxlength", "120");
        builder.AddAttribute(276, "placeholder", "Client, invoice, payment or order reference");
        builder.AddAttribute(277, "value", BindConverter.FormatValue(_filter.Search));
        builder.AddAttribute(278, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => _filter.Search = value, _filter.Search));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(279, Scope);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(280, "div");
        builder.AddAttribute(281, "class", "filter-actions");
        builder.AddAttribute(282, Scope);
        // Apply resets to page 1 and reloads; Reset also rebuilds the filter and default dates
        // before applying.
        Button(builder, 283, "Apply filters", _busy, Apply, "primary");
        Button(builder, 290, "Reset", _busy, Reset);
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderTotals(RenderTreeBuilder builder, PlatformBillingOverview result)
    {
        builder.OpenElement(400, "div");
        builder.AddAttribute(401, "class", "account-context");
        builder.AddAttribute(402, Scope);
        // Mode and currency come from the loaded result, not the pending form, so the badge
        // describes the figures actually shown.
        Text(builder, 403, "span", result.TestMode ? "TEST MODE · No real collections" : "LIVE PAYMENTS", "mode-badge");
        Text(builder, 408, "span", "Amounts in " + result.Currency + " · Recorded dates use India time");
        builder.CloseElement();

        builder.OpenElement(420, "section");
        builder.AddAttribute(421, "class", "account-metrics");
        builder.AddAttribute(422, "aria-label", "Collection totals");
        builder.AddAttribute(423, Scope);
        // Metric uses fifteen sequence numbers each (seq to seq+14), hence the steps of 15 from
        // 430 to 505.
        Metric(builder, 430, "GROSS CAPTURED", Money(result.GrossCaptured), result.CapturedPayments + " verified payments");
        Metric(builder, 445, "RECORDED REFUNDS", Money(result.RecordedRefunds), "Provider-verified amounts");
        Metric(builder, 460, "NET COLLECTED", Money(result.NetCollected), "Captured less recorded refunds", "metric-featured");
        Metric(builder, 475, "INVOICED SALES · BEFORE TAX", Money(result.InvoicedSubtotal), "Issued invoice value before credit notes");
        Metric(builder, 490, "INVOICED GST / TAX", Money(result.InvoicedTax), "Shown separately from sales");
        Metric(builder, 505, "PAYING CLIENTS", result.PaidClients.ToString(), "Within these filters");
        builder.CloseElement();

        // Refunds with no stored amount can't be subtracted, so the net figure is flagged as
        // incomplete rather than silently understated.
        if (result.UnknownRefunds > 0)
            Text(builder, 520, "p", result.UnknownRefunds + " historical refund(s) have no saved amount. Net collected is incomplete until those payments are reconciled against Razorpay.", "account-warning");
        if (result.ReviewPayments > 0)
            Text(builder, 525, "p", result.ReviewPayments + " captured payment(s) need subscription review. Their money is included in collections; they have not been counted as issued invoices.", "account-warning");

        // Shared meter maximum for every plan and month bar, so each bar is a fraction of gross
        // captured, not of the largest bar. Example: gross 2500 and a plan at 1000 give a 40%
        // meter. The floor of 1 keeps the range non-zero when nothing was captured.
        var max = Math.Max(1m, result.GrossCaptured);
        builder.OpenElement(530, "section");
        builder.AddAttribute(531, "class", "account-breakdowns");
        builder.AddAttribute(532, Scope);
        builder.OpenElement(533, "article");
        builder.AddAttribute(534, Scope);
        Text(builder, 535, "h2", "Collections by plan");
        // Plan and month lists are empty-checked separately, because either can be empty while the
        // other has entries.
        if (result.Plans.Count == 0) Text(builder, 540, "p", "No captured payments in this range.");
        foreach (var plan in result.Plans)
            Bar(builder, 545, plan, Money(plan.Amount) + " · " + plan.Payments + " payments", max);
        builder.CloseElement();
        builder.OpenElement(570, "article");
        builder.AddAttribute(571, Scope);
        Text(builder, 572, "h2", "Monthly collection trend");
        if (result.Months.Count == 0) Text(builder, 577, "p", "Your monthly totals will appear here.");
        foreach (var month in result.Months)
            Bar(builder, 582, month, Money(month.Amount), max);
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderLedger(RenderTreeBuilder builder, PlatformBillingOverview result)
    {
        builder.OpenElement(610, "section");
        builder.AddAttribute(611, "class", "account-ledger");
        builder.AddAttribute(612, Scope);
        builder.OpenElement(613, "header");
        builder.AddAttribute(614, Scope);
        builder.OpenElement(615, "div");
        builder.AddAttribute(616, Scope);
        Text(builder, 617, "span", "PAYMENT REGISTER");
        Text(builder, 621, "h2", "Every client. Every payment.");
        // Total is treated as the count across all pages, since the pager below divides it by
        // PageSize.
        Text(builder, 625, "p", result.Total + " matching checkout records");
        builder.CloseElement();
        // Export sends the last applied filter, so the CSV matches the table on screen even if the
        // form was edited afterwards.
        Button(builder, 630, "Download CSV ↓", _busy, Export);
        builder.CloseElement();

        builder.OpenElement(640, "div");
        builder.AddAttribute(641, "class", "account-table-wrap");
        builder.AddAttribute(642, Scope);
        builder.OpenElement(643, "table");
        builder.AddAttribute(644, Scope);
        builder.AddMarkupContent(645, "<thead b-oo1jn4wivc><tr b-oo1jn4wivc><th b-oo1jn4wivc>Client / plan</th><th b-oo1jn4wivc>Recorded</th><th b-oo1jn4wivc>Payment</th><th b-oo1jn4wivc>Captured / refund</th><th b-oo1jn4wivc>Receipt delivery</th><th b-oo1jn4wivc>Actions</th></tr></thead>");
        builder.OpenElement(646, "tbody");
        builder.AddAttribute(647, Scope);
        // The placeholder spans six columns to match the six header cells above.
        if (result.Payments.Count == 0)
            builder.AddMarkupContent(648, "<tr b-oo1jn4wivc><td colspan=\"6\" class=\"account-empty\" b-oo1jn4wivc>No payments match these filters.</td></tr>");
        foreach (var payment in result.Payments)
            RenderPayment(builder, payment);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(770, "footer");
        builder.AddAttribute(771, Scope);
        // Disabled on page 1 as well as while busy, so the page never goes below 1.
        Button(builder, 772, "← Previous", _busy || _filter.Page <= 1, () => Page(-1));
        // Page count rounds up and has a floor of 1. Example: Total 45 with PageSize 20 gives
        // ceil(2.25) = 3; Total 0 gives "Page 1 of 1".
        Text(builder, 780, "span", "Page " + _filter.Page + " of " + Math.Max(1, (int)Math.Ceiling((double)result.Total / _filter.PageSize)));
        // Next is disabled once this page reaches the end. Example: PageSize 20, Total 45: page 2
        // gives 40 < 45 (enabled), page 3 gives 60 ≥ 45 (disabled).
        Button(builder, 785, "Next →", _busy || _filter.Page * _filter.PageSize >= result.Total, () => Page(1));
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderPayment(RenderTreeBuilder builder, PlatformBillingPayment payment)
    {
        builder.OpenElement(700, "tr");
        builder.AddAttribute(701, Scope);
        builder.OpenElement(702, "td");
        builder.AddAttribute(703, Scope);
        Text(builder, 704, "strong", payment.ClientName);
        Text(builder, 708, "small", payment.ClientCode + " · " + payment.PlanName + " · " + payment.BillingCycle);
        builder.CloseElement();
        Text(builder, 712, "td", IndiaDate(payment.RecordedAt));
        builder.OpenElement(716, "td");
        builder.AddAttribute(717, Scope);
        Text(builder, 718, "span", payment.Status, "payment-state");
        Text(builder, 722, "small", payment.InvoiceNumber);
        Text(builder, 726, "small", payment.PaymentId);
        builder.CloseElement();
        builder.OpenElement(730, "td");
        builder.AddAttribute(731, Scope);
        Text(builder, 732, "strong", Money(payment.Captured));
        Text(builder, 736, "small", "Order " + Money(payment.Total));
        // A null refund amount is shown as needing reconciliation, while a recorded zero still
        // prints as money.
        Text(builder, 740, "small", "Refund: " + (payment.Refunded.HasValue ? Money(payment.Refunded.Value) : "Amount needs reconciliation"));
        builder.CloseElement();
        builder.OpenElement(744, "td");
        builder.AddAttribute(745, Scope);
        Text(builder, 746, "small", "Email · " + payment.EmailStatus);
        Text(builder, 750, "small", "SMS · " + payment.SmsStatus);
        builder.CloseElement();
        builder.OpenElement(754, "td");
        builder.AddAttribute(755, Scope);
        builder.OpenElement(756, "div");
        builder.AddAttribute(757, "class", "payment-actions");
        builder.AddAttribute(758, Scope);
        // The PDF button is offered only when the payment has an invoice number; payments without
        // one still get a delivery-history button.
        if (payment.InvoiceNumber != "")
            Button(builder, 760, "Invoice PDF", _busy, () => Invoice(payment));
        Button(builder, 766, "Delivery history", _busy, () => Notices(payment));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderDelivery(RenderTreeBuilder builder, PlatformBillingPayment payment)
    {
        builder.OpenElement(800, "section");
        builder.AddAttribute(801, "class", "account-delivery");
        builder.AddAttribute(802, Scope);
        builder.OpenElement(803, "header");
        builder.AddAttribute(804, Scope);
        builder.OpenElement(805, "div");
        builder.AddAttribute(806, Scope);
        Text(builder, 807, "span", "RECEIPT DELIVERY");
        Text(builder, 811, "h2", payment.ClientName);
        Text(builder, 815, "p", payment.InvoiceNumber);
        builder.CloseElement();
        builder.OpenElement(819, "button");
        // Closing only clears the selected payment; _notices keeps the old list, which is replaced
        // the next time Notices runs.
        builder.AddAttribute(820, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _noticePayment = null; }));
        builder.AddAttribute(821, Scope);
        builder.AddContent(822, "Close");
        builder.CloseElement();
        builder.CloseElement();
        if (_notices.Count == 0)
            Text(builder, 823, "p", "No notices were queued for this payment. Historical payments are not automatically messaged.");
        foreach (var notice in _notices)
            RenderNotice(builder, notice);
        Text(builder, 880, "p", "Accepted means the provider accepted the request. It does not confirm delivery. Uncertain sends cannot be retried here, which prevents duplicate receipts after an interruption.", "account-note");
        builder.CloseElement();
    }

    private void RenderNotice(RenderTreeBuilder builder, PaymentNotificationDto notice)
    {
        builder.OpenElement(830, "article");
        builder.AddAttribute(831, Scope);
        builder.OpenElement(832, "div");
        builder.AddAttribute(833, Scope);
        Text(builder, 834, "strong", notice.Channel + " · " + notice.Status);
        Text(builder, 838, "p", notice.Detail);
        Text(builder, 842, "small", notice.Attempts + " attempts · Updated " + IndiaDate(notice.UpdatedAt));
        if (notice.ProviderReference != "")
            Text(builder, 846, "small", "Provider reference: " + notice.ProviderReference);
        builder.OpenElement(850, "details");
        builder.AddAttribute(851, Scope);
        Text(builder, 852, "summary", "Audit history");
        // The audit history is shown as raw JSON text inside a collapsible block, without parsing.
        Text(builder, 856, "pre", notice.HistoryJson);
        builder.CloseElement();
        builder.CloseElement();
        // Retry is offered only for Failed or WaitingConfiguration notices with fewer than five
        // attempts. Example: a Failed notice with Attempts = 5 shows no button; other statuses
        // never do.
        if (notice.Status is "Failed" or "WaitingConfiguration" && notice.Attempts < 5)
            Button(builder, 860, "Retry after review", _busy, () => Retry(notice.Id));
        builder.CloseElement();
    }

    private static void RenderReadiness(RenderTreeBuilder builder, PaymentNotificationReadiness readiness)
    {
        builder.OpenElement(900, "section");
        builder.AddAttribute(901, "class", "account-setup");
        builder.AddAttribute(902, Scope);
        builder.OpenElement(903, "div");
        builder.AddAttribute(904, Scope);
        Text(builder, 905, "span", "PAYMENT NOTIFICATIONS");
        Text(builder, 909, "h2", "Branded email & SMS receipts");
        Text(builder, 913, "p", "Delivery mode: " + readiness.Mode);
        builder.CloseElement();
        builder.OpenElement(917, "div");
        builder.AddAttribute(918, Scope);
        Text(builder, 919, "strong", "Email · " + (readiness.EmailReady ? "Ready" : "Setup required"));
        Text(builder, 923, "p", readiness.EmailDetail);
        Text(builder, 927, "strong", "SMS · " + (readiness.SmsReady ? "Ready" : "Setup required"));
        Text(builder, 931, "p", readiness.SmsDetail);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Reserves four sequence numbers (seq to seq+3) whether or not a CSS class is given, so
    /// callers step by at least 4.
    /// </summary>
    private static void Text(RenderTreeBuilder builder, int seq, string element, string? content, string? css = null)
    {
        builder.OpenElement(seq, element);
        if (css is not null) builder.AddAttribute(seq + 1, "class", css);
        builder.AddAttribute(seq + 2, Scope);
        builder.AddContent(seq + 3, content);
        builder.CloseElement();
    }

    /// <summary>
    /// Uses seq to seq+5; the handler is wrapped as an EventCallback so the component re-renders
    /// after the click's task completes.
    /// </summary>
    private void Button(RenderTreeBuilder builder, int seq, string label, bool disabled, Func<Task> onClick, string? css = null)
    {
        builder.OpenElement(seq, "button");
        if (css is not null) builder.AddAttribute(seq + 1, "class", css);
        builder.AddAttribute(seq + 2, "disabled", disabled);
        builder.AddAttribute(seq + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(seq + 4, Scope);
        builder.AddContent(seq + 5, label);
        builder.CloseElement();
    }

    private void DateInput(RenderTreeBuilder builder, int seq, string label, DateOnly? value, Action<DateOnly?> set)
    {
        builder.OpenElement(seq, "label");
        builder.AddAttribute(seq + 1, Scope);
        builder.AddContent(seq + 2, label);
        builder.OpenElement(seq + 3, "input");
        builder.AddAttribute(seq + 4, "type", "date");
        // Date inputs exchange values as yyyy-MM-dd, so formatting and parsing both use that
        // pattern with the invariant culture, keeping the browser's locale out of the binding.
        builder.AddAttribute(seq + 5, "value", BindConverter.FormatValue(value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.AddAttribute(seq + 6, "onchange", EventCallback.Factory.CreateBinder(this, set, value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(seq + 7, Scope);
        builder.CloseElement();
        builder.CloseElement();
    }

    private void AmountInput(RenderTreeBuilder builder, int seq, string label, decimal? value, Action<decimal?> set)
    {
        builder.OpenElement(seq, "label");
        builder.AddAttribute(seq + 1, Scope);
        builder.AddContent(seq + 2, label);
        builder.OpenElement(seq + 3, "input");
        builder.AddAttribute(seq + 4, "type", "number");
        builder.AddAttribute(seq + 5, "min", "0");
        builder.AddAttribute(seq + 6, "step", "0.01");
        // The invariant culture matches the number input's dot decimal separator on every locale.
        builder.AddAttribute(seq + 7, "value", BindConverter.FormatValue(value, CultureInfo.InvariantCulture));
        builder.AddAttribute(seq + 8, "onchange", EventCallback.Factory.CreateBinder(this, set, value, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(seq + 9, Scope);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Options reuse the same sequence numbers on each loop pass; the optional "all" option comes
    /// first and carries an empty value attribute.
    /// </summary>
    private void Choice(RenderTreeBuilder builder, int seq, string label, string? value, Action<string?> set,
        string? allLabel, IEnumerable<(string Value, string Label)> options)
    {
        builder.OpenElement(seq, "label");
        builder.AddAttribute(seq + 1, Scope);
        builder.AddContent(seq + 2, label);
        builder.OpenElement(seq + 3, "select");
        builder.AddAttribute(seq + 4, "value", BindConverter.FormatValue(value));
        builder.AddAttribute(seq + 5, "onchange", EventCallback.Factory.CreateBinder(this, set, value));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(seq + 6, Scope);
        if (allLabel is not null)
        {
            builder.OpenElement(seq + 7, "option");
            builder.AddAttribute(seq + 8, "value");
            builder.AddAttribute(seq + 9, Scope);
            builder.AddContent(seq + 10, allLabel);
            builder.CloseElement();
        }
        foreach (var (optionValue, optionLabel) in options)
        {
            builder.OpenElement(seq + 11, "option");
            builder.AddAttribute(seq + 12, "value", optionValue);
            builder.AddAttribute(seq + 13, Scope);
            builder.AddContent(seq + 14, optionLabel);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Layout: a small caption, a strong value and a note, each from Text at offsets 3, 7 and 11.
    /// </summary>
    private static void Metric(RenderTreeBuilder builder, int seq, string caption, string value, string note, string? css = null)
    {
        builder.OpenElement(seq, "article");
        if (css is not null) builder.AddAttribute(seq + 1, "class", css);
        builder.AddAttribute(seq + 2, Scope);
        Text(builder, seq + 3, "small", caption);
        Text(builder, seq + 7, "strong", value);
        Text(builder, seq + 11, "span", note);
        builder.CloseElement();
    }

    /// <summary>
    /// Uses nineteen sequence numbers (seq to seq+18); plan bars start at 545 and month bars at
    /// 582, so the ranges don't collide with nearby blocks.
    /// </summary>
    private static void Bar(RenderTreeBuilder builder, int seq, PlatformBillingGroup group, string detail, decimal max)
    {
        builder.OpenElement(seq, "div");
        builder.AddAttribute(seq + 1, "class", "account-bar");
        builder.AddAttribute(seq + 2, Scope);
        builder.OpenElement(seq + 3, "div");
        builder.AddAttribute(seq + 4, Scope);
        Text(builder, seq + 5, "strong", group.Name);
        Text(builder, seq + 9, "span", detail);
        builder.CloseElement();
        builder.OpenElement(seq + 13, "meter");
        builder.AddAttribute(seq + 14, "min", "0");
        builder.AddAttribute(seq + 15, "max", (object)max);
        builder.AddAttribute(seq + 16, "value", (object)group.Amount);
        builder.AddAttribute(seq + 17, "aria-label", group.Name);
        builder.AddAttribute(seq + 18, Scope);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Failed client or plan requests leave those lists empty without an error, so the page still
    /// loads and the autocomplete or plan select simply offers nothing.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        DefaultDates();
        var clients = await Owner.GetClientsAsync();
        if (clients.IsSuccess) _clients = clients.Data ?? [];
        var plans = await Owner.GetSubscriptionPlansAsync();
        if (plans.IsSuccess) _plans = plans.Data ?? [];
        await Load();
    }

    private void DefaultDates()
    {
        // The range runs from the first of the current India-time month through today. Example:
        // 20:00 UTC on a month's last day is 01:30 India time on the next 1st, so From and To are
        // both that 1st.
        var india = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "India Standard Time");
        _filter.From = new DateOnly(india.Year, india.Month, 1);
        _filter.To = DateOnly.FromDateTime(india);
    }

    /// <summary>
    /// Prefers the loaded result's currency so amounts stay labelled with what the server returned,
    /// falling back to the form's currency before any load.
    /// </summary>
    private string Money(decimal amount) => CurrencyDisplayService.FormatAmount(amount, _result?.Currency ?? _filter.Currency);

    private static string IndiaDate(DateTime value)
    {
        // SpecifyKind relabels the value as UTC without shifting it, so a stored 18:45 displays as
        // 00:15 the next day in India time (UTC+5:30).
        var utc = DateTime.SpecifyKind(value, DateTimeKind.Utc);
        var india = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(utc, "India Standard Time");
        return india.ToString("dd MMM yyyy, HH:mm");
    }

    /// <summary>
    /// Blank text returns every client; otherwise it is a case-insensitive substring match on name
    /// or code. The cancellation token isn't used because the search is synchronous.
    /// </summary>
    private Task<IEnumerable<ClientTenantDto>> SearchClients(string text, CancellationToken ct) =>
        Task.FromResult(_clients.Where(x => string.IsNullOrWhiteSpace(text)
            || x.Name.Contains(text, StringComparison.OrdinalIgnoreCase)
            || x.Code.Contains(text, StringComparison.OrdinalIgnoreCase)));

    private void SelectClient(ClientTenantDto? client)
    {
        _client = client;
        _filter.ClientTenantId = client?.Id;
    }

    private async Task Apply()
    {
        // A new filter can shrink the result set, so paging restarts at 1, and the delivery panel
        // closes because its payment may no longer be listed.
        _filter.Page = 1;
        _noticePayment = null;
        await Load();
    }

    private async Task Reset()
    {
        // The replacement filter gets fresh defaults, then the India-month date range is applied
        // on top before reloading.
        _filter = new PlatformBillingFilter();
        _client = null;
        DefaultDates();
        await Apply();
    }

    /// <summary>
    /// Deep copy by JSON round trip, so the filter sent and stored as _applied isn't changed by
    /// later form edits. Only members the serializer handles are copied; a null result falls back
    /// to a default filter.
    /// </summary>
    private static PlatformBillingFilter CopyFilter(PlatformBillingFilter filter) =>
        JsonSerializer.Deserialize<PlatformBillingFilter>(
            JsonSerializer.Serialize(filter)) ?? new PlatformBillingFilter();

    private async Task Page(int delta)
    {
        // Nothing to page until one load has succeeded.
        if (_applied is null) return;
        // Starting from the applied filter discards unsaved edits in the form, so the next page
        // always matches the current table.
        _filter = CopyFilter(_applied);
        _filter.Page += delta;
        // Restores the autocomplete's display object from the restored client id; if the id is
        // null or not in the list, the box is cleared.
        _client = _clients.FirstOrDefault(c => c.Id == _filter.ClientTenantId);
        _noticePayment = null;
        await Load();
    }
    private async Task Load()
    {
        // Clearing the error first means a successful reload removes an earlier alert.
        _busy = true; _error = "";
        try
        {
            var requested = CopyFilter(_filter);
            var result = await Billing.PlatformOverviewAsync(requested);
            // _applied changes only together with a successful result, so paging and export never
            // use a filter whose data isn't on screen.
            if (result.IsSuccess) { _result = result.Data; _applied = requested; }
            else { _error = result.ErrorMessage ?? "Could not load the payment account."; _result = null; }
            // Readiness is refetched on every load; a failure keeps the previous value rather than
            // hiding the section.
            var readiness = await Billing.NotificationReadinessAsync();
            if (readiness.IsSuccess) _readiness = readiness.Data;
        }
        finally { _busy = false; }
    }

    /// <summary>
    /// The import runs on the first download only; after that the cached reference is returned.
    /// </summary>
    private async Task<IJSObjectReference> Module() =>
        _module ??= await JS.InvokeAsync<IJSObjectReference>("import", "./_content/POS.Shared/subscription-checkout.js");

    private async Task Export()
    {
        if (_applied is null) return;
        _busy = true;
        try
        {
            // The file bytes are passed to the script as a base64 string along with a base file
            // name.
            var result = await Billing.PlatformExportAsync(_applied);
            if (result.IsSuccess && result.Data is not null)
                await (await Module()).InvokeVoidAsync("downloadCsv", Convert.ToBase64String(result.Data), "GaldaNo-collections");
            else _error = result.ErrorMessage ?? "Export failed.";
        }
        finally { _busy = false; }
    }

    private async Task Invoice(PlatformBillingPayment payment)
    {
        _busy = true;
        try
        {
            // The request carries the client's tenant id together with the payment id, and the
            // downloaded PDF is named by the invoice number.
            var result = await Billing.InvoiceAsync(payment.Id, payment.ClientTenantId);
            if (result.IsSuccess && result.Data is not null)
                await (await Module()).InvokeVoidAsync("downloadPdf", Convert.ToBase64String(result.Data), payment.InvoiceNumber);
            else _error = result.ErrorMessage ?? "Invoice download failed.";
        }
        finally { _busy = false; }
    }

    private async Task Notices(PlatformBillingPayment payment)
    {
        // Set before the request so the panel opens as soon as the call starts; this method
        // doesn't set _busy, so other buttons stay enabled meanwhile.
        _noticePayment = payment;
        var result = await Billing.PaymentNotificationsAsync(payment.Id);
        _notices = result.IsSuccess
            ? result.Data ?? []
            : [];
        if (!result.IsSuccess) _error = result.ErrorMessage ?? "Could not load delivery history.";
    }

    private async Task Retry(Guid id)
    {
        _busy = true;
        try
        {
            var result = await Billing.RetryNoticeAsync(id);
            if (!result.IsSuccess) { _error = result.ErrorMessage ?? "Retry is not available."; return; }
            // After a successful retry the open panel's notices are reloaded, so status and
            // attempt counts reflect the new attempt; the finally block still clears _busy after
            // the early return on failure.
            if (_noticePayment is not null) await Notices(_noticePayment);
        }
        finally { _busy = false; }
    }

    public async ValueTask DisposeAsync()
    {
        if (_module is not null)
            try { await _module.DisposeAsync(); } catch (JSDisconnectedException) { }
    }

}
