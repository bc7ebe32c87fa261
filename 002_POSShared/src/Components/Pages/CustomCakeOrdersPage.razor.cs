/*
 * Renders the staff workspace for custom cake orders at one outlet: a header with an outlet picker
 * and actions, a stat strip, view tabs, and one body view chosen by _view, with the order list as
 * the fallback. Every figure is read from component fields and computed members at render time.
 * Handlers only assign fields or call page methods, and Blazor re-renders afterwards because each
 * callback names this component as its receiver. A new-order drawer and an order workspace sit
 * over the page when their state is set. While _mutating is true, the content is inert and a busy
 * overlay is shown.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using POS.Shared.Dtos;
using POS.Shared.Services;
using System.Security.Claims;
using System.Text.Json;

namespace POS.Shared.Components.Pages;

[Authorize]
[Route("/custom-orders")]
[Microsoft.AspNetCore.Components.Layout(typeof(POS.Shared.Components.Layout.PosMainLayout))]
public partial class CustomCakeOrdersPage : ComponentBase
{
    /// <summary>
    /// Builds the whole page in one pass. The first integer in each builder call is a fixed
    /// sequence number that the renderer uses to match frames between renders. These numbers must
    /// stay unique within this method and keep their relative order. If they are reused or
    /// reordered, the diff treats unchanged elements as new and can lose focus or typed text. Every
    /// OpenElement or OpenComponent must be matched by a Close call in strict nesting order, or
    /// later elements end up under the wrong parent.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // PageTitle sets the browser tab title through the app's head outlet. Its text is passed
        // as a ChildContent fragment rather than as a plain string parameter.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(2, "Custom Orders");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\r\n\r\n");
        __builder.OpenElement(4, "div");
        // Passing the bool directly makes Blazor write a bare inert attribute when _mutating is
        // true and leave it out when false. Inert blocks clicks, focus and typing for everything
        // inside this div, including the drawer and the workspace further down, so a second save
        // cannot be started while one is running. The busy component is added after this div
        // closes, so it stays outside the inert region and remains visible.
        __builder.AddAttribute(5, "inert", this._mutating);
        // This empty attribute is repeated on every element in the page. It is the scope marker
        // that Blazor CSS isolation uses to apply this component's scoped stylesheet, so an
        // element added without it does not pick up those rules.
        __builder.AddAttribute(6, "b-o4knfzq4z6");
        __builder.OpenElement(7, "main");
        __builder.AddAttribute(8, "class", "cake-studio");
        __builder.AddAttribute(9, "b-o4knfzq4z6");
        __builder.OpenElement(10, "header");
        __builder.AddAttribute(11, "class", "studio-toolbar");
        __builder.AddAttribute(12, "b-o4knfzq4z6");
        __builder.OpenElement(13, "div");
        __builder.AddAttribute(14, "class", "studio-intro");
        __builder.AddAttribute(15, "b-o4knfzq4z6");
        __builder.AddMarkupContent(16, "<span class=\"studio-client\" b-o4knfzq4z6>GALDANO · CELEBRATION STUDIO</span>");
        __builder.AddMarkupContent(17, "<h1 b-o4knfzq4z6>Custom orders</h1>");
        __builder.OpenElement(18, "p");
        __builder.AddAttribute(19, "b-o4knfzq4z6");
        // _clientName is added as text content, so any markup characters in it are HTML-encoded
        // rather than interpreted.
        __builder.AddContent(20, this._clientName);
        __builder.AddMarkupContent(21, " · Every celebration, thoughtfully made.");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(22, "\r\n        <img class=\"studio-illustration\" src=\"/_content/POS.Shared/branding/order-celebration.svg\" alt b-o4knfzq4z6>\r\n        ");
        __builder.OpenElement(23, "div");
        __builder.AddAttribute(24, "class", "studio-toolbar-actions");
        __builder.AddAttribute(25, "b-o4knfzq4z6");
        __builder.OpenElement(26, "label");
        __builder.AddAttribute(27, "b-o4knfzq4z6");
        __builder.AddContent(28, "Outlet");
        __builder.OpenElement(29, "select");
        // The select is one-way. Its value comes from _outletId, and changes go to ChangeOutlet
        // instead of a binder, so switching outlet runs through that method rather than simply
        // assigning the field. ChangeOutlet returns a Task, so the page re-renders when its
        // synchronous part returns and again when the task completes. When _outletId is null, the
        // value attribute is left out and the browser shows the first option.
        __builder.AddAttribute(30, "value", this._outletId);
        __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(31, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, new System.Func<Microsoft.AspNetCore.Components.ChangeEventArgs, System.Threading.Tasks.Task>(this.ChangeOutlet)));
        __builder.AddAttribute(32, "b-o4knfzq4z6");
        // There is one option per outlet, and its value is the outlet Id. ChangeOutlet therefore
        // receives the Id as text, not the outlet name.
        foreach (var o in this._outlets)
        {
            __builder.OpenElement(33, "option");
            __builder.AddAttribute(34, "value", o.Id);
            __builder.AddAttribute(35, "b-o4knfzq4z6");
            __builder.AddContent(36, o.Name);
            __builder.CloseElement();
        }

        __builder.CloseElement();
        __builder.CloseElement();
        __builder.OpenElement(37, "button");
        __builder.AddAttribute(38, "class", "secondary-action");
        // OpenBookingPage is a synchronous handler. The same method backs the "Open page" button
        // in the rules settings tab.
        __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(39, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(this.OpenBookingPage)));
        __builder.AddAttribute(40, "b-o4knfzq4z6");
        __builder.AddContent(41, "Booking page");
        __builder.CloseElement();
        __builder.OpenElement(42, "button");
        __builder.AddAttribute(43, "class", "primary-action");
        // The new-order drawer further down renders only while _showNewOrder is true. This
        // button's async handler, OpenNewOrder, is the entry point into that flow.
        __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(44, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.OpenNewOrder)));
        __builder.AddAttribute(45, "b-o4knfzq4z6");
        __builder.AddContent(46, "+ New order");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        // The four stat cards are skipped on the settings view only. Every other value of _view,
        // including an unrecognised one, shows them.
        if (this._view != "settings")
        {
            __builder.OpenElement(47, "section");
            __builder.AddAttribute(48, "class", "stat-grid");
            __builder.AddAttribute(49, "b-o4knfzq4z6");
            __builder.OpenElement(50, "article");
            __builder.AddAttribute(51, "b-o4knfzq4z6");
            __builder.AddMarkupContent(52, "<span class=\"stat-icon rose material-icons\" b-o4knfzq4z6>inbox</span>");
            __builder.OpenElement(53, "div");
            __builder.AddAttribute(54, "b-o4knfzq4z6");
            __builder.AddMarkupContent(55, "<small b-o4knfzq4z6>New enquiries</small>");
            __builder.OpenElement(56, "strong");
            __builder.AddAttribute(57, "b-o4knfzq4z6");
            // The stat counts read the full Orders set, not FilteredOrders. They ignore the
            // search, status and date filters that narrow the order list below.
            __builder.AddContent(58, this.Orders.Count(o => o.Status == "Enquiry"));
            __builder.CloseElement();
            __builder.OpenElement(59, "em");
            __builder.AddAttribute(60, "b-o4knfzq4z6");
            // This is a subset of the enquiries counted above: those whose Est text is exactly "To
            // quote". The comparison is ordinal and case-sensitive, so any other spelling or
            // casing is not counted.
            __builder.AddContent(61, this.Orders.Count(o => o.Status == "Enquiry" && o.Est == "To quote"));
            __builder.AddContent(62, " need a quote");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(63, "<b b-o4knfzq4z6>Live</b>");
            __builder.CloseElement();
            __builder.AddMarkupContent(64, "\r\n        ");
            __builder.OpenElement(65, "article");
            __builder.AddAttribute(66, "b-o4knfzq4z6");
            __builder.AddMarkupContent(67, "<span class=\"stat-icon amber material-icons\" b-o4knfzq4z6>event</span>");
            __builder.OpenElement(68, "div");
            __builder.AddAttribute(69, "b-o4knfzq4z6");
            __builder.AddMarkupContent(70, "<small b-o4knfzq4z6>This week</small>");
            __builder.OpenElement(71, "strong");
            __builder.AddAttribute(72, "b-o4knfzq4z6");
            // DueThisWeek exposes Count as a property here, not the LINQ method. The card shows
            // how many orders it holds and the sum of their Total values, formatted by Money.
            __builder.AddContent(73, this.DueThisWeek.Count);
            __builder.CloseElement();
            __builder.OpenElement(74, "em");
            __builder.AddAttribute(75, "b-o4knfzq4z6");
            __builder.AddContent(76, Money(this.DueThisWeek.Sum(o => o.Total)));
            __builder.AddContent(77, " order value");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(78, "<b b-o4knfzq4z6>7 days</b>");
            __builder.CloseElement();
            __builder.AddMarkupContent(79, "\r\n        ");
            __builder.OpenElement(80, "article");
            __builder.AddAttribute(81, "b-o4knfzq4z6");
            __builder.AddMarkupContent(82, "<span class=\"stat-icon green material-icons\" b-o4knfzq4z6>payments</span>");
            __builder.OpenElement(83, "div");
            __builder.AddAttribute(84, "b-o4knfzq4z6");
            __builder.AddMarkupContent(85, "<small b-o4knfzq4z6>Advances collected</small>");
            __builder.OpenElement(86, "strong");
            __builder.AddAttribute(87, "b-o4knfzq4z6");
            // _report stays null until a report has loaded. The null-conditional read falls back
            // to default(decimal), so Money receives 0 instead of the render throwing. The same
            // pattern is used for every report figure on this page.
            __builder.AddContent(88, Money((this._report?.PaymentsReceived ?? (default(decimal)))));
            __builder.CloseElement();
            __builder.OpenElement(89, "em");
            __builder.AddAttribute(90, "b-o4knfzq4z6");
            __builder.AddContent(91, Money((this._report?.Outstanding ?? (default(decimal)))));
            __builder.AddContent(92, " balance due");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.OpenElement(93, "b");
            __builder.AddAttribute(94, "b-o4knfzq4z6");
            // CollectionPercent is printed followed by a literal percent sign, so a value of 40
            // shows as "40%". The member supplies only the number.
            __builder.AddContent(95, this.CollectionPercent);
            __builder.AddContent(96, "%");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(97, "\r\n        ");
            __builder.OpenElement(98, "article");
            __builder.AddAttribute(99, "b-o4knfzq4z6");
            __builder.AddMarkupContent(100, "<span class=\"stat-icon violet material-icons\" b-o4knfzq4z6>bakery_dining</span>");
            __builder.OpenElement(101, "div");
            __builder.AddAttribute(102, "b-o4knfzq4z6");
            __builder.AddMarkupContent(103, "<small b-o4knfzq4z6>In production</small>");
            __builder.OpenElement(104, "strong");
            __builder.AddAttribute(105, "b-o4knfzq4z6");
            // Confirmed and Production orders are counted together as in production. ProofApproval
            // orders appear only in the sub-line beneath. Orders are counted by their exact status
            // strings.
            __builder.AddContent(106, this.Orders.Count(o => o.Status == "Confirmed" || o.Status == "Production"));
            __builder.CloseElement();
            __builder.OpenElement(107, "em");
            __builder.AddAttribute(108, "b-o4knfzq4z6");
            __builder.AddContent(109, this.Orders.Count(o => o.Status == "ProofApproval"));
            __builder.AddContent(110, " proofs awaiting approval");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(111, "<b b-o4knfzq4z6>Live</b>");
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.OpenElement(112, "section");
        __builder.AddAttribute(113, "class", "studio-body");
        __builder.AddAttribute(114, "b-o4knfzq4z6");
        __builder.OpenElement(115, "nav");
        __builder.AddAttribute(116, "class", "view-tabs");
        __builder.AddAttribute(117, "aria-label", "Custom order views");
        __builder.AddAttribute(118, "b-o4knfzq4z6");
        // Views holds 4-tuples. Item1 is the key stored in _view, Item2 the tab label, Item3 the
        // icon name rendered by the material-icons font, and Item4 a badge count. IsViewVisible is
        // passed as a method group and decides per tuple, on each render, which tabs appear.
        foreach (var view in this.Views.Where(this.IsViewVisible))
        {
            __builder.OpenElement(119, "button");
            // The active class is set only on the tab whose key equals _view. A null value makes
            // Blazor omit the class attribute entirely rather than render an empty one.
            __builder.AddAttribute(120, "class", this._view == view.Item1 ? "active" : null);
            // The lambda captures the foreach variable, which is a fresh variable on each
            // iteration, so every tab button sets its own key. Switching tab only assigns _view
            // and loads nothing, so each view shows whatever data the page already holds.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(121, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => this._view = view.Item1)));
            __builder.AddAttribute(122, "b-o4knfzq4z6");
            __builder.OpenElement(123, "span");
            __builder.AddAttribute(124, "class", "material-icons");
            __builder.AddAttribute(125, "b-o4knfzq4z6");
            __builder.AddContent(126, view.Item3);
            __builder.CloseElement();
            __builder.AddContent(127, view.Item2);
            // The badge appears only for a positive count. A zero or negative Item4 hides it.
            if (view.Item4 > 0)
            {
                __builder.OpenElement(128, "b");
                __builder.AddAttribute(129, "b-o4knfzq4z6");
                __builder.AddContent(130, view.Item4);
                __builder.CloseElement();
            }

            __builder.CloseElement();
        }

        __builder.CloseElement();
        // The body is an if/else chain on _view: production, calendar, settings, insights, and a
        // final else. That else renders the order list for any other value, including empty or
        // unknown keys.
        if (this._view == "production")
        {
            __builder.OpenElement(131, "section");
            __builder.AddAttribute(132, "class", "advanced-panel");
            __builder.AddAttribute(133, "b-o4knfzq4z6");
            __builder.OpenElement(134, "header");
            __builder.AddAttribute(135, "class", "advanced-head");
            __builder.AddAttribute(136, "b-o4knfzq4z6");
            __builder.AddMarkupContent(137, "<div b-o4knfzq4z6><span class=\"section-kicker\" b-o4knfzq4z6>LIVE WORKFLOW</span><h2 b-o4knfzq4z6>Production board</h2><p b-o4knfzq4z6>Move confirmed cakes through production without losing the approved brief.</p></div>");
            __builder.OpenElement(138, "div");
            __builder.AddAttribute(139, "class", "board-health");
            __builder.AddAttribute(140, "b-o4knfzq4z6");
            __builder.AddMarkupContent(141, "<i b-o4knfzq4z6></i>");
            __builder.OpenElement(142, "span");
            __builder.AddAttribute(143, "b-o4knfzq4z6");
            __builder.OpenElement(144, "b");
            __builder.AddAttribute(145, "b-o4knfzq4z6");
            // When OverdueCount is zero or below, the heading reads "Production overview".
            // Otherwise it interpolates the count, so 3 gives "3 orders need attention"; the same
            // plural wording is used for 1.
            __builder.AddContent(146, this.OverdueCount <= 0 ? "Production overview" : $"{this.OverdueCount} orders need attention");
            __builder.CloseElement();
            __builder.OpenElement(147, "small");
            __builder.AddAttribute(148, "b-o4knfzq4z6");
            // ProductionTasks is enumerated many times per render. It is read once for this total,
            // then three times per lane: for the lane count, the cards, and the empty check. With
            // L lanes that is 1 + 3L passes, so 4 lanes give 13. If it is a computed query, each
            // pass runs it again.
            __builder.AddContent(149, this.ProductionTasks.Count());
            __builder.AddMarkupContent(150, " active · ");
            __builder.AddContent(151, this.DueToday.Count);
            __builder.AddContent(152, " due today");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(153, "\r\n                ");
            __builder.OpenElement(154, "div");
            __builder.AddAttribute(155, "class", "kanban-board");
            __builder.AddAttribute(156, "b-o4knfzq4z6");
            // ProductionLanes holds tuples. Item1 is the lane key matched against each task's
            // Lane, Item2 the lane title, and Item3 its icon. A task whose Lane matches no lane
            // key is counted in the active total above but appears in no column.
            foreach (var lane in ProductionLanes)
            {
                __builder.OpenElement(157, "section");
                __builder.AddAttribute(158, "class", "kanban-lane");
                __builder.AddAttribute(159, "b-o4knfzq4z6");
                __builder.OpenElement(160, "header");
                __builder.AddAttribute(161, "b-o4knfzq4z6");
                __builder.OpenElement(162, "span");
                __builder.AddAttribute(163, "class", "material-icons");
                __builder.AddAttribute(164, "b-o4knfzq4z6");
                __builder.AddContent(165, lane.Item3);
                __builder.CloseElement();
                __builder.OpenElement(166, "b");
                __builder.AddAttribute(167, "b-o4knfzq4z6");
                __builder.AddContent(168, lane.Item2);
                __builder.CloseElement();
                __builder.OpenElement(169, "em");
                __builder.AddAttribute(170, "b-o4knfzq4z6");
                // The header count uses the same Lane equality as the card loop below, so the
                // number matches the cards shown in that column.
                __builder.AddContent(171, this.ProductionTasks.Count(task => task.Lane == lane.Item1));
                __builder.CloseElement();
                __builder.CloseElement();
                foreach (var task in this.ProductionTasks.Where(task => task.Lane == lane.Item1))
                {
                    __builder.OpenElement(172, "button");
                    __builder.AddAttribute(173, "class", "production-card");
                    // Clicking a card passes the task's Order to OpenOrderAsync. Calendar items
                    // and order-list cards use the same method, so every view opens orders the
                    // same way.
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(174, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(() => this.OpenOrderAsync(task.Order))));
                    __builder.AddAttribute(175, "b-o4knfzq4z6");
                    __builder.OpenElement(176, "div");
                    __builder.AddAttribute(177, "b-o4knfzq4z6");
                    __builder.OpenElement(178, "span");
                    __builder.AddAttribute(179, "b-o4knfzq4z6");
                    __builder.AddContent(180, task.Order.Number);
                    __builder.CloseElement();
                    __builder.OpenElement(181, "small");
                    __builder.AddAttribute(182, "b-o4knfzq4z6");
                    __builder.AddContent(183, task.Due);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(184, "strong");
                    __builder.AddAttribute(185, "b-o4knfzq4z6");
                    __builder.AddContent(186, task.Order.Title);
                    __builder.CloseElement();
                    __builder.OpenElement(187, "p");
                    __builder.AddAttribute(188, "b-o4knfzq4z6");
                    __builder.AddContent(189, task.Order.Weight);
                    __builder.AddMarkupContent(190, " · ");
                    __builder.AddContent(191, task.Order.Flavour);
                    __builder.CloseElement();
                    __builder.OpenElement(192, "footer");
                    __builder.AddAttribute(193, "b-o4knfzq4z6");
                    __builder.OpenElement(194, "span");
                    __builder.AddAttribute(195, "class", "mini-avatar");
                    __builder.AddAttribute(196, "b-o4knfzq4z6");
                    // Initials turns the customer name into the short text shown in the small
                    // avatar badge.
                    __builder.AddContent(197, Initials(task.Order.Customer));
                    __builder.CloseElement();
                    __builder.OpenElement(198, "small");
                    __builder.AddAttribute(199, "b-o4knfzq4z6");
                    __builder.AddContent(200, task.Owner);
                    __builder.CloseElement();
                    __builder.OpenElement(201, "em");
                    // task.Risk is used as the CSS class of the note. Its values must match class
                    // names in the scoped stylesheet to be styled, and a null Risk leaves the note
                    // without a class.
                    __builder.AddAttribute(202, "class", task.Risk);
                    __builder.AddAttribute(203, "b-o4knfzq4z6");
                    __builder.AddContent(204, task.Note);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }

                // This check uses the same lane predicate as the loop above. Each lane therefore
                // shows either its cards or the "No orders at this stage" message.
                if (!this.ProductionTasks.Any(task => task.Lane == lane.Item1))
                {
                    __builder.AddMarkupContent(205, "<p class=\"workspace-empty\" b-o4knfzq4z6>No orders at this stage.</p>");
                }

                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.CloseElement();
        }
        else if (this._view == "calendar")
        {
            __builder.OpenElement(206, "section");
            __builder.AddAttribute(207, "class", "advanced-panel");
            __builder.AddAttribute(208, "b-o4knfzq4z6");
            __builder.OpenElement(209, "header");
            __builder.AddAttribute(210, "class", "advanced-head");
            __builder.AddAttribute(211, "b-o4knfzq4z6");
            __builder.AddMarkupContent(212, "<div b-o4knfzq4z6><span class=\"section-kicker\" b-o4knfzq4z6>CAPACITY & PROMISES</span><h2 b-o4knfzq4z6>Delivery calendar</h2><p b-o4knfzq4z6>See production load before committing to the customer.</p></div>");
            __builder.OpenElement(213, "div");
            __builder.AddAttribute(214, "class", "calendar-actions");
            __builder.AddAttribute(215, "b-o4knfzq4z6");
            __builder.OpenElement(216, "button");
            // Previous week moves _calendarStart back seven days, then starts LoadCalendarAsync
            // without awaiting it. The handler is a plain Action, so the page re-renders
            // immediately with the new range label while the load continues on its own.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(217, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => {
                this._calendarStart = this._calendarStart.AddDays(-7);
                this.LoadCalendarAsync().ConfigureAwait(false);
            }
)));
            __builder.AddAttribute(218, "aria-label", "Previous week");
            __builder.AddAttribute(219, "b-o4knfzq4z6");
            __builder.AddMarkupContent(220, "<span class=\"material-icons\" b-o4knfzq4z6>chevron_left</span>");
            __builder.CloseElement();
            __builder.OpenElement(221, "b");
            __builder.AddAttribute(222, "b-o4knfzq4z6");
            // The range label shows the start date and the start plus six days, seven days
            // inclusive, with the year only on the end date. ToString uses the current culture for
            // month names.
            __builder.AddContent(223, this._calendarStart.ToString("dd MMM"));
            __builder.AddMarkupContent(224, " – ");
            __builder.AddContent(225, this._calendarStart.AddDays(6).ToString("dd MMM yyyy"));
            __builder.CloseElement();
            __builder.OpenElement(226, "button");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(227, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => {
                // Next week mirrors the previous-week handler and moves the start seven days
                // forward before starting the calendar load.
                this._calendarStart = this._calendarStart.AddDays(7);
                this.LoadCalendarAsync().ConfigureAwait(false);
            }
)));
            __builder.AddAttribute(228, "aria-label", "Next week");
            __builder.AddAttribute(229, "b-o4knfzq4z6");
            __builder.AddMarkupContent(230, "<span class=\"material-icons\" b-o4knfzq4z6>chevron_right</span>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(231, "\r\n                ");
            __builder.OpenElement(232, "div");
            __builder.AddAttribute(233, "class", "capacity-layout");
            __builder.AddAttribute(234, "b-o4knfzq4z6");
            __builder.OpenElement(235, "div");
            __builder.AddAttribute(236, "class", "calendar-grid");
            __builder.AddAttribute(237, "b-o4knfzq4z6");
            // Each CapacityDays entry becomes one calendar column. It supplies Day and Date
            // labels, a Load percentage, a LoadTone class, a Today flag and an Items array of
            // orders for that day.
            foreach (var day in this.CapacityDays)
            {
                __builder.OpenElement(238, "article");
                // Concatenating a null string gives "capacity-day " for ordinary days. The
                // attribute therefore always carries capacity-day and adds today only for the
                // current day.
                __builder.AddAttribute(239, "class", "capacity-day " + (day.Today ? "today" : null));
                __builder.AddAttribute(240, "b-o4knfzq4z6");
                __builder.OpenElement(241, "header");
                __builder.AddAttribute(242, "b-o4knfzq4z6");
                __builder.OpenElement(243, "span");
                __builder.AddAttribute(244, "b-o4knfzq4z6");
                __builder.AddContent(245, day.Day);
                __builder.CloseElement();
                __builder.OpenElement(246, "strong");
                __builder.AddAttribute(247, "b-o4knfzq4z6");
                __builder.AddContent(248, day.Date);
                __builder.CloseElement();
                __builder.OpenElement(249, "em");
                __builder.AddAttribute(250, "class", day.LoadTone);
                __builder.AddAttribute(251, "b-o4knfzq4z6");
                // Load is printed with a "% load" suffix. The same number drives the meter width
                // below, and LoadTone picks the colour class.
                __builder.AddContent(252, day.Load);
                __builder.AddContent(253, "% load");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(254, "div");
                __builder.AddAttribute(255, "class", "capacity-meter");
                __builder.AddAttribute(256, "b-o4knfzq4z6");
                __builder.OpenElement(257, "i");
                // Load is interpolated straight into an inline width, so 75 gives width:75%. The
                // meter and the printed figure always agree.
                __builder.AddAttribute(258, "style", (object)$"width:{day.Load}%");
                __builder.AddAttribute(259, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                // Each scheduled item is a button that opens its order. It shows the item's Time,
                // customer, title, weight and an icon chosen by the item.
                foreach (var item in day.Items)
                {
                    __builder.OpenElement(260, "button");
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(261, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(() => this.OpenOrderAsync(item.Order))));
                    __builder.AddAttribute(262, "b-o4knfzq4z6");
                    __builder.OpenElement(263, "time");
                    __builder.AddAttribute(264, "b-o4knfzq4z6");
                    __builder.AddContent(265, item.Time);
                    __builder.CloseElement();
                    __builder.OpenElement(266, "span");
                    __builder.AddAttribute(267, "b-o4knfzq4z6");
                    __builder.OpenElement(268, "b");
                    __builder.AddAttribute(269, "b-o4knfzq4z6");
                    __builder.AddContent(270, item.Order.Customer);
                    __builder.CloseElement();
                    __builder.OpenElement(271, "small");
                    __builder.AddAttribute(272, "b-o4knfzq4z6");
                    __builder.AddContent(273, item.Order.Title);
                    __builder.AddMarkupContent(274, " · ");
                    __builder.AddContent(275, item.Order.Weight);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(276, "i");
                    __builder.AddAttribute(277, "class", "material-icons");
                    __builder.AddAttribute(278, "b-o4knfzq4z6");
                    __builder.AddContent(279, item.Icon);
                    __builder.CloseElement();
                    __builder.CloseElement();
                }

                // Items is an array, checked by Length. A day with no items shows the "Open
                // capacity" note, which is plain text with no click action.
                if (day.Items.Length == 0)
                {
                    __builder.AddMarkupContent(280, "<p class=\"open-capacity\" b-o4knfzq4z6><span class=\"material-icons\" b-o4knfzq4z6>add_circle_outline</span>Open capacity</p>");
                }

                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.OpenElement(281, "aside");
            __builder.AddAttribute(282, "class", "capacity-summary");
            __builder.AddAttribute(283, "b-o4knfzq4z6");
            __builder.AddMarkupContent(284, "<span class=\"section-kicker\" b-o4knfzq4z6>WEEK AT A GLANCE</span>");
            __builder.OpenElement(285, "h3");
            __builder.AddAttribute(286, "b-o4knfzq4z6");
            // CalendarOrders is enumerated three times in this summary: for the order count, the
            // count of ProofApproval orders, and the sum of Balance.
            __builder.AddContent(287, this.CalendarOrders.Count());
            __builder.AddContent(288, " orders");
            __builder.CloseElement();
            __builder.OpenElement(289, "p");
            __builder.AddAttribute(290, "b-o4knfzq4z6");
            // When _settings has not loaded, 12 is shown as the daily capacity. This fallback
            // affects this label only.
            __builder.AddContent(291, (this._settings?.DailyCapacity ?? ((int)12)));
            __builder.AddContent(292, " orders daily capacity");
            __builder.CloseElement();
            __builder.OpenElement(293, "div");
            __builder.AddAttribute(294, "b-o4knfzq4z6");
            __builder.OpenElement(295, "span");
            __builder.AddAttribute(296, "b-o4knfzq4z6");
            __builder.OpenElement(297, "b");
            __builder.AddAttribute(298, "b-o4knfzq4z6");
            __builder.AddContent(299, this.CalendarOrders.Count(o => o.Status == "ProofApproval"));
            __builder.AddContent(300, " proofs pending");
            __builder.CloseElement();
            __builder.AddMarkupContent(301, "<small b-o4knfzq4z6>For the selected seven days.</small>");
            __builder.CloseElement();
            __builder.OpenElement(302, "span");
            __builder.AddAttribute(303, "b-o4knfzq4z6");
            __builder.OpenElement(304, "b");
            __builder.AddAttribute(305, "b-o4knfzq4z6");
            // This total adds Balance across the orders scheduled in the selected week. Any
            // negative balance reduces the total.
            __builder.AddContent(306, Money(this.CalendarOrders.Sum(o => o.Balance)));
            __builder.AddContent(307, " due");
            __builder.CloseElement();
            __builder.AddMarkupContent(308, "<small b-o4knfzq4z6>Outstanding on scheduled orders.</small>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else if (this._view == "settings")
        {
            __builder.OpenElement(309, "section");
            __builder.AddAttribute(310, "class", "order-configuration");
            __builder.AddAttribute(311, "b-o4knfzq4z6");
            __builder.OpenElement(312, "header");
            __builder.AddAttribute(313, "class", "configuration-title");
            __builder.AddAttribute(314, "b-o4knfzq4z6");
            __builder.OpenElement(315, "div");
            __builder.AddAttribute(316, "b-o4knfzq4z6");
            __builder.AddMarkupContent(317, "<h2 b-o4knfzq4z6>Order settings</h2>");
            __builder.OpenElement(318, "p");
            __builder.AddAttribute(319, "b-o4knfzq4z6");
            __builder.AddContent(320, this._clientName);
            __builder.AddMarkupContent(321, " · ");
            // The outlet name is looked up by Id in _outlets on each render. If no outlet matches,
            // or _outletId is null, FirstOrDefault yields null and ?.Name renders nothing after
            // the separator.
            __builder.AddContent(322, this._outlets.FirstOrDefault(outlet => outlet.Id == this._outletId)?.Name);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(323, "<span b-o4knfzq4z6>Changes apply to this outlet</span>");
            __builder.CloseElement();
            __builder.AddMarkupContent(324, "\r\n                ");
            __builder.OpenElement(325, "nav");
            __builder.AddAttribute(326, "class", "configuration-tabs");
            __builder.AddAttribute(327, "aria-label", "Order settings sections");
            __builder.AddAttribute(328, "b-o4knfzq4z6");
            // SettingTabs holds key and label pairs. Clicking a tab only sets _settingsSection, so
            // edits typed in another tab stay in their fields and are not discarded or saved by
            // switching.
            foreach (var tab in SettingTabs)
            {
                __builder.OpenElement(329, "button");
                __builder.AddAttribute(330, "class", tab.Item1 == this._settingsSection ? "active" : null);
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(331, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => this._settingsSection = tab.Item1)));
                __builder.AddAttribute(332, "b-o4knfzq4z6");
                __builder.AddContent(333, tab.Item2);
                __builder.CloseElement();
            }

            __builder.CloseElement();
            // Every settings form stays hidden until _settings is loaded, even though most inputs
            // bind to separate _rule, _max and row fields rather than to _settings itself.
            if (this._settings is null)
            {
                __builder.AddMarkupContent(334, "<p class=\"configuration-empty\" b-o4knfzq4z6>Select an outlet to load its settings.</p>");
            }
            else if (this._settingsSection == "rules")
            {
                __builder.OpenElement(335, "div");
                __builder.AddAttribute(336, "class", "configuration-form");
                __builder.AddAttribute(337, "b-o4knfzq4z6");
                __builder.AddMarkupContent(338, "<header b-o4knfzq4z6><h3 b-o4knfzq4z6>Booking & confirmation</h3><p b-o4knfzq4z6>Choose when customers can place an order and the advance required.</p></header>\r\n                        ");
                __builder.OpenElement(339, "div");
                __builder.AddAttribute(340, "class", "configuration-fields");
                __builder.AddAttribute(341, "b-o4knfzq4z6");
                __builder.OpenElement(342, "label");
                __builder.AddAttribute(343, "b-o4knfzq4z6");
                __builder.AddContent(344, "Minimum lead time (hours)");
                __builder.OpenElement(345, "input");
                __builder.AddAttribute(346, "type", "number");
                __builder.AddAttribute(347, "min", "0");
                // This pair is the expanded form of a bind. FormatValue writes _ruleLead as text
                // with the invariant culture, and CreateBinder parses the changed text back with
                // the same culture. An empty box stores the default value. Non-empty text that
                // does not parse leaves the field unchanged, so the input reverts on the next
                // render.
                __builder.AddAttribute(348, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._ruleLead, System.Globalization.CultureInfo.InvariantCulture));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(349, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._ruleLead = __value, this._ruleLead, System.Globalization.CultureInfo.InvariantCulture));
                // SetUpdatesAttributeName marks "value" as the attribute this handler updates.
                // After the browser edits the input, the renderer treats the DOM value as changed
                // and writes the field's value back whenever the two differ.
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(350, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.AddMarkupContent(351, "<small b-o4knfzq4z6>Time needed before the required collection or delivery.</small>");
                __builder.CloseElement();
                __builder.AddMarkupContent(352, "\r\n                            ");
                __builder.OpenElement(353, "label");
                __builder.AddAttribute(354, "b-o4knfzq4z6");
                __builder.AddContent(355, "Daily capacity (orders)");
                __builder.OpenElement(356, "input");
                __builder.AddAttribute(357, "type", "number");
                // The min and max attributes on these inputs only guide the browser's spinner and
                // validation styling. The binder does not enforce them.
                __builder.AddAttribute(358, "min", "1");
                __builder.AddAttribute(359, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._ruleCapacity, System.Globalization.CultureInfo.InvariantCulture));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(360, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._ruleCapacity = __value, this._ruleCapacity, System.Globalization.CultureInfo.InvariantCulture));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(361, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(362, "\r\n                            ");
                __builder.OpenElement(363, "label");
                __builder.AddAttribute(364, "b-o4knfzq4z6");
                __builder.AddContent(365, "Default advance (%)");
                __builder.OpenElement(366, "input");
                __builder.AddAttribute(367, "type", "number");
                __builder.AddAttribute(368, "min", "0");
                __builder.AddAttribute(369, "max", "100");
                __builder.AddAttribute(370, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._ruleAdvance, System.Globalization.CultureInfo.InvariantCulture));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(371, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._ruleAdvance = __value, this._ruleAdvance, System.Globalization.CultureInfo.InvariantCulture));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(372, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(373, "\r\n                        ");
                __builder.OpenElement(374, "label");
                __builder.AddAttribute(375, "class", "configuration-check");
                __builder.AddAttribute(376, "b-o4knfzq4z6");
                __builder.OpenElement(377, "input");
                __builder.AddAttribute(378, "type", "checkbox");
                // Checkbox binding uses the checked attribute and no culture. The binder stores
                // the checkbox's boolean state in _ruleActive on each change.
                __builder.AddAttribute(379, "checked", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._ruleActive, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(380, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._ruleActive = __value, this._ruleActive, null));
                __builder.SetUpdatesAttributeName("checked");
                __builder.AddAttribute(381, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.AddMarkupContent(382, "<span b-o4knfzq4z6><b b-o4knfzq4z6>Accept online cake requests</b><small b-o4knfzq4z6>Customers can use this outlet's booking link.</small></span>");
                __builder.CloseElement();
                __builder.AddMarkupContent(383, "\r\n                        ");
                __builder.OpenElement(384, "label");
                __builder.AddAttribute(385, "class", "configuration-check");
                __builder.AddAttribute(386, "b-o4knfzq4z6");
                __builder.OpenElement(387, "input");
                __builder.AddAttribute(388, "type", "checkbox");
                __builder.AddAttribute(389, "checked", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._ruleProof, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(390, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._ruleProof = __value, this._ruleProof, null));
                __builder.SetUpdatesAttributeName("checked");
                __builder.AddAttribute(391, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.AddMarkupContent(392, "<span b-o4knfzq4z6><b b-o4knfzq4z6>Require design approval</b><small b-o4knfzq4z6>Confirm the design with the customer before production.</small></span>");
                __builder.CloseElement();
                __builder.AddMarkupContent(393, "\r\n                        ");
                __builder.OpenElement(394, "footer");
                __builder.AddAttribute(395, "b-o4knfzq4z6");
                __builder.OpenElement(396, "button");
                __builder.AddAttribute(397, "class", "primary-action");
                // The delivery tab's save button calls the same SaveRules handler. Which rule
                // fields are sent is decided inside SaveRules, not by the tab the button sits in.
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(398, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.SaveRules)));
                __builder.AddAttribute(399, "b-o4knfzq4z6");
                __builder.AddContent(400, "Save booking rules");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(401, "\r\n                        ");
                __builder.OpenElement(402, "div");
                __builder.AddAttribute(403, "class", "configuration-link");
                __builder.AddAttribute(404, "b-o4knfzq4z6");
                __builder.AddMarkupContent(405, "<div b-o4knfzq4z6><h4 b-o4knfzq4z6>Customer booking page</h4><p b-o4knfzq4z6>Share this outlet's link with customers.</p></div>");
                __builder.OpenElement(406, "input");
                // The booking link is shown in a read-only input so staff can select and copy it.
                // It is computed by BookingLink and is not bound back to any field.
                __builder.AddAttribute(407, "value", this.BookingLink);
                __builder.AddAttribute(408, "readonly");
                __builder.AddAttribute(409, "aria-label", "Customer booking link");
                __builder.AddAttribute(410, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.OpenElement(411, "button");
                __builder.AddAttribute(412, "class", "secondary-action");
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(413, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(this.OpenBookingPage)));
                __builder.AddAttribute(414, "b-o4knfzq4z6");
                __builder.AddMarkupContent(415, "Open page ↗");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else if (this._settingsSection == "menu")
            {
                __builder.OpenElement(416, "div");
                __builder.AddAttribute(417, "class", "configuration-form");
                __builder.AddAttribute(418, "b-o4knfzq4z6");
                __builder.AddMarkupContent(419, "<header b-o4knfzq4z6><h3 b-o4knfzq4z6>Flavours & prices</h3><p b-o4knfzq4z6>Set a default per-kg rate, or an exact cake price for each weight below. Weight prices override the per-kg calculation.</p></header>\r\n                        ");
                __builder.OpenElement(420, "label");
                __builder.AddAttribute(421, "b-o4knfzq4z6");
                __builder.AddContent(422, "GST tax rule");
                __builder.OpenElement(423, "select");
                // _selectedTaxRuleId is bound without a culture. The first option's value "0"
                // means the billing product's own tax is used, so a stored 0 selects that option.
                __builder.AddAttribute(424, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._selectedTaxRuleId, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(425, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._selectedTaxRuleId = __value, this._selectedTaxRuleId, null));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(426, "b-o4knfzq4z6");
                __builder.OpenElement(427, "option");
                __builder.AddAttribute(428, "value", "0");
                __builder.AddAttribute(429, "b-o4knfzq4z6");
                __builder.AddContent(430, "Use billing product tax");
                __builder.CloseElement();
                // Only tax rules with IsActive set are offered. Each option's value is the rule
                // Id, which the binder writes back into _selectedTaxRuleId.
                foreach (var rule in this._taxRules.Where(item => item.IsActive))
                {
                    __builder.OpenElement(431, "option");
                    __builder.AddAttribute(432, "value", rule.Id);
                    __builder.AddAttribute(433, "b-o4knfzq4z6");
                    __builder.AddContent(434, rule.Name);
                    __builder.AddMarkupContent(435, " · ");
                    __builder.AddContent(436, rule.GstType);
                    __builder.AddContent(437, " ");
                    __builder.AddContent(438, rule.GstPercent);
                    __builder.AddContent(439, "% ");
                    // The cess suffix appears only when CessPercent is above zero. A rule with
                    // cess 12 therefore adds "+ cess 12%" after its GST figure, and one with zero
                    // cess adds nothing.
                    __builder.AddContent(440, rule.CessPercent > 0 ? $"+ cess {rule.CessPercent}%" : "");
                    __builder.CloseElement();
                }

                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(441, "\r\n                        ");
                __builder.OpenElement(442, "label");
                __builder.AddAttribute(443, "b-o4knfzq4z6");
                __builder.AddContent(444, "Billing product for this tax");
                __builder.OpenElement(445, "select");
                // The placeholder option has a bare value attribute, which the browser reads as an
                // empty string, so picking it sends an empty value to the binder. The delivery
                // tab's product select binds the same _defaultProductId, so both tabs always show
                // the same choice.
                __builder.AddAttribute(446, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._defaultProductId, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(447, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._defaultProductId = __value, this._defaultProductId, null));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(448, "b-o4knfzq4z6");
                __builder.OpenElement(449, "option");
                __builder.AddAttribute(450, "value");
                __builder.AddAttribute(451, "b-o4knfzq4z6");
                __builder.AddContent(452, "Choose a product");
                __builder.CloseElement();
                foreach (var product in this._products)
                {
                    __builder.OpenElement(453, "option");
                    __builder.AddAttribute(454, "value", product.Id);
                    __builder.AddAttribute(455, "b-o4knfzq4z6");
                    __builder.AddContent(456, product.Name);
                    __builder.AddMarkupContent(457, " · GST ");
                    // Each product's TaxRate is shown beside its name so staff can check it
                    // against the selected GST rule. This section never changes that rate.
                    __builder.AddContent(458, product.TaxRate);
                    __builder.AddContent(459, "%");
                    __builder.CloseElement();
                }

                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(460, "\r\n                        ");
                __builder.AddMarkupContent(461, "<p b-o4knfzq4z6>Prices exclude GST. The selected rule must match the billing product so quotes and final invoices agree. Product tax values are not changed here.</p>\r\n                        ");
                __builder.OpenElement(462, "footer");
                __builder.AddAttribute(463, "b-o4knfzq4z6");
                __builder.OpenElement(464, "button");
                __builder.AddAttribute(465, "class", "primary-action");
                // SaveBillingProduct also backs "Save billing product" in the delivery tab. Both
                // buttons save the same selection.
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(466, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.SaveBillingProduct)));
                __builder.AddAttribute(467, "b-o4knfzq4z6");
                __builder.AddMarkupContent(468, "Save GST & billing product");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(469, "\r\n                        ");
                __builder.OpenElement(470, "div");
                __builder.AddAttribute(471, "class", "catalogue-table");
                __builder.AddAttribute(472, "b-o4knfzq4z6");
                foreach (var row in this._flavourRows)
                {
                    __builder.OpenElement(473, "div");
                    __builder.AddAttribute(474, "class", "flavour-edit");
                    __builder.AddAttribute(475, "b-o4knfzq4z6");
                    // SetKey ties this element to the row object. Removing a row then removes
                    // exactly its element and keeps typed text in the other rows, instead of
                    // shifting values by position. The same object must not appear twice in the
                    // list, because duplicate keys among siblings make the renderer throw.
                    __builder.SetKey(row);
                    __builder.OpenElement(476, "label");
                    __builder.AddAttribute(477, "b-o4knfzq4z6");
                    __builder.AddContent(478, "Flavour name");
                    __builder.OpenElement(479, "input");
                    __builder.AddAttribute(480, "placeholder", "e.g. Belgian chocolate");
                    __builder.AddAttribute(481, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(row.Name, null));
                    // The name binds on change. The weight-price table below reads row.Name for
                    // its row header, so a renamed flavour updates there after the field commits.
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(482, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => row.Name = __value, row.Name, null));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.AddAttribute(483, "b-o4knfzq4z6");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(484, "label");
                    __builder.AddAttribute(485, "b-o4knfzq4z6");
                    __builder.AddMarkupContent(486, "Price per kg (₹)");
                    __builder.OpenElement(487, "input");
                    __builder.AddAttribute(488, "type", "number");
                    __builder.AddAttribute(489, "min", "0");
                    __builder.AddAttribute(490, "step", "0.01");
                    __builder.AddAttribute(491, "placeholder", "Manual quote");
                    // The per-kg price binds with the invariant culture. The "Manual quote"
                    // placeholder appears when the field holds no value, which per the text above
                    // means this flavour has no default rate.
                    __builder.AddAttribute(492, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(row.Price, System.Globalization.CultureInfo.InvariantCulture));
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(493, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => row.Price = __value, row.Price, System.Globalization.CultureInfo.InvariantCulture));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.AddAttribute(494, "b-o4knfzq4z6");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(495, "button");
                    __builder.AddAttribute(496, "class", "remove-row");
                    // Remove takes the row out of _flavourRows at once. That also drops its row
                    // from the weight-price table below, since both loops read the same list. The
                    // removal exists only in page state until a save.
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(497, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => this._flavourRows.Remove(row))));
                    __builder.AddAttribute(498, "aria-label", "Remove flavour");
                    __builder.AddAttribute(499, "b-o4knfzq4z6");
                    __builder.AddContent(500, "Remove");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }

                __builder.CloseElement();
                __builder.AddMarkupContent(501, "\r\n                        ");
                __builder.AddMarkupContent(502, "<h4 b-o4knfzq4z6>Exact prices by weight (₹ per cake)</h4>");
                __builder.AddMarkupContent(503, "<p b-o4knfzq4z6>Leave a cell blank to use the per-kg rate. If both are blank, the order needs a manual quote. Save new cake sizes below before pricing them here.</p>\r\n                        ");
                __builder.OpenElement(504, "div");
                __builder.AddAttribute(505, "class", "weight-price-table");
                __builder.AddAttribute(506, "b-o4knfzq4z6");
                __builder.OpenElement(507, "table");
                __builder.AddAttribute(508, "b-o4knfzq4z6");
                __builder.OpenElement(509, "thead");
                __builder.AddAttribute(510, "b-o4knfzq4z6");
                __builder.OpenElement(511, "tr");
                __builder.AddAttribute(512, "b-o4knfzq4z6");
                __builder.AddMarkupContent(513, "<th b-o4knfzq4z6>Flavour</th>");
                // Table columns come from the saved _settings.CakeSizes, not from the _sizeRows
                // edited further down. A size added below appears here only once it is part of
                // _settings. With no sizes, only the Flavour column is rendered.
                foreach (var size in (this._settings?.CakeSizes ?? Array.Empty<CustomOrderCakeSizeOption>()))
                {
                    __builder.OpenElement(514, "th");
                    __builder.AddAttribute(515, "b-o4knfzq4z6");
                    __builder.AddContent(516, size.Label);
                    __builder.CloseElement();
                }

                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(517, "tbody");
                __builder.AddAttribute(518, "b-o4knfzq4z6");
                // Rows reuse _flavourRows, so a flavour added above appears here at once with
                // empty cells. Its header cell shows the current Name.
                foreach (var row in this._flavourRows)
                {
                    __builder.OpenElement(519, "tr");
                    __builder.AddAttribute(520, "b-o4knfzq4z6");
                    __builder.OpenElement(521, "th");
                    __builder.AddAttribute(522, "b-o4knfzq4z6");
                    __builder.AddContent(523, row.Name);
                    __builder.CloseElement();
                    foreach (var size in (this._settings?.CakeSizes ?? Array.Empty<CustomOrderCakeSizeOption>()))
                    {
                        __builder.OpenElement(524, "td");
                        __builder.AddAttribute(525, "b-o4knfzq4z6");
                        __builder.OpenElement(526, "input");
                        __builder.AddAttribute(527, "type", "number");
                        __builder.AddAttribute(528, "min", "0");
                        __builder.AddAttribute(529, "max", "1000000");
                        __builder.AddAttribute(530, "step", "0.01");
        // The cell shows this row's exact price for the size, looked up by the size's WeightKg in
        // row.Weights and formatted with the invariant culture, so 850.5 becomes "850.5". With no
        // entry the box is empty and shows the "Use default" placeholder. Prices are keyed by
        // weight, so sizes sharing a WeightKg share one price.
        __builder.AddAttribute(531, "value", row.Weights.TryGetValue(size.WeightKg, out var weight) ? weight.ToString(System.Globalization.CultureInfo.InvariantCulture) : "");
                        // A custom handler is used here instead of a binder because a blank cell
                        // must remove the entry rather than store zero. The callback is created
                        // with this component as receiver, so the page re-renders after each
                        // change.
                        __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(532, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, e =>
                        {
                            // Text that parses as a decimal under the invariant culture is stored.
                            // For example, "1200" sets Weights[WeightKg] to 1200. An empty box or
                            // unparsable text removes the key instead, so that cell falls back to
                            // the per-kg rate. The change stays in memory until SaveFlavours.
                            if (e.Value is string s && decimal.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, out var value))
                                row.Weights[size.WeightKg] = value;
                            else
                                row.Weights.Remove(size.WeightKg);
                        }));
                        // The accessible label names both the flavour and the size, for example a
                        // row name followed by the size label and "full cake price". This is
                        // needed because the grid cells themselves carry no visible labels.
                        __builder.AddAttribute(533, "aria-label", row.Name + ", " + size.Label + ", full cake price");
                        __builder.AddAttribute(534, "placeholder", "Use default");
                        __builder.AddAttribute(535, "b-o4knfzq4z6");
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }

                    __builder.CloseElement();
                }

                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(536, "\r\n                        ");
                __builder.OpenElement(537, "footer");
                __builder.AddAttribute(538, "b-o4knfzq4z6");
                __builder.OpenElement(539, "button");
                __builder.AddAttribute(540, "class", "secondary-action");
                // A new row gets an Id one above the largest existing Id, or 1 when the list is
                // empty. Ids 1, 2 and 5 therefore give 6. Taking the maximum instead of the count
                // keeps Ids distinct after rows have been removed. SortOrder is the row count plus
                // one, and the row starts active.
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(541, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => this._flavourRows.Add(new() { Id = (this._flavourRows.Count == 0 ? 0 : this._flavourRows.Max(item => item.Id)) + 1, SortOrder = this._flavourRows.Count + 1, Active = true }))));
                __builder.AddAttribute(542, "b-o4knfzq4z6");
                __builder.AddContent(543, "+ Add flavour");
                __builder.CloseElement();
                __builder.OpenElement(544, "button");
                __builder.AddAttribute(545, "class", "primary-action");
                // Until SaveFlavours runs, names, per-kg rates and exact weight prices exist only
                // in _flavourRows and the rows' Weights dictionaries.
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(546, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.SaveFlavours)));
                __builder.AddAttribute(547, "b-o4knfzq4z6");
                __builder.AddMarkupContent(548, "Save flavours & prices");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(549, "\r\n                    ");
                __builder.OpenElement(550, "div");
                __builder.AddAttribute(551, "class", "configuration-form");
                __builder.AddAttribute(552, "b-o4knfzq4z6");
                __builder.AddMarkupContent(553, "<header b-o4knfzq4z6><h3 b-o4knfzq4z6>Cake sizes</h3><p b-o4knfzq4z6>Set the weights available to order. Serving guidance is approximate.</p></header>");
                foreach (var row in this._sizeRows)
                {
                    __builder.OpenElement(554, "div");
                    __builder.AddAttribute(555, "class", "cake-size-edit");
                    __builder.AddAttribute(556, "b-o4knfzq4z6");
                    // The key serves the same purpose as for flavour rows. Removing a size keeps
                    // the typed text of the remaining sizes attached to the right rows.
                    __builder.SetKey(row);
                    __builder.OpenElement(557, "label");
                    __builder.AddAttribute(558, "b-o4knfzq4z6");
                    __builder.AddContent(559, "Display name");
                    __builder.OpenElement(560, "input");
                    __builder.AddAttribute(561, "placeholder", "1 kg");
                    __builder.AddAttribute(562, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(row.Label, null));
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(563, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => row.Label = __value, row.Label, null));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.AddAttribute(564, "b-o4knfzq4z6");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(565, "label");
                    __builder.AddAttribute(566, "b-o4knfzq4z6");
                    __builder.AddContent(567, "Weight (kg)");
                    __builder.OpenElement(568, "input");
                    __builder.AddAttribute(569, "type", "number");
                    __builder.AddAttribute(570, "min", "0.1");
                    __builder.AddAttribute(571, "step", "0.1");
                    // Weight binds with the invariant culture, so the decimal point is a dot
                    // whatever the user's locale. The step of 0.1 makes the spinner move in tenths
                    // of a kilogram.
                    __builder.AddAttribute(572, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(row.Weight, System.Globalization.CultureInfo.InvariantCulture));
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(573, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => row.Weight = __value, row.Weight, System.Globalization.CultureInfo.InvariantCulture));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.AddAttribute(574, "b-o4knfzq4z6");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(575, "label");
                    __builder.AddAttribute(576, "b-o4knfzq4z6");
                    __builder.AddContent(577, "Approx. servings");
                    __builder.OpenElement(578, "input");
                    __builder.AddAttribute(579, "type", "number");
                    __builder.AddAttribute(580, "min", "1");
                    // Servings binds with the invariant culture. The min of 1 only guides the
                    // browser.
                    __builder.AddAttribute(581, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(row.Servings, System.Globalization.CultureInfo.InvariantCulture));
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(582, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => row.Servings = __value, row.Servings, System.Globalization.CultureInfo.InvariantCulture));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.AddAttribute(583, "b-o4knfzq4z6");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(584, "label");
                    __builder.AddAttribute(585, "b-o4knfzq4z6");
                    __builder.AddContent(586, "Description");
                    __builder.OpenElement(587, "input");
                    __builder.AddAttribute(588, "placeholder", "Optional");
                    __builder.AddAttribute(589, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(row.Description, null));
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(590, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => row.Description = __value, row.Description, null));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.AddAttribute(591, "b-o4knfzq4z6");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(592, "button");
                    __builder.AddAttribute(593, "class", "remove-row");
                    // Removing a size affects only _sizeRows. The price table above keeps its
                    // columns, because it reads the saved _settings.CakeSizes.
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(594, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => this._sizeRows.Remove(row))));
                    __builder.AddAttribute(595, "aria-label", "Remove cake size");
                    __builder.AddAttribute(596, "b-o4knfzq4z6");
                    __builder.AddContent(597, "Remove");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }

                __builder.OpenElement(598, "footer");
                __builder.AddAttribute(599, "b-o4knfzq4z6");
                __builder.OpenElement(600, "button");
                __builder.AddAttribute(601, "class", "secondary-action");
                // New sizes use the same Id rule as flavours: one above the current maximum, or 1
                // for an empty list. SortOrder is the row count plus one.
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(602, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => this._sizeRows.Add(new() { Id = (this._sizeRows.Count == 0 ? 0 : this._sizeRows.Max(item => item.Id)) + 1, SortOrder = this._sizeRows.Count + 1, Active = true }))));
                __builder.AddAttribute(603, "b-o4knfzq4z6");
                __builder.AddContent(604, "+ Add size");
                __builder.CloseElement();
                __builder.OpenElement(605, "button");
                __builder.AddAttribute(606, "class", "primary-action");
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(607, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.SaveCakeSizes)));
                __builder.AddAttribute(608, "b-o4knfzq4z6");
                __builder.AddContent(609, "Save sizes");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else if (this._settingsSection == "delivery")
            {
                __builder.OpenElement(610, "div");
                __builder.AddAttribute(611, "class", "configuration-form");
                __builder.AddAttribute(612, "b-o4knfzq4z6");
                __builder.AddMarkupContent(613, "<header b-o4knfzq4z6><h3 b-o4knfzq4z6>Pickup & home delivery</h3><p b-o4knfzq4z6>Choose the fulfilment options offered by this outlet.</p></header>\r\n                        ");
                __builder.OpenElement(614, "div");
                __builder.AddAttribute(615, "class", "configuration-options");
                __builder.AddAttribute(616, "b-o4knfzq4z6");
                __builder.OpenElement(617, "label");
                __builder.AddAttribute(618, "class", "configuration-check");
                __builder.AddAttribute(619, "b-o4knfzq4z6");
                __builder.OpenElement(620, "input");
                __builder.AddAttribute(621, "type", "checkbox");
                // Pickup and home delivery are two independent checkboxes. This form lets either,
                // both or neither be ticked before saving.
                __builder.AddAttribute(622, "checked", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._rulePickup, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(623, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._rulePickup = __value, this._rulePickup, null));
                __builder.SetUpdatesAttributeName("checked");
                __builder.AddAttribute(624, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.AddMarkupContent(625, "<b b-o4knfzq4z6>Store pickup</b>");
                __builder.CloseElement();
                __builder.OpenElement(626, "label");
                __builder.AddAttribute(627, "class", "configuration-check");
                __builder.AddAttribute(628, "b-o4knfzq4z6");
                __builder.OpenElement(629, "input");
                __builder.AddAttribute(630, "type", "checkbox");
                __builder.AddAttribute(631, "checked", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._ruleDelivery, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(632, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._ruleDelivery = __value, this._ruleDelivery, null));
                __builder.SetUpdatesAttributeName("checked");
                __builder.AddAttribute(633, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.AddMarkupContent(634, "<b b-o4knfzq4z6>Home delivery</b>");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(635, "\r\n                        ");
                __builder.OpenElement(636, "div");
                __builder.AddAttribute(637, "class", "configuration-fields");
                __builder.AddAttribute(638, "b-o4knfzq4z6");
                __builder.OpenElement(639, "label");
                __builder.AddAttribute(640, "b-o4knfzq4z6");
                __builder.AddContent(641, "Free delivery radius (km)");
                __builder.OpenElement(642, "input");
                __builder.AddAttribute(643, "type", "number");
                __builder.AddAttribute(644, "min", "0");
                __builder.AddAttribute(645, "step", "0.1");
                // The free radius is in kilometres with tenth steps and binds with the invariant
                // culture.
                __builder.AddAttribute(646, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._ruleRadius, System.Globalization.CultureInfo.InvariantCulture));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(647, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._ruleRadius = __value, this._ruleRadius, System.Globalization.CultureInfo.InvariantCulture));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(648, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(649, "label");
                __builder.AddAttribute(650, "b-o4knfzq4z6");
                __builder.AddMarkupContent(651, "Additional distance (₹ per km)");
                __builder.OpenElement(652, "input");
                __builder.AddAttribute(653, "type", "number");
                __builder.AddAttribute(654, "min", "0");
                __builder.AddAttribute(655, "step", "0.01");
                // The fee is a rate per kilometre beyond the free radius, bound with the invariant
                // culture.
                __builder.AddAttribute(656, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._ruleFee, System.Globalization.CultureInfo.InvariantCulture));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(657, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._ruleFee = __value, this._ruleFee, System.Globalization.CultureInfo.InvariantCulture));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(658, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(659, "\r\n                        ");
                __builder.OpenElement(660, "footer");
                __builder.AddAttribute(661, "b-o4knfzq4z6");
                __builder.OpenElement(662, "button");
                __builder.AddAttribute(663, "class", "primary-action");
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(664, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.SaveRules)));
                __builder.AddAttribute(665, "b-o4knfzq4z6");
                __builder.AddContent(666, "Save delivery rules");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(667, "\r\n                    ");
                __builder.OpenElement(668, "div");
                __builder.AddAttribute(669, "class", "configuration-form");
                __builder.AddAttribute(670, "b-o4knfzq4z6");
                __builder.AddMarkupContent(671, "<h3 b-o4knfzq4z6>Delivery price calculator</h3>");
                __builder.AddMarkupContent(672, "<p b-o4knfzq4z6>Charge = distance beyond the free radius × rate per km. Example: 5 km distance, 2 km free, ₹20/km = ₹60.</p>");
                __builder.OpenElement(673, "label");
                __builder.AddAttribute(674, "b-o4knfzq4z6");
                __builder.AddContent(675, "Example delivery distance (km)");
                __builder.OpenElement(676, "input");
                __builder.AddAttribute(677, "type", "number");
                __builder.AddAttribute(678, "min", "0");
                __builder.AddAttribute(679, "step", "0.1");
                // _exampleDistance feeds only the preview figure below. It binds on change, so the
                // figure updates when the input commits its value, not on each keystroke.
                __builder.AddAttribute(680, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._exampleDistance, System.Globalization.CultureInfo.InvariantCulture));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(681, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._exampleDistance = __value, this._exampleDistance, System.Globalization.CultureInfo.InvariantCulture));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(682, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(683, "p");
                __builder.AddAttribute(684, "b-o4knfzq4z6");
                __builder.AddContent(685, "With your rules: ");
                __builder.OpenElement(686, "strong");
                __builder.AddAttribute(687, "b-o4knfzq4z6");
                // DeliveryExample is evaluated on every render and formatted by Money. Following
                // the formula text above, 5 km with 2 km free at 20 per km gives (5 − 2) × 20 =
                // 60.
                __builder.AddContent(688, Money(this.DeliveryExample));
                __builder.CloseElement();
                __builder.AddContent(689, ". Set the free radius to 0 to charge from the first kilometre.");
                __builder.CloseElement();
                __builder.AddMarkupContent(690, "<p b-o4knfzq4z6>Enter this calculated amount in the order’s Delivery fee or Quote field after verifying travel distance. GPS distance and fees are not applied automatically.</p>");
                __builder.CloseElement();
                __builder.AddMarkupContent(691, "\r\n                    ");
                __builder.OpenElement(692, "div");
                __builder.AddAttribute(693, "class", "configuration-form");
                __builder.AddAttribute(694, "b-o4knfzq4z6");
                __builder.AddMarkupContent(695, "<header b-o4knfzq4z6><h3 b-o4knfzq4z6>Billing product</h3><p b-o4knfzq4z6>Used for the final invoice, product tax rate and stock.</p></header>");
                __builder.OpenElement(696, "label");
                __builder.AddAttribute(697, "b-o4knfzq4z6");
                __builder.AddContent(698, "Default cake product");
                // This select binds the same _defaultProductId as the menu tab. Its options show
                // only product names, without tax rates.
                __builder.OpenElement(699, "select");
                __builder.AddAttribute(700, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._defaultProductId, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(701, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._defaultProductId = __value, this._defaultProductId, null));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(702, "b-o4knfzq4z6");
                __builder.OpenElement(703, "option");
                __builder.AddAttribute(704, "value");
                __builder.AddAttribute(705, "b-o4knfzq4z6");
                __builder.AddContent(706, "Choose a product");
                __builder.CloseElement();
                foreach (var product in this._products)
                {
                    __builder.OpenElement(707, "option");
                    __builder.AddAttribute(708, "value", product.Id);
                    __builder.AddAttribute(709, "b-o4knfzq4z6");
                    __builder.AddContent(710, product.Name);
                    __builder.CloseElement();
                }

                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(711, "footer");
                __builder.AddAttribute(712, "b-o4knfzq4z6");
                __builder.OpenElement(713, "button");
                __builder.AddAttribute(714, "class", "primary-action");
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(715, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.SaveBillingProduct)));
                __builder.AddAttribute(716, "b-o4knfzq4z6");
                __builder.AddContent(717, "Save billing product");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else if (this._settingsSection == "storage")
            {
                __builder.OpenElement(718, "div");
                __builder.AddAttribute(719, "class", "configuration-form");
                __builder.AddAttribute(720, "b-o4knfzq4z6");
                __builder.AddMarkupContent(721, "<header b-o4knfzq4z6><h3 b-o4knfzq4z6>Reference photo storage</h3><p b-o4knfzq4z6>New uploads are resized to a maximum of 1600 pixels and saved as quality-82 WebP images.</p></header>\r\n                        ");
                __builder.AddMarkupContent(722, "<h4 b-o4knfzq4z6>Photo upload limits</h4>");
                __builder.OpenElement(723, "div");
                __builder.AddAttribute(724, "class", "configuration-fields");
                __builder.AddAttribute(725, "b-o4knfzq4z6");
                __builder.OpenElement(726, "label");
                __builder.AddAttribute(727, "b-o4knfzq4z6");
                __builder.AddContent(728, "Maximum photos per upload");
                __builder.OpenElement(729, "input");
                __builder.AddAttribute(730, "type", "number");
                __builder.AddAttribute(731, "min", "1");
                __builder.AddAttribute(732, "max", "8");
                // _maxPhotos and _maxOriginalMb are edited here, separately from _settings. The
                // photo pickers on this page read _settings.MaxPhotos and
                // _settings.MaxOriginalPhotoMb, so a new limit affects them only once it is part
                // of _settings.
                __builder.AddAttribute(733, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._maxPhotos, System.Globalization.CultureInfo.InvariantCulture));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(734, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._maxPhotos = __value, this._maxPhotos, System.Globalization.CultureInfo.InvariantCulture));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(735, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(736, "label");
                __builder.AddAttribute(737, "b-o4knfzq4z6");
                __builder.AddContent(738, "Maximum original size (MB per photo)");
                __builder.OpenElement(739, "input");
                __builder.AddAttribute(740, "type", "number");
                __builder.AddAttribute(741, "min", "1");
                __builder.AddAttribute(742, "max", "10");
                __builder.AddAttribute(743, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._maxOriginalMb, System.Globalization.CultureInfo.InvariantCulture));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(744, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._maxOriginalMb = __value, this._maxOriginalMb, System.Globalization.CultureInfo.InvariantCulture));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(745, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(746, "<p b-o4knfzq4z6>Photos are optional. These limits apply to customer bookings, counter orders and design proofs.</p>");
                __builder.OpenElement(747, "button");
                __builder.AddAttribute(748, "class", "primary-action");
                // SaveUploadLimits is the only action in this tab for the two limit fields. The
                // retention policy below has its own save button.
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(749, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.SaveUploadLimits)));
                __builder.AddAttribute(750, "b-o4knfzq4z6");
                __builder.AddContent(751, "Save upload limits");
                __builder.CloseElement();
                __builder.AddMarkupContent(752, "\r\n                        ");
                __builder.AddMarkupContent(753, "<p b-o4knfzq4z6>Cleanup removes photos from completed or cancelled orders only. Order details, invoices and payment history remain available.</p>\r\n                        ");
                __builder.OpenElement(754, "label");
                __builder.AddAttribute(755, "b-o4knfzq4z6");
                __builder.AddContent(756, "Photo retention policy");
                __builder.OpenElement(757, "select");
                __builder.AddAttribute(758, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._retentionHours, null));
                // The retention select binds an int through an inferred setter, so the chosen
                // option's text value is parsed to a whole number of hours. Options map to days
                // times 24: 168 is 7 × 24, 720 is 30 × 24, 2160 is 90 × 24, 4320 is 180 × 24 and
                // 8760 is 365 × 24.
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(759, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredBindSetter<System.Int32>(__value => this._retentionHours = __value, this._retentionHours), this._retentionHours, null));

                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(760, "b-o4knfzq4z6");
                __builder.OpenElement(761, "option");
                __builder.AddAttribute(762, "value", "24");
                __builder.AddAttribute(763, "b-o4knfzq4z6");
                __builder.AddContent(764, "24 hours");
                __builder.CloseElement();
                __builder.OpenElement(765, "option");
                __builder.AddAttribute(766, "value", "48");
                __builder.AddAttribute(767, "b-o4knfzq4z6");
                __builder.AddContent(768, "48 hours");
                __builder.CloseElement();
                __builder.OpenElement(769, "option");
                __builder.AddAttribute(770, "value", "168");
                __builder.AddAttribute(771, "b-o4knfzq4z6");
                __builder.AddContent(772, "7 days");
                __builder.CloseElement();
                __builder.OpenElement(773, "option");
                __builder.AddAttribute(774, "value", "720");
                __builder.AddAttribute(775, "b-o4knfzq4z6");
                __builder.AddContent(776, "30 days");
                __builder.CloseElement();
                __builder.OpenElement(777, "option");
                __builder.AddAttribute(778, "value", "2160");
                __builder.AddAttribute(779, "b-o4knfzq4z6");
                __builder.AddContent(780, "90 days");
                __builder.CloseElement();
                __builder.OpenElement(781, "option");
                __builder.AddAttribute(782, "value", "4320");
                __builder.AddAttribute(783, "b-o4knfzq4z6");
                __builder.AddContent(784, "180 days");
                __builder.CloseElement();
                __builder.OpenElement(785, "option");
                __builder.AddAttribute(786, "value", "8760");
                __builder.AddAttribute(787, "b-o4knfzq4z6");
                __builder.AddContent(788, "1 year");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(789, "\r\n                        ");
                __builder.AddMarkupContent(790, "<p class=\"configuration-note\" b-o4knfzq4z6>This policy belongs to the selected outlet. It controls which closed-order photos are eligible when cleanup runs.</p>\r\n                        ");
                __builder.OpenElement(791, "footer");
                __builder.AddAttribute(792, "b-o4knfzq4z6");
                __builder.OpenElement(793, "button");
                __builder.AddAttribute(794, "class", "primary-action");
                // Save policy is enabled only while RetentionDirty is true. An unchanged policy
                // therefore cannot be submitted again from here.
                __builder.AddAttribute(795, "disabled", !this.RetentionDirty);
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(796, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.SavePhotoRetention)));
                __builder.AddAttribute(797, "b-o4knfzq4z6");
                __builder.AddContent(798, "Save policy");
                __builder.CloseElement();
                __builder.OpenElement(799, "button");
                __builder.AddAttribute(800, "class", "secondary-action");
                // Preview is disabled while a storage call is running or while the policy has
                // unsaved changes. The status line below asks for a save first in the second case.
                __builder.AddAttribute(801, "disabled", this._storageBusy || this.RetentionDirty);
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(802, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.PreviewStorage)));
                __builder.AddAttribute(803, "b-o4knfzq4z6");
                __builder.AddContent(804, "Preview cleanup");
                __builder.CloseElement();
                __builder.CloseElement();
                if (this.RetentionDirty)
                {
                    __builder.AddMarkupContent(805, "<p role=\"status\" b-o4knfzq4z6>Save this policy before previewing cleanup.</p>");
                }

                // _storage holds the result of the last preview. Byte totals pass through
                // FormatBytes, and nothing is shown until a preview has run.
                if (this._storage is not null)
                {
                    __builder.OpenElement(806, "div");
                    __builder.AddAttribute(807, "class", "storage-totals");
                    __builder.AddAttribute(808, "b-o4knfzq4z6");
                    __builder.OpenElement(809, "span");
                    __builder.AddAttribute(810, "b-o4knfzq4z6");
                    __builder.OpenElement(811, "b");
                    __builder.AddAttribute(812, "b-o4knfzq4z6");
                    __builder.AddContent(813, this._storage.ImageCount);
                    __builder.AddContent(814, " photos");
                    __builder.CloseElement();
                    __builder.AddContent(815, FormatBytes(this._storage.StoredBytes));
                    __builder.AddContent(816, " stored");
                    __builder.CloseElement();
                    __builder.OpenElement(817, "span");
                    __builder.AddAttribute(818, "b-o4knfzq4z6");
                    __builder.OpenElement(819, "b");
                    __builder.AddAttribute(820, "b-o4knfzq4z6");
                    __builder.AddContent(821, this._storage.EligibleImages);
                    __builder.AddContent(822, " eligible");
                    __builder.CloseElement();
                    __builder.AddContent(823, FormatBytes(this._storage.EligibleBytes));
                    __builder.AddContent(824, " can be released");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    // Deleting takes two steps. The preview must report at least one eligible
                    // photo, and the confirmation box must be ticked. The button also stays
                    // disabled while _storageBusy is set, so clicking during a run does nothing.
                    if (this._storage.EligibleImages > 0)
                    {
                        __builder.OpenElement(825, "label");
                        __builder.AddAttribute(826, "class", "configuration-check");
                        __builder.AddAttribute(827, "b-o4knfzq4z6");
                        __builder.OpenElement(828, "input");
                        __builder.AddAttribute(829, "type", "checkbox");
                        __builder.AddAttribute(830, "checked", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._confirmCleanup, null));
                        __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(831, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._confirmCleanup = __value, this._confirmCleanup, null));
                        __builder.SetUpdatesAttributeName("checked");
                        __builder.AddAttribute(832, "b-o4knfzq4z6");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(833, "<span b-o4knfzq4z6>Remove these expired photos permanently from this outlet. They cannot be restored from the studio.</span>");
                        __builder.CloseElement();
                        __builder.OpenElement(834, "button");
                        __builder.AddAttribute(835, "class", "danger-action");
                        __builder.AddAttribute(836, "disabled", !this._confirmCleanup || this._storageBusy);
                        __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(837, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.CleanupPhotos)));
                        __builder.AddAttribute(838, "b-o4knfzq4z6");
                        __builder.AddContent(839, "Delete expired photos");
                        __builder.CloseElement();
                    }
                }

                // The storage message is shown only when it is non-blank. A whitespace-only
                // message is hidden.
                if (!string.IsNullOrWhiteSpace(this._storageMessage))
                {
                    __builder.OpenElement(840, "p");
                    __builder.AddAttribute(841, "role", "status");
                    __builder.AddAttribute(842, "b-o4knfzq4z6");
                    __builder.AddContent(843, this._storageMessage);
                    __builder.CloseElement();
                }

                __builder.CloseElement();
            }

            __builder.CloseElement();
        }
        else if (this._view == "insights")
        {
            __builder.OpenElement(844, "section");
            __builder.AddAttribute(845, "class", "insights-grid");
            __builder.AddAttribute(846, "b-o4knfzq4z6");
            __builder.OpenElement(847, "article");
            __builder.AddAttribute(848, "class", "revenue-card");
            __builder.AddAttribute(849, "b-o4knfzq4z6");
            __builder.AddMarkupContent(850, "<header b-o4knfzq4z6><div b-o4knfzq4z6><span class=\"section-kicker\" b-o4knfzq4z6>CUSTOM ORDER SALES</span><h2 b-o4knfzq4z6>Quoted order value</h2></div><span class=\"period-chip\" b-o4knfzq4z6>Last 30 days</span></header>\r\n                    ");
            __builder.OpenElement(851, "div");
            __builder.AddAttribute(852, "class", "revenue-total");
            __builder.AddAttribute(853, "b-o4knfzq4z6");
            __builder.OpenElement(854, "strong");
            __builder.AddAttribute(855, "b-o4knfzq4z6");
            // QuotedSales and OrderCount come from _report and show zero until it loads.
            __builder.AddContent(856, Money((this._report?.QuotedSales ?? (default(decimal)))));
            __builder.CloseElement();
            __builder.OpenElement(857, "span");
            __builder.AddAttribute(858, "b-o4knfzq4z6");
            __builder.AddMarkupContent(859, "<i class=\"material-icons\" b-o4knfzq4z6>receipt_long</i> ");
            __builder.AddContent(860, (this._report?.OrderCount ?? ((int)0)));
            __builder.AddContent(861, " orders");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(862, "\r\n                    ");
            __builder.OpenElement(863, "div");
            __builder.AddAttribute(864, "class", "bar-chart");
            __builder.AddAttribute(865, "aria-label", "Quoted order value by status");
            __builder.AddAttribute(866, "b-o4knfzq4z6");
            // RevenueBars holds label and percentage pairs. Item2 is written straight into the bar
            // height, so 60 gives height:60% of the chart area, and Item1 is the caption beneath.
            foreach (var bar in this.RevenueBars)
            {
                __builder.OpenElement(867, "div");
                __builder.AddAttribute(868, "b-o4knfzq4z6");
                __builder.OpenElement(869, "i");
                __builder.AddAttribute(870, "style", (object)$"height:{bar.Item2}%");
                __builder.AddAttribute(871, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.OpenElement(872, "small");
                __builder.AddAttribute(873, "b-o4knfzq4z6");
                __builder.AddContent(874, bar.Item1);
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(875, "\r\n                ");
            __builder.OpenElement(876, "article");
            __builder.AddAttribute(877, "class", "mix-card");
            __builder.AddAttribute(878, "b-o4knfzq4z6");
            __builder.AddMarkupContent(879, "<span class=\"section-kicker\" b-o4knfzq4z6>FLAVOUR MIX</span>");
            __builder.AddMarkupContent(880, "<h2 b-o4knfzq4z6>Ordered flavours</h2>");
            // PopularChoices is checked with Any before the loop. An empty set shows the
            // placeholder, and the loop then adds nothing.
            if (!this.PopularChoices.Any())
            {
                __builder.AddMarkupContent(881, "<p class=\"workspace-empty\" b-o4knfzq4z6>Flavour insights appear after your first order.</p>");
            }

            foreach (var choice in this.PopularChoices)
            {
                __builder.OpenElement(882, "div");
                __builder.AddAttribute(883, "class", "mix-row");
                __builder.AddAttribute(884, "b-o4knfzq4z6");
                __builder.OpenElement(885, "span");
                __builder.AddAttribute(886, "b-o4knfzq4z6");
                __builder.AddContent(887, choice.Item1);
                __builder.CloseElement();
                __builder.OpenElement(888, "i");
                __builder.AddAttribute(889, "b-o4knfzq4z6");
                __builder.OpenElement(890, "b");
                // A single Item2 value sets both the bar width and the printed percentage, so 35
                // draws a 35% bar labelled "35%".
                __builder.AddAttribute(891, "style", (object)$"width:{choice.Item2}%");
                __builder.AddAttribute(892, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(893, "strong");
                __builder.AddAttribute(894, "b-o4knfzq4z6");
                __builder.AddContent(895, choice.Item2);
                __builder.AddContent(896, "%");
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.AddMarkupContent(897, "\r\n                ");
            __builder.OpenElement(898, "article");
            __builder.AddAttribute(899, "class", "finance-card");
            __builder.AddAttribute(900, "b-o4knfzq4z6");
            __builder.AddMarkupContent(901, "<span class=\"section-kicker\" b-o4knfzq4z6>ACCOUNTS SNAPSHOT</span>");
            __builder.AddMarkupContent(902, "<h2 b-o4knfzq4z6>Money to collect</h2>");
            __builder.OpenElement(903, "strong");
            __builder.AddAttribute(904, "b-o4knfzq4z6");
            // The finance card reads Outstanding, OrderCount, PaymentsReceived, EstimatedCost and
            // ProjectedGrossMargin from _report. Each falls back to zero before the report loads.
            __builder.AddContent(905, Money((this._report?.Outstanding ?? (default(decimal)))));
            __builder.CloseElement();
            __builder.OpenElement(906, "p");
            __builder.AddAttribute(907, "b-o4knfzq4z6");
            __builder.AddContent(908, "Across ");
            __builder.AddContent(909, (this._report?.OrderCount ?? ((int)0)));
            __builder.AddContent(910, " custom orders");
            __builder.CloseElement();
            __builder.OpenElement(911, "div");
            __builder.AddAttribute(912, "b-o4knfzq4z6");
            __builder.OpenElement(913, "span");
            __builder.AddAttribute(914, "b-o4knfzq4z6");
            __builder.AddContent(915, "Advances received ");
            __builder.OpenElement(916, "b");
            __builder.AddAttribute(917, "b-o4knfzq4z6");
            __builder.AddContent(918, Money((this._report?.PaymentsReceived ?? (default(decimal)))));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.OpenElement(919, "span");
            __builder.AddAttribute(920, "b-o4knfzq4z6");
            __builder.AddContent(921, "Estimated ingredient cost ");
            __builder.OpenElement(922, "b");
            __builder.AddAttribute(923, "b-o4knfzq4z6");
            __builder.AddContent(924, Money((this._report?.EstimatedCost ?? (default(decimal)))));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.OpenElement(925, "span");
            __builder.AddAttribute(926, "b-o4knfzq4z6");
            __builder.AddContent(927, "Projected gross margin ");
            __builder.OpenElement(928, "b");
            __builder.AddAttribute(929, "class", "positive");
            __builder.AddAttribute(930, "b-o4knfzq4z6");
            __builder.AddContent(931, Money((this._report?.ProjectedGrossMargin ?? (default(decimal)))));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(932, "section");
            __builder.AddAttribute(933, "class", "orders-panel");
            __builder.AddAttribute(934, "b-o4knfzq4z6");
            __builder.OpenElement(935, "div");
            __builder.AddAttribute(936, "class", "request-inbox");
            __builder.AddAttribute(937, "aria-label", "Order inbox");
            __builder.AddAttribute(938, "b-o4knfzq4z6");
            __builder.OpenElement(939, "button");
            // Each inbox shortcut sets _statusFilter to a status string and clears _from and _to,
            // so picking a shortcut also drops any date filter. These are plain assignments, and
            // FilteredOrders picks them up on the re-render that follows.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(940, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => {
                this._statusFilter = "Enquiry";
                this._from = null;
                this._to = null;
            }
)));
            __builder.AddAttribute(941, "b-o4knfzq4z6");
            __builder.AddMarkupContent(942, "New requests · ");
            __builder.AddContent(943, this.Orders.Count(order => order.Status == "Enquiry"));
            __builder.CloseElement();
            __builder.OpenElement(944, "button");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(945, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => {
                this._statusFilter = "Awaiting outlet sync";
                this._from = null;
                this._to = null;
            }
)));
            __builder.AddAttribute(946, "b-o4knfzq4z6");
            __builder.AddMarkupContent(947, "Awaiting acceptance · ");
            __builder.AddContent(948, this.Orders.Count(order => order.Status == "Awaiting outlet sync"));
            __builder.CloseElement();
            __builder.OpenElement(949, "button");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(950, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => {
                this._statusFilter = "Ready";
                this._from = null;
                this._to = null;
            }
)));
            __builder.AddAttribute(951, "b-o4knfzq4z6");
            __builder.AddMarkupContent(952, "Ready for handover · ");
            __builder.AddContent(953, this.Orders.Count(order => order.Status is "Ready" or "OutForDelivery"));
            __builder.CloseElement();
            __builder.OpenElement(954, "button");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(955, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => {
                // An empty _statusFilter means all statuses. It matches the select's "All
                // statuses" option, whose value is also empty.
                this._statusFilter = "";
                this._from = null;
                this._to = null;
            }
)));
            __builder.AddAttribute(956, "b-o4knfzq4z6");
            __builder.AddMarkupContent(957, "All orders · ");
            __builder.AddContent(958, this.Orders.Count);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(959, "\r\n                ");
            __builder.AddMarkupContent(960, "<p class=\"inbox-help\" b-o4knfzq4z6>Online requests appear here immediately as Awaiting outlet sync. Connect the outlet's primary Hub to import them before quoting or processing. Refresh to check progress.</p>\r\n                ");
            __builder.OpenElement(961, "header");
            __builder.AddAttribute(962, "class", "panel-head");
            __builder.AddAttribute(963, "b-o4knfzq4z6");
            __builder.OpenElement(964, "div");
            __builder.AddAttribute(965, "b-o4knfzq4z6");
            __builder.OpenElement(966, "span");
            __builder.AddAttribute(967, "class", "section-kicker");
            __builder.AddAttribute(968, "b-o4knfzq4z6");
            // The kicker, title and description are computed members evaluated on each render.
            // They change with the page state they depend on.
            __builder.AddContent(969, this.ViewKicker);
            __builder.CloseElement();
            __builder.OpenElement(970, "h2");
            __builder.AddAttribute(971, "b-o4knfzq4z6");
            __builder.AddContent(972, this.ViewTitle);
            __builder.CloseElement();
            __builder.OpenElement(973, "p");
            __builder.AddAttribute(974, "b-o4knfzq4z6");
            __builder.AddContent(975, this.ViewDescription);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(976, "\r\n                    ");
            __builder.OpenElement(977, "div");
            __builder.AddAttribute(978, "class", "filters");
            __builder.AddAttribute(979, "b-o4knfzq4z6");
            __builder.OpenElement(980, "label");
            __builder.AddAttribute(981, "b-o4knfzq4z6");
            __builder.AddMarkupContent(982, "<span class=\"material-icons\" b-o4knfzq4z6>search</span>");
            __builder.OpenElement(983, "input");
            __builder.AddAttribute(984, "placeholder", "Search name, mobile or order");
            __builder.AddAttribute(985, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._search, null));
            // This input binds on input rather than change, so _search updates on every keystroke.
            // FilteredOrders is re-evaluated on each re-render, which narrows the grid as the user
            // types.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(986, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._search = __value, this._search, null));
            __builder.SetUpdatesAttributeName("value");
            __builder.AddAttribute(987, "b-o4knfzq4z6");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.OpenElement(988, "select");
            __builder.AddAttribute(989, "aria-label", "Order status");
            // The select binds the same _statusFilter that the inbox buttons set, so choosing a
            // shortcut updates the selected option, and the reverse is also true.
            __builder.AddAttribute(990, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._statusFilter, null));
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(991, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._statusFilter = __value, this._statusFilter, null));
            __builder.SetUpdatesAttributeName("value");
            __builder.AddAttribute(992, "b-o4knfzq4z6");
            __builder.OpenElement(993, "option");
            __builder.AddAttribute(994, "value");
            __builder.AddAttribute(995, "b-o4knfzq4z6");
            __builder.AddContent(996, "All statuses");
            __builder.CloseElement();
            // Options list the distinct statuses found in Orders, sorted by the default string
            // comparer. They carry no value attribute, so the browser uses each option's text, the
            // status itself, as its value. A status with no loaded order, such as Enquiry when
            // none exist, has no option here.
            foreach (var status in this.Orders.Select(order => order.Status).Distinct().OrderBy(status => status))
            {
                __builder.OpenElement(997, "option");
                __builder.AddAttribute(998, "b-o4knfzq4z6");
                __builder.AddContent(999, status);
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.OpenElement(1000, "button");
            // Refresh calls LoadOrdersAsync, which the callback awaits, so the page re-renders
            // once it completes. The workspace's OnChanged calls the same method.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(1001, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.LoadOrdersAsync)));
            __builder.AddAttribute(1002, "b-o4knfzq4z6");
            __builder.AddMarkupContent(1003, "<span class=\"material-icons\" b-o4knfzq4z6>refresh</span>Refresh");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(1004, "\r\n\r\n                ");
            __builder.OpenElement(1005, "div");
            __builder.AddAttribute(1006, "class", "date-rail");
            __builder.AddAttribute(1007, "b-o4knfzq4z6");
            // Days yields 5-tuples. Item1 is the date passed to SetDateRangeAsync, Item2 to Item4
            // are display texts, and Item5 marks the selected day. A click sets both ends of the
            // range to that day, making a single-day filter.
            foreach (var day in this.Days)
            {
                __builder.OpenElement(1008, "button");
                __builder.AddAttribute(1009, "class", day.Item5 ? "selected" : null);
                // SetDateRangeAsync is called inside a plain Action, so its returned task is not
                // awaited. The immediate re-render happens before any awaited work inside it
                // finishes.
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(1010, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => this.SetDateRangeAsync(day.Item1, day.Item1))));
                __builder.AddAttribute(1011, "b-o4knfzq4z6");
                __builder.OpenElement(1012, "small");
                __builder.AddAttribute(1013, "b-o4knfzq4z6");
                __builder.AddContent(1014, day.Item2);
                __builder.CloseElement();
                __builder.OpenElement(1015, "strong");
                __builder.AddAttribute(1016, "b-o4knfzq4z6");
                __builder.AddContent(1017, day.Item3);
                __builder.CloseElement();
                __builder.OpenElement(1018, "span");
                __builder.AddAttribute(1019, "b-o4knfzq4z6");
                __builder.AddContent(1020, day.Item4);
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.AddMarkupContent(1021, "\r\n\r\n                ");
            __builder.OpenElement(1022, "button");
            __builder.AddAttribute(1023, "class", "clear-date");
            // Passing null for both ends clears the date filter. The count beside it is the size
            // of the full Orders set, not of the filtered list.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(1024, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => this.SetDateRangeAsync(null, null))));
            __builder.AddAttribute(1025, "b-o4knfzq4z6");
            __builder.AddMarkupContent(1026, "All dates · ");
            __builder.AddContent(1027, this.Orders.Count);
            __builder.AddContent(1028, " orders");
            __builder.CloseElement();
            // The empty-state message depends on FilteredOrders. The grid container below is still
            // rendered, empty, in that case.
            if (!this.FilteredOrders.Any())
            {
                __builder.AddMarkupContent(1029, "<div class=\"workspace-empty\" b-o4knfzq4z6><h3 b-o4knfzq4z6>No orders to show</h3><p b-o4knfzq4z6>Create an order, or change your date and status filters.</p></div>");
            }

            __builder.OpenElement(1030, "div");
            __builder.AddAttribute(1031, "class", "order-grid");
            __builder.AddAttribute(1032, "b-o4knfzq4z6");
            // FilteredOrders is enumerated twice per render: once by Any above and once by this
            // loop.
            foreach (var order in this.FilteredOrders)
            {
                __builder.OpenElement(1033, "article");
                __builder.AddAttribute(1034, "class", "order-card");
                __builder.AddAttribute(1035, "b-o4knfzq4z6");
                __builder.OpenElement(1036, "div");
                // order.Tone is appended as a class suffix on the accent bar, the status pill and
                // the cake visual, so its values must match class names in the scoped stylesheet.
                __builder.AddAttribute(1037, "class", "order-accent " + order.Tone);
                __builder.AddAttribute(1038, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.AddMarkupContent(1039, "\r\n                            ");
                __builder.OpenElement(1040, "header");
                __builder.AddAttribute(1041, "b-o4knfzq4z6");
                __builder.OpenElement(1042, "div");
                __builder.AddAttribute(1043, "class", "order-number");
                __builder.AddAttribute(1044, "b-o4knfzq4z6");
                __builder.OpenElement(1045, "span");
                __builder.AddAttribute(1046, "b-o4knfzq4z6");
                __builder.AddContent(1047, order.Number);
                __builder.CloseElement();
                __builder.OpenElement(1048, "small");
                __builder.AddAttribute(1049, "b-o4knfzq4z6");
                __builder.AddContent(1050, order.Source);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1051, "span");
                __builder.AddAttribute(1052, "class", "status " + order.Tone);
                __builder.AddAttribute(1053, "b-o4knfzq4z6");
                __builder.AddContent(1054, order.Status);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(1055, "\r\n                            ");
                __builder.OpenElement(1056, "div");
                __builder.AddAttribute(1057, "class", "customer-row");
                __builder.AddAttribute(1058, "b-o4knfzq4z6");
                __builder.OpenElement(1059, "span");
                __builder.AddAttribute(1060, "class", "avatar");
                __builder.AddAttribute(1061, "b-o4knfzq4z6");
                __builder.AddContent(1062, Initials(order.Customer));
                __builder.CloseElement();
                __builder.OpenElement(1063, "div");
                __builder.AddAttribute(1064, "b-o4knfzq4z6");
                __builder.OpenElement(1065, "h3");
                __builder.AddAttribute(1066, "b-o4knfzq4z6");
                __builder.AddContent(1067, order.Customer);
                __builder.CloseElement();
                __builder.OpenElement(1068, "p");
                __builder.AddAttribute(1069, "b-o4knfzq4z6");
                __builder.AddMarkupContent(1070, "<span class=\"material-icons\" b-o4knfzq4z6>call</span>");
                __builder.AddContent(1071, order.Phone);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1072, "a");
                // The call link prefixes the phone text with "tel:", letting devices that handle
                // that scheme start a call.
                __builder.AddAttribute(1073, "href", "tel:" + order.Phone);
                __builder.AddAttribute(1074, "aria-label", "Call customer");
                __builder.AddAttribute(1075, "b-o4knfzq4z6");
                __builder.AddMarkupContent(1076, "<span class=\"material-icons\" b-o4knfzq4z6>call</span>");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(1077, "\r\n                            ");
                __builder.OpenElement(1078, "div");
                __builder.AddAttribute(1079, "class", "cake-spec");
                __builder.AddAttribute(1080, "b-o4knfzq4z6");
                __builder.OpenElement(1081, "span");
                __builder.AddAttribute(1082, "class", "cake-visual " + order.Tone);
                __builder.AddAttribute(1083, "b-o4knfzq4z6");
                __builder.AddMarkupContent(1084, "<i class=\"material-icons\" b-o4knfzq4z6>cake</i>");
                __builder.CloseElement();
                __builder.OpenElement(1085, "div");
                __builder.AddAttribute(1086, "b-o4knfzq4z6");
                __builder.OpenElement(1087, "strong");
                __builder.AddAttribute(1088, "b-o4knfzq4z6");
                __builder.AddContent(1089, order.Title);
                __builder.CloseElement();
                __builder.OpenElement(1090, "p");
                __builder.AddAttribute(1091, "b-o4knfzq4z6");
                __builder.AddContent(1092, order.Flavour);
                __builder.AddMarkupContent(1093, " · ");
                __builder.AddContent(1094, order.Weight);
                __builder.AddMarkupContent(1095, " · ");
                __builder.AddContent(1096, order.Servings);
                __builder.AddContent(1097, " servings");
                __builder.CloseElement();
                __builder.OpenElement(1098, "small");
                __builder.AddAttribute(1099, "b-o4knfzq4z6");
                __builder.AddMarkupContent(1100, "“");
                __builder.AddContent(1101, order.Message);
                __builder.AddMarkupContent(1102, "”");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(1103, "\r\n                            ");
                __builder.OpenElement(1104, "div");
                __builder.AddAttribute(1105, "class", "promise");
                __builder.AddAttribute(1106, "b-o4knfzq4z6");
                __builder.OpenElement(1107, "div");
                __builder.AddAttribute(1108, "b-o4knfzq4z6");
                __builder.AddMarkupContent(1109, "<span class=\"material-icons\" b-o4knfzq4z6>event</span>");
                __builder.OpenElement(1110, "p");
                __builder.AddAttribute(1111, "b-o4knfzq4z6");
                __builder.AddMarkupContent(1112, "<small b-o4knfzq4z6>Promise date</small>");
                __builder.OpenElement(1113, "strong");
                __builder.AddAttribute(1114, "b-o4knfzq4z6");
                __builder.AddContent(1115, order.Promise);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1116, "div");
                __builder.AddAttribute(1117, "b-o4knfzq4z6");
                __builder.AddMarkupContent(1118, "<span class=\"material-icons\" b-o4knfzq4z6>storefront</span>");
                __builder.OpenElement(1119, "p");
                __builder.AddAttribute(1120, "b-o4knfzq4z6");
                __builder.AddMarkupContent(1121, "<small b-o4knfzq4z6>Fulfilment</small>");
                __builder.OpenElement(1122, "strong");
                __builder.AddAttribute(1123, "b-o4knfzq4z6");
                __builder.AddContent(1124, order.Fulfilment);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(1125, "\r\n                            ");
                __builder.OpenElement(1126, "div");
                __builder.AddAttribute(1127, "class", "progress-line");
                __builder.AddAttribute(1128, "b-o4knfzq4z6");
                __builder.OpenElement(1129, "span");
                __builder.AddAttribute(1130, "b-o4knfzq4z6");
                __builder.OpenElement(1131, "i");
                // Progress is interpolated as a percentage width, so 50 fills half the progress
                // track.
                __builder.AddAttribute(1132, "style", (object)$"width:{order.Progress}%");
                __builder.AddAttribute(1133, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1134, "small");
                __builder.AddAttribute(1135, "b-o4knfzq4z6");
                __builder.AddContent(1136, order.NextStep);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(1137, "\r\n                            ");
                __builder.OpenElement(1138, "footer");
                __builder.AddAttribute(1139, "b-o4knfzq4z6");
                __builder.OpenElement(1140, "div");
                __builder.AddAttribute(1141, "b-o4knfzq4z6");
                __builder.AddMarkupContent(1142, "<small b-o4knfzq4z6>Order value</small>");
                __builder.OpenElement(1143, "strong");
                __builder.AddAttribute(1144, "b-o4knfzq4z6");
                // Orders still in "Awaiting outlet sync" show "Not quoted" instead of a total.
                // Their balance column reads "Request received" and "Awaiting outlet". For every
                // other order the label is "Balance due" when Balance is above zero, and "Paid in
                // full" otherwise, which includes zero and any negative balance.
                __builder.AddContent(1145, order.Status == "Awaiting outlet sync" ? "Not quoted" : Money(order.Total));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1146, "div");
                __builder.AddAttribute(1147, "b-o4knfzq4z6");
                __builder.OpenElement(1148, "small");
                __builder.AddAttribute(1149, "b-o4knfzq4z6");
                __builder.AddContent(1150, order.Status == "Awaiting outlet sync" ? "Request received" : order.Balance > 0m ? "Balance due" : "Paid in full");
                __builder.CloseElement();
                __builder.OpenElement(1151, "strong");
                // The due or paid colour class follows Balance alone. It is applied even to
                // awaiting-sync orders, whose amount text is replaced.
                __builder.AddAttribute(1152, "class", order.Balance > 0m ? "due" : "paid");
                __builder.AddAttribute(1153, "b-o4knfzq4z6");
                __builder.AddContent(1154, order.Status == "Awaiting outlet sync" ? "Awaiting outlet" : Money(order.Balance));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1155, "button");
                // Clicking a card opens the order through OpenOrderAsync. Only the button text
                // differs for orders awaiting outlet sync.
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(1156, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(() => this.OpenOrderAsync(order))));
                __builder.AddAttribute(1157, "b-o4knfzq4z6");
                __builder.AddContent(1158, order.Status == "Awaiting outlet sync" ? "Sync information" : "View order");
                __builder.AddMarkupContent(1159, "<span class=\"material-icons\" b-o4knfzq4z6>arrow_forward</span>");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.CloseElement();
        }

        __builder.CloseElement();
        __builder.CloseElement();
        if (this._showNewOrder)
        {
            __builder.OpenElement(1160, "div");
            __builder.AddAttribute(1161, "class", "drawer-backdrop");
            // The backdrop, the close icon and the Cancel button all call CloseNewOrder, giving
            // the drawer three ways to close.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(1162, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(this.CloseNewOrder)));
            __builder.AddAttribute(1163, "b-o4knfzq4z6");
            __builder.CloseElement();
            __builder.AddMarkupContent(1164, "\r\n    ");
            __builder.OpenElement(1165, "aside");
            __builder.AddAttribute(1166, "class", "order-drawer");
            __builder.AddAttribute(1167, "role", "dialog");
            // The aside is marked as a modal dialog, and aria-labelledby points at the heading
            // with id new-order-title inside it.
            __builder.AddAttribute(1168, "aria-modal", "true");
            __builder.AddAttribute(1169, "aria-labelledby", "new-order-title");
            __builder.AddAttribute(1170, "b-o4knfzq4z6");
            __builder.OpenElement(1171, "header");
            __builder.AddAttribute(1172, "b-o4knfzq4z6");
            __builder.AddMarkupContent(1173, "<div b-o4knfzq4z6><span b-o4knfzq4z6>GALDANO · CELEBRATION STUDIO</span><h2 id=\"new-order-title\" b-o4knfzq4z6>A cake made your way.</h2><p b-o4knfzq4z6>Counter, phone and WhatsApp enquiries in one guided intake.</p></div><img class=\"drawer-illustration\" src=\"/_content/POS.Shared/branding/order-celebration.svg\" alt b-o4knfzq4z6>");
            __builder.OpenElement(1174, "button");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(1175, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(this.CloseNewOrder)));
            __builder.AddAttribute(1176, "aria-label", "Close new order");
            __builder.AddAttribute(1177, "b-o4knfzq4z6");
            __builder.AddMarkupContent(1178, "<span class=\"material-icons\" b-o4knfzq4z6>close</span>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(1179, "\r\n        ");
            __builder.AddMarkupContent(1180, "<div class=\"stepper\" b-o4knfzq4z6><span class=\"active\" b-o4knfzq4z6><b b-o4knfzq4z6>1</b>Customer</span><i b-o4knfzq4z6></i><span b-o4knfzq4z6><b b-o4knfzq4z6>2</b>Cake brief</span><i b-o4knfzq4z6></i><span b-o4knfzq4z6><b b-o4knfzq4z6>3</b>Price & promise</span></div>\r\n        ");
            __builder.OpenElement(1181, "div");
            __builder.AddAttribute(1182, "class", "drawer-form");
            __builder.AddAttribute(1183, "b-o4knfzq4z6");
            __builder.OpenElement(1184, "section");
            __builder.AddAttribute(1185, "b-o4knfzq4z6");
            __builder.AddMarkupContent(1186, "<div class=\"form-section-title\" b-o4knfzq4z6><span class=\"material-icons\" b-o4knfzq4z6>person</span><div b-o4knfzq4z6><b b-o4knfzq4z6>Customer details</b><small b-o4knfzq4z6>Find an existing customer or add a new one.</small></div></div>");
            __builder.OpenElement(1187, "div");
            __builder.AddAttribute(1188, "class", "two-cols");
            __builder.AddAttribute(1189, "b-o4knfzq4z6");
            __builder.OpenElement(1190, "label");
            __builder.AddAttribute(1191, "b-o4knfzq4z6");
            __builder.AddContent(1192, "Customer name");
            __builder.OpenElement(1193, "input");
            // The name field is one-way. Every keystroke goes to CustomerNameChanged, which
            // decides what happens to the text, and the box shows whatever _newCustomer holds
            // after that handler runs.
            __builder.AddAttribute(1194, "value", this._newCustomer);
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1195, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, new System.Action<Microsoft.AspNetCore.Components.ChangeEventArgs>(this.CustomerNameChanged)));
            __builder.AddAttribute(1196, "placeholder", "ENTER FULL NAME");
            __builder.AddAttribute(1197, "autocomplete", "name");
            __builder.AddAttribute(1198, "b-o4knfzq4z6");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.OpenElement(1199, "label");
            __builder.AddAttribute(1200, "b-o4knfzq4z6");
            __builder.AddContent(1201, "Mobile number");
            __builder.OpenElement(1202, "input");
            __builder.AddAttribute(1203, "inputmode", "tel");
            __builder.AddAttribute(1204, "maxlength", "14");
            __builder.AddAttribute(1205, "placeholder", "10-digit mobile number");
            __builder.AddAttribute(1206, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newMobile, null));
            // The mobile number binds on input so the validation message below refreshes on every
            // keystroke. Maxlength allows up to 14 characters.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1207, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newMobile = __value, this._newMobile, null));

            __builder.SetUpdatesAttributeName("value");
            __builder.AddAttribute(1208, "b-o4knfzq4z6");
            __builder.CloseElement();
            // The error appears only for a non-empty value that IsValidMobile rejects, so an empty
            // field shows no error. _newMobile must not be null, because its Length is read first.
            if (this._newMobile.Length > 0 && !IsValidMobile(this._newMobile))
            {
                __builder.AddMarkupContent(1209, "<small class=\"intake-error\" b-o4knfzq4z6>Enter a valid Indian mobile starting with 6–9.</small>");
            }

            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(1210, "\r\n            ");
            __builder.OpenElement(1211, "section");
            __builder.AddAttribute(1212, "b-o4knfzq4z6");
            __builder.AddMarkupContent(1213, "<div class=\"form-section-title\" b-o4knfzq4z6><span class=\"material-icons\" b-o4knfzq4z6>celebration</span><div b-o4knfzq4z6><b b-o4knfzq4z6>Occasion & cake</b><small b-o4knfzq4z6>Capture enough detail for a confident quote.</small></div></div>");
            __builder.OpenElement(1214, "div");
            __builder.AddAttribute(1215, "class", "occasion-grid");
            __builder.AddAttribute(1216, "b-o4knfzq4z6");
            foreach (var occasion in Occasions)
            {
                __builder.OpenElement(1217, "button");
                __builder.AddAttribute(1218, "class", this._occasion == occasion ? "selected" : null);
                // Each occasion button stores its string in _occasion, and the selected style
                // compares the two strings exactly. IntakeOccasionIcon supplies the icon drawn by
                // MudIcon.
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(1219, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(() => this._occasion = occasion)));
                __builder.AddAttribute(1220, "b-o4knfzq4z6");
                __builder.OpenComponent<MudBlazor.MudIcon>(1221);
                __builder.AddComponentParameter(1222, "Icon", (object)IntakeOccasionIcon(occasion));
                __builder.AddComponentParameter(1223, "Size", (object)MudBlazor.Size.Small);
                __builder.CloseComponent();
                __builder.AddContent(1224, occasion);
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.OpenElement(1225, "div");
            __builder.AddAttribute(1226, "class", "two-cols intake-selectors");
            __builder.AddAttribute(1227, "b-o4knfzq4z6");
            __builder.OpenComponent<MudBlazor.MudAutocomplete<System.String>>(1228);
            __builder.AddComponentParameter(1229, "Value", (object)this._newFlavour);
            // Flavour changes go through IntakeFlavourChanged rather than a two-way bind.
            // Suggestions come from SearchIntakeFlavours, which receives the typed text and a
            // cancellation token.
            __builder.AddComponentParameter(1230, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, new System.Action<System.String>(this.IntakeFlavourChanged)));
            __builder.AddComponentParameter(1231, "Label", (object)"Flavour");
            __builder.AddComponentParameter(1232, "SearchFunc", (object)new System.Func<System.String, System.Threading.CancellationToken, System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<System.String>>>(this.SearchIntakeFlavours));
            // FlavourPriceLabel turns the chosen flavour string into the text shown in the box and
            // in the suggestion list.
            __builder.AddComponentParameter(1233, "ToStringFunc", (object)new System.Func<System.String, System.String>(this.FlavourPriceLabel));
            __builder.AddComponentParameter(1234, "Variant", (object)MudBlazor.Variant.Outlined);
            // With CoerceText, the box text is brought back to the selected value's text. With
            // ResetValueOnEmptyText, clearing the text resets the value, which then reaches
            // IntakeFlavourChanged as an empty selection.
            __builder.AddComponentParameter(1235, "CoerceText", (object)true);
            __builder.AddComponentParameter(1236, "ResetValueOnEmptyText", (object)true);
            // MaxItems caps the suggestion list at 20 entries, however many matches the search
            // returns.
            __builder.AddComponentParameter(1237, "MaxItems", (object)(System.Nullable<System.Int32>)(20));
            __builder.CloseComponent();
            __builder.OpenComponent<MudBlazor.MudAutocomplete<POS.Shared.Dtos.CustomOrderCakeSizeOption>>(1238);
            // The size picker works on CustomOrderCakeSizeOption objects. IntakeSize supplies the
            // current value, and IntakeSizeChanged receives each new choice.
            __builder.AddComponentParameter(1239, "Value", (object)this.IntakeSize);
            __builder.AddComponentParameter(1240, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<POS.Shared.Dtos.CustomOrderCakeSizeOption>(this, new System.Action<POS.Shared.Dtos.CustomOrderCakeSizeOption>(this.IntakeSizeChanged)));
            __builder.AddComponentParameter(1241, "Label", (object)"Cake weight");
            __builder.AddComponentParameter(1242, "SearchFunc", (object)new System.Func<System.String, System.Threading.CancellationToken, System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<POS.Shared.Dtos.CustomOrderCakeSizeOption>>>(this.SearchIntakeSizes));
            // The label function is null-safe, so an empty selection shows an empty box instead of
            // throwing.
            __builder.AddComponentParameter(1243, "ToStringFunc", (object)new System.Func<POS.Shared.Dtos.CustomOrderCakeSizeOption, System.String>((System.Func<POS.Shared.Dtos.CustomOrderCakeSizeOption, System.String>)(size => size?.Label ?? "")));
            __builder.AddComponentParameter(1244, "Variant", (object)MudBlazor.Variant.Outlined);
            __builder.AddComponentParameter(1245, "MaxItems", (object)(System.Nullable<System.Int32>)(20));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.OpenElement(1246, "p");
            __builder.AddAttribute(1247, "class", "price-guidance");
            __builder.AddAttribute(1248, "b-o4knfzq4z6");
            // IntakePriceNote is re-evaluated on every render, so it follows the latest flavour
            // and size choices.
            __builder.AddContent(1249, this.IntakePriceNote);
            __builder.CloseElement();
            __builder.OpenElement(1250, "label");
            __builder.AddAttribute(1251, "b-o4knfzq4z6");
            __builder.AddContent(1252, "Cake message");
            __builder.OpenElement(1253, "input");
            __builder.AddAttribute(1254, "placeholder", "What should we write on the cake?");
            __builder.AddAttribute(1255, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newMessage, null));
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1256, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newMessage = __value, this._newMessage, null));
            __builder.SetUpdatesAttributeName("value");
            __builder.AddAttribute(1257, "b-o4knfzq4z6");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.OpenElement(1258, "div");
            __builder.AddAttribute(1259, "class", "two-cols intake-selectors");
            __builder.AddAttribute(1260, "b-o4knfzq4z6");
            __builder.OpenComponent<MudBlazor.MudDatePicker>(1261);
            // The date picker uses a Date and DateChanged pair so that IntakeDateChanged handles
            // each new date. MinDate is DateTime.Today, read on each render from the local clock,
            // which stops the picker offering earlier days.
            __builder.AddComponentParameter(1262, "Date", (object)this.IntakeDate);
            __builder.AddComponentParameter(1263, "DateChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.DateTime>>(this, new System.Action<System.Nullable<System.DateTime>>(this.IntakeDateChanged)));
            __builder.AddComponentParameter(1264, "Label", (object)"Required date");
            __builder.AddComponentParameter(1265, "DateFormat", (object)"dd MMM yyyy");
            __builder.AddComponentParameter(1266, "MinDate", (object)(System.Nullable<System.DateTime>)(System.DateTime.Today));
            __builder.AddComponentParameter(1267, "Variant", (object)MudBlazor.Variant.Outlined);
            __builder.AddComponentParameter(1268, "Color", (object)MudBlazor.Color.Primary);
            __builder.CloseComponent();
            __builder.OpenComponent<MudBlazor.MudTimePicker>(1269);
            // The time picker shows a 12-hour clock because AmPm is set. Each chosen time goes to
            // IntakeTimeChanged as a nullable TimeSpan.
            __builder.AddComponentParameter(1270, "Time", (object)this.IntakeTime);
            __builder.AddComponentParameter(1271, "TimeChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.TimeSpan>>(this, new System.Action<System.Nullable<System.TimeSpan>>(this.IntakeTimeChanged)));
            __builder.AddComponentParameter(1272, "Label", (object)"Required time");
            __builder.AddComponentParameter(1273, "AmPm", (object)true);
            __builder.AddComponentParameter(1274, "Variant", (object)MudBlazor.Variant.Outlined);
            __builder.AddComponentParameter(1275, "Color", (object)MudBlazor.Color.Primary);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.OpenElement(1276, "div");
            __builder.AddAttribute(1277, "class", "two-cols");
            __builder.AddAttribute(1278, "b-o4knfzq4z6");
            __builder.OpenElement(1279, "label");
            __builder.AddAttribute(1280, "b-o4knfzq4z6");
            __builder.AddContent(1281, "Order price");
            __builder.OpenElement(1282, "input");
            __builder.AddAttribute(1283, "type", "number");
            __builder.AddAttribute(1284, "min", "0");
            __builder.AddAttribute(1285, "step", "0.01");
            // Price and advance bind on change with the invariant culture, so decimals use a dot.
            // Their min of 0 only guides the browser.
            __builder.AddAttribute(1286, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newPrice, System.Globalization.CultureInfo.InvariantCulture));
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1287, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newPrice = __value, this._newPrice, System.Globalization.CultureInfo.InvariantCulture));
            __builder.SetUpdatesAttributeName("value");
            __builder.AddAttribute(1288, "b-o4knfzq4z6");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.OpenElement(1289, "label");
            __builder.AddAttribute(1290, "b-o4knfzq4z6");
            __builder.AddContent(1291, "Advance");
            __builder.OpenElement(1292, "input");
            __builder.AddAttribute(1293, "type", "number");
            __builder.AddAttribute(1294, "min", "0");
            __builder.AddAttribute(1295, "step", "0.01");
            __builder.AddAttribute(1296, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newAdvance, System.Globalization.CultureInfo.InvariantCulture));
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1297, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newAdvance = __value, this._newAdvance, System.Globalization.CultureInfo.InvariantCulture));
            __builder.SetUpdatesAttributeName("value");
            __builder.AddAttribute(1298, "b-o4knfzq4z6");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(1299, "<small class=\"price-guidance\" b-o4knfzq4z6>Order price excludes tax and delivery. Advance is collected separately.</small>");
            __builder.OpenElement(1300, "div");
            __builder.AddAttribute(1301, "class", "two-cols");
            __builder.AddAttribute(1302, "b-o4knfzq4z6");
            __builder.OpenElement(1303, "label");
            __builder.AddAttribute(1304, "b-o4knfzq4z6");
            __builder.AddContent(1305, "Fulfilment");
            __builder.OpenElement(1306, "select");
            // The option values "Pickup" and "HomeDelivery" are what _newFulfilment stores. The
            // block below compares against "HomeDelivery" exactly.
            __builder.AddAttribute(1307, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newFulfilment, null));
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1308, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newFulfilment = __value, this._newFulfilment, null));
            __builder.SetUpdatesAttributeName("value");
            __builder.AddAttribute(1309, "b-o4knfzq4z6");
            __builder.OpenElement(1310, "option");
            __builder.AddAttribute(1311, "value", "Pickup");
            __builder.AddAttribute(1312, "b-o4knfzq4z6");
            __builder.AddContent(1313, "Store pickup");
            __builder.CloseElement();
            __builder.OpenElement(1314, "option");
            __builder.AddAttribute(1315, "value", "HomeDelivery");
            __builder.AddAttribute(1316, "b-o4knfzq4z6");
            __builder.AddContent(1317, "Home delivery");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.OpenElement(1318, "label");
            __builder.AddAttribute(1319, "b-o4knfzq4z6");
            __builder.AddContent(1320, "Delivery window");
            __builder.OpenElement(1321, "input");
            __builder.AddAttribute(1322, "placeholder", "e.g. 5 PM – 7 PM");
            __builder.AddAttribute(1323, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newDeliveryWindow, null));
            __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1324, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newDeliveryWindow = __value, this._newDeliveryWindow, null));
            __builder.SetUpdatesAttributeName("value");
            __builder.AddAttribute(1325, "b-o4knfzq4z6");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // Only home delivery shows the recipient and address fields. Switching back to pickup
            // hides them but keeps whatever was already typed in the _newDelivery fields.
            if (this._newFulfilment == "HomeDelivery")
            {
                __builder.OpenElement(1326, "div");
                __builder.AddAttribute(1327, "class", "delivery-intake");
                __builder.AddAttribute(1328, "b-o4knfzq4z6");
                __builder.OpenElement(1329, "div");
                __builder.AddAttribute(1330, "class", "two-cols");
                __builder.AddAttribute(1331, "b-o4knfzq4z6");
                __builder.OpenElement(1332, "label");
                __builder.AddAttribute(1333, "b-o4knfzq4z6");
                __builder.AddContent(1334, "Recipient");
                __builder.OpenElement(1335, "input");
                __builder.AddAttribute(1336, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newDeliveryRecipient, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1337, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newDeliveryRecipient = __value, this._newDeliveryRecipient, null));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(1338, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1339, "label");
                __builder.AddAttribute(1340, "b-o4knfzq4z6");
                __builder.AddContent(1341, "Delivery mobile");
                __builder.OpenElement(1342, "input");
                __builder.AddAttribute(1343, "inputmode", "tel");
                __builder.AddAttribute(1344, "maxlength", "14");
                __builder.AddAttribute(1345, "placeholder", "10-digit mobile");
                __builder.AddAttribute(1346, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newDeliveryMobile, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1347, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newDeliveryMobile = __value, this._newDeliveryMobile, null));

                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(1348, "b-o4knfzq4z6");
                __builder.CloseElement();
                // This is the same check as the customer mobile: an error only for non-empty text
                // that IsValidMobile rejects. _newDeliveryMobile must not be null.
                if (this._newDeliveryMobile.Length > 0 && !IsValidMobile(this._newDeliveryMobile))
                {
                    __builder.AddMarkupContent(1349, "<small class=\"intake-error\" b-o4knfzq4z6>Enter a valid recipient mobile starting with 6–9.</small>");
                }

                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1350, "label");
                __builder.AddAttribute(1351, "b-o4knfzq4z6");
                __builder.AddContent(1352, "Address");
                __builder.OpenElement(1353, "input");
                __builder.AddAttribute(1354, "placeholder", "Flat, building, street and area");
                __builder.AddAttribute(1355, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newDeliveryAddress, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1356, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newDeliveryAddress = __value, this._newDeliveryAddress, null));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(1357, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1358, "div");
                __builder.AddAttribute(1359, "class", "three-cols");
                __builder.AddAttribute(1360, "b-o4knfzq4z6");
                __builder.OpenElement(1361, "label");
                __builder.AddAttribute(1362, "b-o4knfzq4z6");
                __builder.AddContent(1363, "State");
                __builder.OpenElement(1364, "select");
                __builder.AddAttribute(1365, "value", this._newDeliveryStateCode);
                // The state select is one-way, and each change goes to StaffStateChanged,
                // converted from a method group into an event callback. The option values are
                // state codes.
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1366, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, this.StaffStateChanged));
                __builder.AddAttribute(1367, "b-o4knfzq4z6");
                __builder.OpenElement(1368, "option");
                __builder.AddAttribute(1369, "value");
                __builder.AddAttribute(1370, "b-o4knfzq4z6");
                __builder.AddContent(1371, "Choose state");
                __builder.CloseElement();
                foreach (var state in this._staffStates)
                {
                    __builder.OpenElement(1372, "option");
                    __builder.AddAttribute(1373, "value", state.Code);
                    __builder.AddAttribute(1374, "b-o4knfzq4z6");
                    __builder.AddContent(1375, state.Name);
                    __builder.CloseElement();
                }

                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1376, "label");
                __builder.AddAttribute(1377, "b-o4knfzq4z6");
                __builder.AddContent(1378, "City");
                __builder.OpenElement(1379, "select");
                // The city select stays disabled while _staffCities is empty, so a city can be
                // picked only once a list of cities is present.
                __builder.AddAttribute(1380, "disabled", this._staffCities.Count == 0);
                __builder.AddAttribute(1381, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newDeliveryCity, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1382, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newDeliveryCity = __value, this._newDeliveryCity, null));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(1383, "b-o4knfzq4z6");
                __builder.OpenElement(1384, "option");
                __builder.AddAttribute(1385, "value");
                __builder.AddAttribute(1386, "b-o4knfzq4z6");
                __builder.AddContent(1387, "Choose city");
                __builder.CloseElement();
                foreach (var cityOption in this._staffCities)
                {
                    __builder.OpenElement(1388, "option");
                    // Each city option's value is its name, so _newDeliveryCity stores the city
                    // name rather than a code.
                    __builder.AddAttribute(1389, "value", cityOption.Name);
                    __builder.AddAttribute(1390, "b-o4knfzq4z6");
                    __builder.AddContent(1391, cityOption.Name);
                    __builder.CloseElement();
                }

                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1392, "label");
                __builder.AddAttribute(1393, "b-o4knfzq4z6");
                __builder.AddContent(1394, "Postal code");
                __builder.OpenElement(1395, "input");
                __builder.AddAttribute(1396, "inputmode", "numeric");
                // The postal code is a text input limited to 6 characters, so it is stored exactly
                // as typed, not as a number.
                __builder.AddAttribute(1397, "maxlength", "6");
                __builder.AddAttribute(1398, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newDeliveryPostalCode, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1399, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newDeliveryPostalCode = __value, this._newDeliveryPostalCode, null));

                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(1400, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1401, "label");
                __builder.AddAttribute(1402, "b-o4knfzq4z6");
                __builder.AddContent(1403, "Landmark");
                __builder.OpenElement(1404, "input");
                __builder.AddAttribute(1405, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newDeliveryLandmark, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1406, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newDeliveryLandmark = __value, this._newDeliveryLandmark, null));

                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(1407, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1408, "div");
                __builder.AddAttribute(1409, "class", "two-cols");
                __builder.AddAttribute(1410, "b-o4knfzq4z6");
                __builder.OpenElement(1411, "label");
                __builder.AddAttribute(1412, "b-o4knfzq4z6");
                __builder.AddContent(1413, "Delivery fee");
                __builder.OpenElement(1414, "input");
                __builder.AddAttribute(1415, "type", "number");
                // The delivery fee binds with the invariant culture. Unlike the price fields, it
                // has no min attribute.
                __builder.AddAttribute(1416, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newDeliveryFee, System.Globalization.CultureInfo.InvariantCulture));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1417, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newDeliveryFee = __value, this._newDeliveryFee, System.Globalization.CultureInfo.InvariantCulture));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(1418, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(1419, "label");
                __builder.AddAttribute(1420, "b-o4knfzq4z6");
                __builder.AddContent(1421, "Instructions");
                __builder.OpenElement(1422, "input");
                __builder.AddAttribute(1423, "placeholder", "Floor, gate, call on arrival…");
                __builder.AddAttribute(1424, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(this._newDeliveryInstructions, null));
                __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(1425, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => this._newDeliveryInstructions = __value, this._newDeliveryInstructions, null));

                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(1426, "b-o4knfzq4z6");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.AddMarkupContent(1427, "\r\n            ");
            __builder.OpenElement(1428, "section");
            __builder.AddAttribute(1429, "b-o4knfzq4z6");
            __builder.AddMarkupContent(1430, "<h3 b-o4knfzq4z6>Design references</h3>");
            __builder.OpenComponent<POS.Shared.Components.Shared.CustomOrderPhotoPicker>(1431);
            // The picker receives _newAttachments as Files and calls Changed after altering them,
            // which runs StateHasChanged here so the page shows the new set. Photo limits come
            // from _settings, falling back to 4 photos and 3 MB before settings load.
            __builder.AddComponentParameter(1432, "Changed", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new System.Action(StateHasChanged)));
            __builder.AddComponentParameter(1433, "Files", (object)this._newAttachments);
            __builder.AddComponentParameter(1434, "MaxFiles", (object)(_settings?.MaxPhotos ?? 4));
            __builder.AddComponentParameter(1435, "MaxOriginalMb", (object)(_settings?.MaxOriginalPhotoMb ?? 3));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(1436, "\r\n        ");
            __builder.OpenElement(1437, "footer");
            __builder.AddAttribute(1438, "b-o4knfzq4z6");
            __builder.AddMarkupContent(1439, "<span b-o4knfzq4z6><i class=\"material-icons\" b-o4knfzq4z6>verified_user</i>Saved as a draft until the customer confirms.</span>");
            __builder.OpenElement(1440, "div");
            __builder.AddAttribute(1441, "b-o4knfzq4z6");
            __builder.OpenElement(1442, "button");
            __builder.AddAttribute(1443, "class", "cancel");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(1444, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(this.CloseNewOrder)));
            __builder.AddAttribute(1445, "b-o4knfzq4z6");
            __builder.AddContent(1446, "Cancel");
            __builder.CloseElement();
            __builder.OpenElement(1447, "button");
            __builder.AddAttribute(1448, "class", "continue");
            // SaveDraft is awaited by the callback, so the page re-renders when it finishes. The
            // _mutating flag it may set is what makes the page inert and shows the busy overlay.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(1449, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(this.SaveDraft)));
            __builder.AddAttribute(1450, "b-o4knfzq4z6");
            __builder.AddMarkupContent(1451, "Save & continue");
            __builder.AddMarkupContent(1452, "<span class=\"material-icons\" b-o4knfzq4z6>arrow_forward</span>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }

        // The workspace renders only when an order is selected and an outlet is chosen.
        // _outletId.Value is read only after HasValue has been checked.
        if (this._selectedOrder is not null && this._outletId.HasValue)
        {
            __builder.OpenComponent<CustomOrderWorkspace>(1453);
            __builder.AddComponentParameter(1454, "OutletId", (object)this._outletId.Value);
            __builder.AddComponentParameter(1455, "Order", (object)this.WorkspaceOrder);
            __builder.AddComponentParameter(1456, "Products", (object)this._products);
            // The suggested price comes from CustomOrderPricing.Resolve, given the workspace
            // order's flavour, its weight in kilograms, and the outlet's weight and flavour price
            // tables. Both tables are passed as null when _settings has not loaded.
            __builder.AddComponentParameter(1457, "SuggestedPrice", (object)POS.Shared.Dtos.CustomOrderPricing.Resolve(this.WorkspaceOrder.Flavour, this.WorkspaceOrder.WeightKg, this._settings?.WeightPrices, this._settings?.FlavourPrices));
            __builder.AddComponentParameter(1458, "MaxPhotos", (object)(_settings?.MaxPhotos ?? 4));
            __builder.AddComponentParameter(1459, "MaxOriginalPhotoMb", (object)(_settings?.MaxOriginalPhotoMb ?? 3));
            // OnClose goes to CloseOrder. OnChanged goes to LoadOrdersAsync, so edits made in the
            // workspace reload the order list behind it.
            __builder.AddComponentParameter(1460, "OnClose", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new System.Action(CloseOrder)));
            __builder.AddComponentParameter(1461, "OnChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new System.Func<System.Threading.Tasks.Task>(LoadOrdersAsync)));
            // Keying on the selected order's Id makes Blazor discard the workspace and create a
            // fresh one when a different order is opened, so no state carries over between orders.
            __builder.SetKey(this._selectedOrder.Id);
            __builder.CloseComponent();
        }

        __builder.CloseElement();
        __builder.AddMarkupContent(1462, "\r\n");
        // The busy overlay is added after the inert div closes. It therefore stays visible and
        // outside the blocked region whenever _mutating is true, showing a fixed saving message.
        __builder.OpenComponent<POS.Shared.Components.Shared.CustomOrderBusy>(1463);
        __builder.AddComponentParameter(1464, "Visible", (object)this._mutating);
        __builder.AddComponentParameter(1465, "Message", (object)"Saving your changes…");
        __builder.CloseComponent();
    }
}
