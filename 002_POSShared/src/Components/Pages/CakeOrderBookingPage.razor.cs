/*
 * Renders a public, four-step cake booking wizard and sends the finished request to the
 * custom-orders API. The booking channel comes from the "key" query value, or from an outlet the
 * visitor picks, and selects a booking profile from CustomOrdersApiClient. That profile sets the
 * flavours, sizes, lead time, fulfilment options, delivery locations and photo limits. Each step
 * writes into private fields. The CanContinue rules gate the Continue button and are checked again
 * inside NextCore, which either advances the step or, on step 4, builds a CustomOrderPublicRequest
 * from all fields and submits it. A successful submit switches the page to a receipt screen;
 * StartAgain returns to step 1 with a new submission id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using POS.Shared.Dtos;
using POS.Shared.Components.Shared;
using POS.Shared.Components.Layout;
using POS.Shared.Services;

namespace POS.Shared.Components.Pages;

/// <summary>
/// Served at /cake-order without sign-in and inside EmptyLayout; the only routing input is the
/// "key" query value bound below.
/// </summary>
[AllowAnonymous]
[Layout(typeof(EmptyLayout))]
[Route("/cake-order")]
public class CakeOrderBookingPage : ComponentBase
{
    /// <summary>
    /// True only while the step-4 submit is awaiting the API; it drives the inert attribute on the
    /// page and the busy overlay.
    /// </summary>
    private bool _sending;
    /// <summary>
    /// Click handler for the primary button; wraps NextCore so that only the network submit is
    /// guarded and shows the busy state.
    /// </summary>
    private async Task Next()
    {
        // A second click that arrives while a submit is still in flight returns at once, so one
        // click sends at most one request.
        if (_sending) return;
        // Steps 1 to 3 only move _step forward without awaiting anything, so they skip the busy
        // flag and the overlay never flashes.
        if (_step < 4) { await NextCore(); return; }
        _sending = true;
        // The finally block clears the flag even when SubmitPublicAsync throws, so the page is not
        // left inert behind the overlay.
        try { await NextCore(); }
        finally { _sending = false; }
    }

    /// <summary>
    /// Nullable, so a missing or non-Guid key leaves it null; no profile is then loaded, and the
    /// final submit in NextCore stops with the incomplete-link message.
    /// </summary>
    [SupplyParameterFromQuery(Name = "key")] public Guid? BookingChannelId { get; set; }

    [Inject] private CustomOrdersApiClient Api { get; set; } = default!;

    /// <summary>
    /// Handles the outlet select: switches to another channel listed in the loaded profile and
    /// reloads that channel's profile.
    /// </summary>
    private async Task ChangeBookingOutlet(ChangeEventArgs e)
    {
        // Only a value that parses as a Guid and matches one of the profile's outlets is accepted;
        // anything else leaves the current channel untouched.
        if (Guid.TryParse(e.Value?.ToString(), out var channel)
            && _pricingProfile?.Outlets?.Any(x => x.ChannelId == channel) == true)
        {
            _chosenChannel = channel;
            // Photos are tied to the outlet (the picker text says so), so they are dropped; the
            // new submission id and cleared error also start a fresh attempt for the new outlet.
            _attachments.Clear(); _submissionId = Guid.NewGuid(); _submitError = "";
            // Calling the lifecycle method directly forces the reload: _chosenChannel now differs
            // from _loadedChannel, so its guard lets the fetch run.
            await OnParametersSetAsync();
        }
    }

    /// <summary>
    /// Wizard position, 1 to 4; rendering, ProgressTitle and CanContinue treat any value other than
    /// 1 to 3 as the final step.
    /// </summary>
    private int _step = 1;
    /// <summary>
    /// Once true, BuildRenderTree shows only the receipt screen until StartAgain clears it.
    /// </summary>
    private bool _submitted;
    /// <summary>
    /// Sent as the first field of every submit; it stays the same across failed retries and is
    /// renewed only on outlet change and StartAgain. Its first ten hex digits form the receipt
    /// code.
    /// </summary>
    private Guid _submissionId = Guid.NewGuid();

    // Occasion
    private string _occasion = "Birthday", _celebrant = "";

    // Product, size and flavour
    private string _flavour = "Belgian chocolate";
    /// <summary>
    /// Profile for the current channel, null until the first successful load; its ChannelId must
    /// equal the current channel before CanContinue allows progress.
    /// </summary>
    private CustomOrderBookingProfile? _pricingProfile;
    /// <summary>
    /// Default choice; replaced by the smallest profile size when the profile's sizes contain no
    /// entry of this weight.
    /// </summary>
    private CustomOrderCakeSizeOption _selectedSize = new("1 kg", 1, 12, "Intimate celebration");
    private string _cakeMessage = "";
    private string _designNotes = "";
    /// <summary>
    /// Starts as today but is overwritten with the earliest allowed date as soon as a profile
    /// loads.
    /// </summary>
    private DateTime? _deliveryDate = DateTime.Today;
    /// <summary>
    /// Must use the "h:mm tt" invariant format of TimeOptions; SelectedTime and IsTimeAvailable
    /// parse it with that exact pattern.
    /// </summary>
    private string _deliveryTime = "3:00 PM";
    /// <summary>
    /// Either "Pickup" or "Delivery"; compared as literal strings throughout and mapped to
    /// "HomeDelivery" or "Pickup" in the request.
    /// </summary>
    private string _fulfilment = "Pickup";
    private bool _allowPickup = true, _allowDelivery = true;
    private string _addressLine1 = "", _landmark = "", _postalCode = "", _deliveryInstructions = "";
    private string _deliveryRecipient = "", _deliveryMobile = "", _deliveryCity = "", _deliveryState = "";
    private string _customerName = "", _mobile = "", _email = "";
    private string _submitError = "";
    /// <summary>
    /// The same list instance is handed to the photo picker and to the request; it is cleared on
    /// outlet change but kept by StartAgain.
    /// </summary>
    private readonly List<CustomOrderAttachmentInput> _attachments = [];
    /// <summary>
    /// Fallback list, replaced only when the profile supplies at least one non-blank flavour; its
    /// order also fixes each flavour's colour in FlavourColour.
    /// </summary>
    private List<string> _flavours =
    [
        "Belgian chocolate", "Vanilla berry", "Red velvet", "Butterscotch",
        "Fresh fruit", "Chef's recommendation"
    ];
    /// <summary>
    /// Fallback sizes, replaced only when the profile supplies at least one size with positive
    /// weight and servings.
    /// </summary>
    private List<CustomOrderCakeSizeOption> _cakeSizes =
    [
        new("0.5 kg", .5m, 6, "Small gathering"), new("1 kg", 1, 12, "Intimate celebration"),
        new("1.5 kg", 1.5m, 20, "Family celebration"), new("2 kg", 2, 25, "Party size"),
        new("3 kg", 3, 35, "Large celebration"), new("5 kg", 5, 60, "Grand event")
    ];
    /// <summary>
    /// Delivery states with their cities, sorted by state name when the profile loads; empty until
    /// then.
    /// </summary>
    private List<CustomOrderLocationOption> _locations = [];
    /// <summary>
    /// Open state of the four searchable menus and the calendar; openers call CloseMenus first, so
    /// at most one is open at a time.
    /// </summary>
    private bool _flavourOpen, _sizeOpen, _stateOpen, _cityOpen, _calendarOpen;
    /// <summary>
    /// Per-menu search text; each Select method resets its own text so a reopened menu shows every
    /// option.
    /// </summary>
    private string _flavourSearch = "", _sizeSearch = "", _stateSearch = "", _citySearch = "";
    /// <summary>
    /// Always the first day of the month shown in the calendar popover.
    /// </summary>
    private DateTime _calendarMonth = new(DateTime.Today.Year, DateTime.Today.Month, 1);
    /// <summary>
    /// Hours between now and the earliest allowed date and time; defaults to 48 until a profile
    /// supplies its own value.
    /// </summary>
    private int _minimumLeadHours = 48;
    /// <summary>
    /// Pre-ticked; step 4 cannot continue while it is unticked.
    /// </summary>
    private bool _consent = true;
    /// <summary>
    /// Channel whose profile fetch was last started; OnParametersSetAsync uses it to avoid fetching
    /// the same channel twice.
    /// </summary>
    private Guid? _loadedChannel;
    /// <summary>
    /// Outlet picked in the select; wherever the page needs a channel it uses this first and falls
    /// back to the query key.
    /// </summary>
    private Guid? _chosenChannel;

    /// <summary>
    /// Hand-written render tree: a shared header, then either the receipt screen or the wizard, and
    /// the busy overlay at the end. Each render helper uses its own range of sequence numbers so
    /// the diff can match frames; new frames need unused numbers in the range of the method they go
    /// into.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Null before a profile loads or when the current channel is not among its outlets; both
        // places that show it cope with null.
        var outletName = _pricingProfile?.Outlets?
            .FirstOrDefault(x => x.ChannelId == (_chosenChannel ?? BookingChannelId))?.Name;

        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Custom cake booking · GaldaNo")));
        builder.CloseComponent();

        builder.OpenElement(4, "main");
        builder.AddAttribute(5, "class", "booking-page");
        // A bool attribute is emitted only when true, so the whole page becomes inert just while a
        // submit is running.
        builder.AddAttribute(6, "inert", _sending);
        builder.AddMarkupContent(8, "<header class=\"booking-header\"><a class=\"galdano-brand\" href=\"/\"><img src=\"/_content/POS.Shared/branding/galdano-wordmark-dark-tight.png\" alt=\"GaldaNo\"><span>CUSTOM ORDERS</span></a><div class=\"header-meta\"><span class=\"module-identity\"><i class=\"material-icons\">cake</i><span><b>Custom Cake Studio</b><small>Designed for memorable celebrations</small></span></span><div class=\"secure-note\"><span class=\"material-icons\">verified_user</span><span><b>Secure GaldaNo booking</b><small>Photos and details stay private</small></span></div></div></header>");

        // Receipt screen shown after a successful submit; the wizard markup is not rendered at all
        // in this state.
        if (_submitted)
        {
            builder.OpenElement(9, "section");
            builder.AddAttribute(10, "class", "success-screen");
            builder.AddMarkupContent(12, "<div class=\"success-mark\"><span class=\"material-icons\">done</span></div>");
            builder.AddMarkupContent(13, "<span class=\"overline\">REQUEST RECEIVED</span>");
            builder.OpenElement(14, "p");
            builder.AddContent(16, outletName);
            builder.CloseElement();
            builder.AddMarkupContent(18, "<h1>Your cake story starts here.</h1>");
            builder.AddMarkupContent(19, "<p>Your request is now with the cake studio. A designer will confirm the design, price and availability with you shortly.</p>");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "request-ticket");
            builder.AddMarkupContent(23, "<small>REQUEST RECEIPT</small>");
            builder.OpenElement(24, "strong");
            // The "N" format gives 32 hex digits with no hyphens; the first ten, in upper case,
            // become the receipt code the visitor sees.
            builder.AddContent(26, _submissionId.ToString("N")[..10].ToUpperInvariant());
            builder.CloseElement();
            builder.OpenElement(27, "span");
            builder.AddContent(29, "Requested for ");
            // AddContent with a null string renders nothing, so a missing date leaves only
            // "Requested for ".
            builder.AddContent(30, _deliveryDate?.ToString("dd MMM yyyy"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(32, "<div class=\"next-steps\"><article><b>1</b><span><strong>Designer review</strong><small>Your references and requirements are reviewed.</small></span></article><article><b>2</b><span><strong>Quote & proof</strong><small>Approve the final design, price and promise.</small></span></article><article><b>3</b><span><strong>Pay advance</strong><small>Your slot is reserved after the advance.</small></span></article></div>");
            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "class", "primary-button");
            // StartAgain resets only the step, the submitted flag and the id, so the next booking
            // starts with the previous answers filled in.
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartAgain));
            builder.AddContent(37, "Book another cake");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(38, "section");
            builder.AddAttribute(39, "class", "booking-shell");
            builder.AddMarkupContent(41, "<aside class=\"booking-story\"><img src=\"/_content/POS.Shared/branding/order-celebration.svg\" alt=\"Illustrated celebration cake\"><div class=\"story-overlay\"><span>GALDANO · CELEBRATION STUDIO</span><h1>Every celebration<br><em>starts with an idea.</em></h1><p>Choose the cake. Share the inspiration. Let’s make something personal.</p></div><div class=\"story-proof\"><span><i class=\"material-icons\">palette</i>Design references welcome</span><span><i class=\"material-icons\">verified</i>Quote before confirmation</span></div></aside>");

            builder.OpenElement(42, "section");
            builder.AddAttribute(43, "class", "booking-form");
            builder.AddMarkupContent(45, "<div class=\"mobile-brand\"><img src=\"/_content/POS.Shared/branding/galdano-wordmark-dark-tight.png\" alt=\"GaldaNo\"><span>CUSTOM CAKE STUDIO</span></div>");

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "booking-welcome");
            builder.OpenElement(49, "div");
            builder.AddMarkupContent(51, "<span>MADE FOR YOUR MOMENT</span>");
            builder.AddMarkupContent(52, "<h2>A cake made your way.</h2>");
            builder.OpenElement(53, "p");
            // Falls back to a generic studio label until the outlet name is known.
            builder.AddContent(55, outletName ?? "Your celebration studio");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(56, "<img src=\"/_content/POS.Shared/branding/order-celebration.svg\" alt=\"\">");
            builder.CloseElement();

            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "progress-head");
            builder.OpenElement(61, "span");
            builder.AddContent(63, "STEP ");
            // Step counter and progress bar both derive from _step; for example step 3 shows "STEP
            // 3 OF 4" and a bar width of 75%.
            builder.AddContent(64, _step);
            builder.AddContent(65, " OF 4");
            builder.CloseElement();
            builder.OpenElement(66, "strong");
            builder.AddContent(68, ProgressTitle);
            builder.CloseElement();
            builder.OpenElement(69, "div");
            builder.OpenElement(71, "i");
            builder.AddAttribute(72, "style", $"width:{_step * 25}%");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Only one step's markup exists at a time, so fields from other steps are not in the
            // DOM, but their values stay in the fields.
            if (_step == 1) RenderOccasionStep(builder);
            else if (_step == 2) RenderPreferencesStep(builder);
            else if (_step == 3) RenderInspirationStep(builder);
            else RenderPromiseStep(builder);

            builder.OpenElement(651, "footer");
            builder.AddAttribute(652, "class", "form-footer");
            // The footer error appears on every step, so a failed profile load already shows on
            // step 1, not only after submit.
            if (!string.IsNullOrWhiteSpace(_submitError))
            {
                builder.OpenElement(654, "span");
                builder.AddAttribute(655, "class", "submit-error");
                builder.AddContent(657, _submitError);
                builder.CloseElement();
            }
            // Step 1 has no Back button; the privacy note takes its place.
            if (_step > 1)
            {
                builder.OpenElement(658, "button");
                builder.AddAttribute(659, "class", "back-button");
                builder.AddAttribute(660, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Previous));
                builder.AddMarkupContent(662, "<span class=\"material-icons\">arrow_back</span>Back");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(663, "<span class=\"privacy\"><i class=\"material-icons\">lock</i>Your photos stay private</span>");
            }
            builder.OpenElement(664, "button");
            builder.AddAttribute(665, "class", "primary-button");
            // Disabled mirrors CanContinue; NextCore checks CanContinue again, so the rule holds
            // even if a click arrives on a stale render.
            builder.AddAttribute(666, "disabled", !CanContinue);
            builder.AddAttribute(667, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Next));
            builder.AddContent(669, _step == 4 ? "Send my cake request" : "Continue");
            builder.AddMarkupContent(670, "<span class=\"material-icons\">arrow_forward</span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        // Overlay shown while a submit is running, together with the inert attribute on the page.
        builder.OpenComponent<CustomOrderBusy>(672);
        builder.AddComponentParameter(673, "Visible", _sending);
        builder.AddComponentParameter(674, "Message", "Sending your cake request…");
        builder.CloseComponent();
    }

    /// <summary>
    /// Step 1: outlet choice when there are several outlets, the occasion cards and the celebrant
    /// name.
    /// </summary>
    private void RenderOccasionStep(RenderTreeBuilder builder)
    {
        builder.OpenElement(74, "div");
        builder.AddAttribute(75, "class", "step-content");
        builder.AddMarkupContent(77, "<span class=\"step-kicker\">YOUR CELEBRATION</span>");
        builder.AddMarkupContent(78, "<h2>What are we celebrating?</h2>");
        builder.AddMarkupContent(79, "<p>This helps our cake artist understand the feeling you want to create.</p>");
        // Null Outlets makes the lifted comparison false, so the picker appears only with a loaded
        // profile listing at least two outlets.
        if (_pricingProfile?.Outlets?.Count > 1)
        {
            builder.OpenElement(80, "label");
            builder.AddAttribute(81, "class", "booking-outlet");
            builder.AddContent(83, "Choose your outlet");
            builder.OpenElement(84, "select");
            // Preselects the current channel; options carry ChannelId values, which
            // ChangeBookingOutlet parses back into a Guid.
            builder.AddAttribute(85, "value", _chosenChannel ?? BookingChannelId);
            builder.AddAttribute(86, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ChangeBookingOutlet));
            foreach (var outlet in _pricingProfile.Outlets)
            {
                builder.OpenElement(88, "option");
                builder.AddAttribute(89, "value", outlet.ChannelId);
                builder.AddContent(91, outlet.Name);
                builder.AddContent(92, " ");
                builder.AddContent(93, outlet.City);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(94, "<small>Menu, availability and delivery options depend on your outlet. Changing outlet clears selected photos.</small>");
            builder.CloseElement();
        }
        builder.OpenElement(95, "div");
        builder.AddAttribute(96, "class", "occasion-cards");
        foreach (var item in Occasions)
        {
            builder.OpenElement(98, "button");
            builder.AddAttribute(99, "class", _occasion == item.Name ? "selected" : null);
            // Each foreach iteration has its own item variable, so every card's lambda sets its
            // own occasion name.
            builder.AddAttribute(100, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _occasion = item.Name));
            builder.OpenElement(102, "span");
            builder.AddAttribute(103, "class", "material-icons");
            builder.AddContent(105, item.Icon);
            builder.CloseElement();
            builder.OpenElement(106, "b");
            builder.AddContent(108, item.Name);
            builder.CloseElement();
            builder.OpenElement(109, "small");
            builder.AddContent(111, item.Description);
            builder.CloseElement();
            builder.AddMarkupContent(112, "<i class=\"material-icons\">check_circle</i>");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenElement(114, "label");
        builder.AddAttribute(115, "class", "wide-label");
        builder.AddContent(117, CelebrantLabel);
        builder.OpenElement(118, "input");
        builder.AddAttribute(119, "placeholder", CelebrantPlaceholder);
        builder.AddAttribute(120, "value", BindConverter.FormatValue(_celebrant));
        // Bound on input rather than change, so Continue enables as soon as the name is non-blank,
        // without leaving the field.
        builder.AddAttribute(121, "oninput", EventCallback.Factory.CreateBinder(this, __value => _celebrant = __value, _celebrant));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Step 2: searchable flavour and size menus, a price line when one resolves, and the optional
    /// cake message.
    /// </summary>
    private void RenderPreferencesStep(RenderTreeBuilder builder)
    {
        builder.OpenElement(123, "div");
        builder.AddAttribute(124, "class", "step-content");
        builder.AddMarkupContent(126, "<span class=\"step-kicker\">CAKE PREFERENCES</span>");
        builder.AddMarkupContent(127, "<h2>Build your perfect cake.</h2>");
        builder.AddMarkupContent(128, "<p>Choose the essentials now. We’ll help refine every detail before confirmation.</p>");

        builder.OpenElement(129, "div");
        builder.AddAttribute(130, "class", "choice-section");
        builder.AddMarkupContent(132, "<label>Choose a flavour</label>");
        builder.OpenElement(133, "div");
        // Appends "open" to the class only while the menu is expanded; the closed value keeps a
        // trailing space.
        builder.AddAttribute(134, "class", "smart-select " + (_flavourOpen ? "open" : null));
        builder.OpenElement(136, "button");
        builder.AddAttribute(137, "type", "button");
        builder.AddAttribute(138, "class", "smart-trigger");
        builder.AddAttribute(139, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleFlavour));
        builder.OpenElement(141, "span");
        builder.AddAttribute(142, "class", "flavour-dot");
        builder.AddAttribute(143, "style", "background:" + FlavourColour(_flavour));
        builder.CloseElement();
        builder.OpenElement(145, "span");
        builder.AddMarkupContent(147, "<small>Selected flavour</small>");
        builder.OpenElement(148, "b");
        builder.AddContent(150, _flavour);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddContent(151, Chevron);
        builder.CloseElement();
        // The menu markup exists only while open, so its search box and autofocus are rebuilt on
        // each opening.
        if (_flavourOpen)
        {
            builder.OpenElement(152, "div");
            builder.AddAttribute(153, "class", "smart-menu");
            builder.OpenElement(155, "label");
            builder.AddAttribute(156, "class", "smart-search");
            builder.AddContent(158, SearchIcon);
            builder.OpenElement(159, "input");
            builder.AddAttribute(160, "value", _flavourSearch);
            // Search is handled by FilterFlavours rather than a binder; the list re-filters on
            // every keystroke through FilteredFlavours.
            builder.AddAttribute(161, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, FilterFlavours));
            builder.AddAttribute(162, "placeholder", "Search flavours…");
            builder.AddAttribute(163, "autofocus");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(165, "div");
            builder.AddAttribute(166, "class", "smart-options");
            foreach (var flavour in FilteredFlavours)
            {
                // Selection is matched case-insensitively, the same way the loaded profile
                // deduplicates flavours.
                var selected = _flavour.Equals(flavour, StringComparison.OrdinalIgnoreCase);
                builder.OpenElement(168, "button");
                builder.AddAttribute(169, "type", "button");
                builder.AddAttribute(170, "class", selected ? "selected" : null);
                builder.AddAttribute(171, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectFlavour(flavour)));
                builder.OpenElement(173, "span");
                builder.AddAttribute(174, "class", "flavour-dot");
                builder.AddAttribute(175, "style", "background:" + FlavourColour(flavour));
                builder.CloseElement();
                builder.OpenElement(177, "span");
                builder.OpenElement(179, "b");
                builder.AddContent(181, flavour);
                builder.CloseElement();
                builder.OpenElement(182, "small");
                builder.AddContent(184, FlavourNote(flavour));
                builder.CloseElement();
                builder.CloseElement();
                if (selected) builder.AddContent(185, CheckIcon);
                builder.CloseElement();
            }
            // Shown when the search text matches no flavour; the list itself is then empty.
            if (!FilteredFlavours.Any()) builder.AddMarkupContent(186, "<p>No matching flavour</p>");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(188, "div");
        builder.AddAttribute(189, "class", "choice-section");
        builder.AddMarkupContent(191, "<label>Choose your cake size</label>");
        builder.AddMarkupContent(192, "<p class=\"choice-help\">Search by weight or gathering size. Serving guidance is approximate and confirmed with your design.</p>");
        builder.OpenElement(193, "div");
        // Same open or closed pattern as the flavour menu, driven by _sizeOpen.
        builder.AddAttribute(194, "class", "smart-select " + (_sizeOpen ? "open" : null));
        builder.OpenElement(196, "button");
        builder.AddAttribute(197, "type", "button");
        builder.AddAttribute(198, "class", "smart-trigger size-trigger");
        builder.AddAttribute(199, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSize));
        builder.AddContent(201, CakeIcon);
        builder.OpenElement(202, "span");
        builder.AddMarkupContent(204, "<small>Selected cake size</small>");
        builder.OpenElement(205, "b");
        builder.AddContent(207, _selectedSize.Label);
        builder.AddMarkupContent(208, " · serves about ");
        builder.AddContent(209, _selectedSize.SuggestedServings);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddContent(210, Chevron);
        builder.CloseElement();
        if (_sizeOpen)
        {
            builder.OpenElement(211, "div");
            builder.AddAttribute(212, "class", "smart-menu");
            builder.OpenElement(214, "label");
            builder.AddAttribute(215, "class", "smart-search");
            builder.AddContent(217, SearchIcon);
            builder.OpenElement(218, "input");
            builder.AddAttribute(219, "value", _sizeSearch);
            builder.AddAttribute(220, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, FilterSizes));
            builder.AddAttribute(221, "placeholder", "Search size, weight or servings…");
            builder.AddAttribute(222, "autofocus");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(224, "div");
            builder.AddAttribute(225, "class", "smart-options size-options");
            foreach (var size in FilteredSizes)
            {
                // Sizes are matched by weight, not by instance, so the selection still shows after
                // the profile replaces the size list.
                var selected = _selectedSize.WeightKg == size.WeightKg;
                builder.OpenElement(227, "button");
                builder.AddAttribute(228, "type", "button");
                builder.AddAttribute(229, "class", selected ? "selected" : null);
                builder.AddAttribute(230, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectSize(size)));
                builder.AddContent(232, CakeIcon);
                builder.OpenElement(233, "span");
                builder.OpenElement(235, "b");
                builder.AddContent(237, size.Label);
                builder.CloseElement();
                builder.OpenElement(238, "small");
                builder.AddContent(240, size.Description);
                builder.AddMarkupContent(241, " · serves about ");
                builder.AddContent(242, size.SuggestedServings);
                builder.CloseElement();
                builder.CloseElement();
                if (selected) builder.AddContent(243, CheckIcon);
                builder.CloseElement();
            }
            if (!FilteredSizes.Any()) builder.AddMarkupContent(244, "<p>No matching cake size</p>");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        // The price line appears only when CustomOrderPricing.Resolve returns a value for the
        // current flavour and weight with the profile's price tables; otherwise the paragraph is
        // skipped.
        if (CustomOrderPricing.Resolve(_flavour, _selectedSize.WeightKg, _pricingProfile?.WeightPrices, _pricingProfile?.FlavourPrices) is { } price)
        {
            builder.OpenElement(245, "p");
            builder.AddAttribute(246, "class", "choice-help");
            builder.AddContent(248, "Cake price for ");
            builder.AddContent(249, _selectedSize.Label);
            builder.AddContent(250, ": ");
            builder.OpenElement(251, "strong");
            builder.AddMarkupContent(253, "₹");
            builder.AddContent(254, price.ToString("N2"));
            builder.CloseElement();
            builder.AddContent(255, ". Tax, delivery and design extras are confirmed with your quote.");
            builder.CloseElement();
        }
        builder.OpenElement(256, "label");
        builder.AddAttribute(257, "class", "wide-label");
        builder.AddContent(259, "Message on the cake ");
        builder.AddMarkupContent(260, "<span>Optional</span>");
        builder.OpenElement(261, "input");
        builder.AddAttribute(262, "placeholder", "e.g. Happy 30th, Meera!");
        // The 60-character limit matches the counter shown under the field.
        builder.AddAttribute(263, "maxlength", "60");
        builder.AddAttribute(264, "value", BindConverter.FormatValue(_cakeMessage));
        builder.AddAttribute(265, "oninput", EventCallback.Factory.CreateBinder(this, __value => _cakeMessage = __value, _cakeMessage));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.OpenElement(267, "small");
        // Counts characters of the bound value; input binding keeps it current while typing.
        builder.AddContent(269, _cakeMessage.Length);
        builder.AddContent(270, " / 60 characters");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Step 3: photo references through CustomOrderPhotoPicker plus free-text design notes; this
    /// step never blocks Continue.
    /// </summary>
    private void RenderInspirationStep(RenderTreeBuilder builder)
    {
        builder.OpenElement(271, "div");
        builder.AddAttribute(272, "class", "step-content");
        builder.AddMarkupContent(274, "<span class=\"step-kicker\">YOUR INSPIRATION</span>");
        builder.AddMarkupContent(275, "<h2>Show us what you love.</h2>");
        builder.AddMarkupContent(276, "<p>Add reference photos from your phone. Our artist will use them as inspiration, not an exact copy.</p>");
        builder.OpenComponent<CustomOrderPhotoPicker>(277);
        // The picker reports changes through this callback, which re-renders the page so the photo
        // list and counts stay current.
        builder.AddComponentParameter(278, "Changed", EventCallback.Factory.Create(this, StateHasChanged));
        // The page's own list instance is passed, the same one later sent in the request and
        // cleared on outlet change.
        builder.AddComponentParameter(279, "Files", _attachments);
        // Limits come from the profile, falling back to 4 photos and 3 MB before a profile loads.
        builder.AddComponentParameter(280, "MaxFiles", _pricingProfile?.MaxPhotos ?? 4);
        builder.AddComponentParameter(281, "MaxOriginalMb", _pricingProfile?.MaxOriginalPhotoMb ?? 3);
        builder.CloseComponent();
        builder.OpenElement(283, "label");
        builder.AddAttribute(284, "class", "wide-label");
        builder.AddContent(286, "Tell us about the look you want ");
        builder.AddMarkupContent(287, "<span>Optional</span>");
        builder.OpenElement(288, "textarea");
        builder.AddAttribute(289, "placeholder", "Colours, theme, style, decorations, things to avoid…");
        builder.AddAttribute(290, "value", BindConverter.FormatValue(_designNotes));
        // Bound on change, so notes reach _designNotes when the textarea loses focus.
        builder.AddAttribute(291, "onchange", EventCallback.Factory.CreateBinder(this, __value => _designNotes = __value, _designNotes));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(294, "<div class=\"inspiration-tip\"><span class=\"material-icons\">lightbulb</span><p><b>A little detail goes a long way</b><small>Mention favourite colours, hobbies, outfit colours or party theme.</small></p></div>");
        builder.CloseElement();
    }

    /// <summary>
    /// Step 4: date and time, pickup or delivery, delivery details when needed, contact fields and
    /// consent.
    /// </summary>
    private void RenderPromiseStep(RenderTreeBuilder builder)
    {
        builder.OpenElement(295, "div");
        builder.AddAttribute(296, "class", "step-content");
        builder.AddMarkupContent(298, "<span class=\"step-kicker\">PROMISE & CONTACT</span>");
        builder.AddMarkupContent(299, "<h2>When and where do you need it?</h2>");
        builder.AddMarkupContent(300, "<p>We’ll confirm availability and the final price before asking for any payment.</p>");

        builder.OpenElement(301, "div");
        builder.AddAttribute(302, "class", "promise-fields");
        builder.OpenElement(304, "label");
        builder.AddAttribute(305, "class", "date-field");
        builder.AddMarkupContent(307, "<span>Required date</span>");
        builder.OpenElement(308, "button");
        builder.AddAttribute(309, "type", "button");
        builder.AddAttribute(310, "class", "premium-control date-trigger " + (_calendarOpen ? "active" : null));
        builder.AddAttribute(311, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleCalendar));
        builder.AddContent(313, CalendarIcon);
        builder.OpenElement(314, "span");
        builder.OpenElement(316, "small");
        // Shows the weekday and full date of the selection, or prompts when no date is set.
        builder.AddContent(318, _deliveryDate?.ToString("dddd") ?? "Choose a day");
        builder.CloseElement();
        builder.OpenElement(319, "b");
        builder.AddContent(321, _deliveryDate?.ToString("dd MMMM yyyy") ?? "Select required date");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddContent(322, Chevron);
        builder.CloseElement();
        // Calendar popover with a six-week grid from CalendarCells and the earliest allowed date
        // in its footer.
        if (_calendarOpen)
        {
            builder.OpenElement(323, "div");
            builder.AddAttribute(324, "class", "calendar-popover");
            builder.OpenElement(326, "header");
            builder.OpenElement(328, "button");
            builder.AddAttribute(329, "type", "button");
            // Only moves the visible month; it does not change the selected date.
            builder.AddAttribute(330, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveCalendar(-1)));
            builder.AddAttribute(331, "aria-label", "Previous month");
            builder.AddContent(333, PreviousIcon);
            builder.CloseElement();
            builder.OpenElement(334, "strong");
            builder.AddContent(336, _calendarMonth.ToString("MMMM yyyy"));
            builder.CloseElement();
            builder.OpenElement(337, "button");
            builder.AddAttribute(338, "type", "button");
            builder.AddAttribute(339, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveCalendar(1)));
            builder.AddAttribute(340, "aria-label", "Next month");
            builder.AddContent(342, NextIcon);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(343, "div");
            builder.AddAttribute(344, "class", "calendar-weekdays");
            foreach (var weekday in Weekdays)
            {
                builder.OpenElement(346, "span");
                builder.AddContent(348, weekday);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(349, "div");
            builder.AddAttribute(350, "class", "calendar-days");
            foreach (var cell in CalendarCells)
            {
                builder.OpenElement(352, "button");
                builder.AddAttribute(353, "type", "button");
                builder.AddAttribute(354, "disabled", cell.Disabled);
                builder.AddAttribute(355, "class", CalendarClass(cell));
                // Disabled cells cannot be clicked, and SelectDate also rejects dates before the
                // earliest one.
                builder.AddAttribute(356, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDate(cell.Date)));
                builder.AddContent(358, cell.Date.Day);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(359, "footer");
            builder.AddMarkupContent(361, "<span>Earliest available</span>");
            builder.OpenElement(362, "b");
            // EarliestDate is read fresh on each render, so it moves forward as time passes.
            builder.AddContent(364, EarliestDate.ToString("dd MMM yyyy"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(365, "label");
        builder.AddMarkupContent(367, "<span>Preferred time</span>");
        builder.OpenElement(368, "div");
        builder.AddAttribute(369, "class", "premium-control time-control");
        builder.AddContent(371, ClockIcon);
        builder.OpenElement(372, "select");
        builder.AddAttribute(373, "aria-label", "Preferred time");
        // Changing the time writes the option value, in the same "h:mm tt" format that
        // SelectedTime parses.
        builder.AddAttribute(374, "value", BindConverter.FormatValue(_deliveryTime));
        builder.AddAttribute(375, "onchange", EventCallback.Factory.CreateBinder(this, __value => _deliveryTime = __value, _deliveryTime));
        builder.SetUpdatesAttributeName("value");
        foreach (var option in TimeOptions)
        {
            builder.OpenElement(377, "option");
            builder.AddAttribute(378, "value", option.Value);
            // Slots before the lead-time cutoff on the chosen date are disabled; with no date,
            // every slot is disabled.
            builder.AddAttribute(379, "disabled", !IsTimeAvailable(option.Value));
            builder.AddContent(381, option.Label);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddContent(382, Chevron);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(384, "div");
        builder.AddAttribute(385, "class", "fulfilment-toggle");
        builder.OpenElement(387, "button");
        // Each option is disabled when the profile does not allow it; OnParametersSetAsync already
        // selected an allowed one.
        builder.AddAttribute(388, "disabled", !_allowPickup);
        builder.AddAttribute(389, "class", _fulfilment == "Pickup" ? "selected" : null);
        builder.AddAttribute(390, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectPickup));
        builder.AddContent(392, StoreIcon);
        builder.AddMarkupContent(393, "<span><b>Store pickup</b><small>Outlet confirmed with your quote</small></span>");
        builder.CloseElement();
        builder.OpenElement(394, "button");
        builder.AddAttribute(395, "disabled", !_allowDelivery);
        builder.AddAttribute(396, "class", _fulfilment == "Delivery" ? "selected" : null);
        builder.AddAttribute(397, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectDelivery));
        builder.AddContent(399, TruckIcon);
        builder.AddMarkupContent(400, "<span><b>Home delivery</b><small>Charge confirmed with quote</small></span>");
        builder.CloseElement();
        builder.CloseElement();

        // The address card is rendered only for home delivery; its values are still sent, possibly
        // empty, for pickup.
        if (_fulfilment == "Delivery") RenderDeliveryCard(builder);

        builder.OpenElement(605, "div");
        builder.AddAttribute(606, "class", "contact-card");
        builder.AddMarkupContent(608, "<h3>Your contact details</h3>");
        builder.OpenElement(609, "div");
        builder.AddAttribute(610, "class", "two-cols");
        builder.OpenElement(612, "label");
        builder.AddContent(614, "Full name");
        builder.OpenElement(615, "input");
        builder.AddAttribute(616, "placeholder", "Your name");
        builder.AddAttribute(617, "value", BindConverter.FormatValue(_customerName));
        // Name and mobile bind on input so CanContinue and the mobile error update with each
        // keystroke.
        builder.AddAttribute(618, "oninput", EventCallback.Factory.CreateBinder(this, __value => _customerName = __value, _customerName));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(620, "label");
        builder.AddContent(622, "Mobile number");
        builder.OpenElement(623, "input");
        builder.AddAttribute(624, "inputmode", "tel");
        builder.AddAttribute(625, "maxlength", "14");
        builder.AddAttribute(626, "placeholder", "10-digit mobile");
        builder.AddAttribute(627, "value", BindConverter.FormatValue(_mobile));
        builder.AddAttribute(628, "oninput", EventCallback.Factory.CreateBinder(this, __value => _mobile = __value, _mobile));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        // MobileHasError stays quiet for a blank field, so the message appears only after
        // something invalid is typed.
        if (MobileHasError(_mobile))
            builder.AddMarkupContent(630, "<small class=\"field-error\">Enter a valid Indian mobile number starting with 6–9.</small>");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(631, "label");
        builder.AddContent(633, "Email ");
        builder.AddMarkupContent(634, "<span>Optional</span>");
        builder.OpenElement(635, "input");
        builder.AddAttribute(636, "type", "email");
        builder.AddAttribute(637, "placeholder", "For quote and updates");
        builder.AddAttribute(638, "value", BindConverter.FormatValue(_email));
        // Email is optional and bound on change; nothing here checks it beyond the browser's email
        // input type.
        builder.AddAttribute(639, "onchange", EventCallback.Factory.CreateBinder(this, __value => _email = __value, _email));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(642, "label");
        builder.AddAttribute(643, "class", "consent");
        builder.OpenElement(645, "input");
        builder.AddAttribute(646, "type", "checkbox");
        // Checkbox binding uses the "checked" attribute and converts the change value back to
        // bool.
        builder.AddAttribute(647, "checked", BindConverter.FormatValue(_consent));
        builder.AddAttribute(648, "onchange", EventCallback.Factory.CreateBinder(this, __value => _consent = __value, _consent));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddMarkupContent(650, "<span>I agree to receive this order’s quote, proof and status updates on my mobile.</span>");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Delivery block for step 4: recipient, address with a state then city picker, landmark and
    /// PIN, handover notes and assurance badges.
    /// </summary>
    private void RenderDeliveryCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(401, "div");
        builder.AddAttribute(402, "class", "delivery-card");
        builder.OpenElement(404, "div");
        builder.AddAttribute(405, "class", "delivery-title");
        builder.AddContent(407, TruckIcon);
        builder.AddMarkupContent(408, "<span><b>Doorstep delivery details</b><small>We verify the address, travel time and cake-safe handling before confirmation.</small></span>");
        builder.AddMarkupContent(409, "<em>Serviceability checked with quote</em>");
        builder.CloseElement();

        builder.OpenElement(410, "section");
        builder.AddAttribute(411, "class", "delivery-section");
        builder.OpenElement(413, "header");
        builder.AddContent(415, PersonIcon);
        builder.AddMarkupContent(416, "<span><b>Who should receive it?</b><small>Leave blank to use your contact details below.</small></span>");
        builder.CloseElement();
        builder.OpenElement(417, "div");
        builder.AddAttribute(418, "class", "two-cols");
        builder.OpenElement(420, "label");
        builder.AddContent(422, "Recipient name");
        builder.OpenElement(423, "input");
        builder.AddAttribute(424, "placeholder", "Recipient’s full name");
        builder.AddAttribute(425, "value", BindConverter.FormatValue(_deliveryRecipient));
        // Left blank, NextCore sends the customer's own name as the recipient.
        builder.AddAttribute(426, "onchange", EventCallback.Factory.CreateBinder(this, __value => _deliveryRecipient = __value, _deliveryRecipient));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(428, "label");
        builder.AddContent(430, "Recipient mobile");
        builder.OpenElement(431, "input");
        builder.AddAttribute(432, "inputmode", "tel");
        builder.AddAttribute(433, "maxlength", "14");
        builder.AddAttribute(434, "placeholder", "10-digit mobile");
        builder.AddAttribute(435, "value", BindConverter.FormatValue(_deliveryMobile));
        builder.AddAttribute(436, "oninput", EventCallback.Factory.CreateBinder(this, __value => _deliveryMobile = __value, _deliveryMobile));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        // A blank recipient mobile is allowed: CanContinue and NextCore then fall back to the
        // customer's mobile.
        if (MobileHasError(_deliveryMobile))
            builder.AddMarkupContent(438, "<small class=\"field-error\">Enter a valid Indian mobile number starting with 6–9.</small>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(439, "section");
        builder.AddAttribute(440, "class", "delivery-section");
        builder.OpenElement(442, "header");
        builder.AddContent(444, PinIcon);
        builder.AddMarkupContent(445, "<span><b>Where should we deliver?</b><small>Select the state first; available cities update automatically.</small></span>");
        builder.CloseElement();
        builder.OpenElement(446, "label");
        builder.AddContent(448, "Flat / house and street");
        builder.OpenElement(449, "input");
        builder.AddAttribute(450, "placeholder", "Building, flat, street and area");
        builder.AddAttribute(451, "value", BindConverter.FormatValue(_addressLine1));
        // Address line binds on change, so CanContinue sees it only after the field loses focus.
        builder.AddAttribute(452, "onchange", EventCallback.Factory.CreateBinder(this, __value => _addressLine1 = __value, _addressLine1));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(454, "div");
        builder.AddAttribute(455, "class", "delivery-location-grid");
        builder.OpenElement(457, "label");
        builder.AddContent(459, "State");
        builder.OpenElement(460, "div");
        // State menu with search; picking a state clears the city via SelectState.
        builder.AddAttribute(461, "class", "smart-select compact " + (_stateOpen ? "open" : null));
        builder.OpenElement(463, "button");
        builder.AddAttribute(464, "type", "button");
        builder.AddAttribute(465, "class", "smart-trigger");
        builder.AddAttribute(466, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleState));
        builder.OpenElement(468, "span");
        builder.AddMarkupContent(470, "<small>Delivery state</small>");
        builder.OpenElement(471, "b");
        builder.AddContent(473, string.IsNullOrWhiteSpace(_deliveryState) ? "Choose state" : _deliveryState);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddContent(474, Chevron);
        builder.CloseElement();
        if (_stateOpen)
        {
            builder.OpenElement(475, "div");
            builder.AddAttribute(476, "class", "smart-menu");
            builder.OpenElement(478, "label");
            builder.AddAttribute(479, "class", "smart-search");
            builder.AddContent(481, SearchIcon);
            builder.OpenElement(482, "input");
            builder.AddAttribute(483, "value", _stateSearch);
            builder.AddAttribute(484, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, FilterStates));
            builder.AddAttribute(485, "placeholder", "Search state…");
            builder.AddAttribute(486, "autofocus");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(488, "div");
            builder.AddAttribute(489, "class", "smart-options");
            // Lists only states from the loaded profile; with none loaded, the menu opens empty.
            foreach (var state in FilteredStates)
            {
                // State names are compared exactly, the same way SelectedLocation looks up the
                // chosen state.
                var selected = _deliveryState == state.StateName;
                builder.OpenElement(491, "button");
                builder.AddAttribute(492, "type", "button");
                builder.AddAttribute(493, "class", selected ? "selected" : null);
                builder.AddAttribute(494, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectState(state)));
                builder.OpenElement(496, "span");
                builder.OpenElement(498, "b");
                builder.AddContent(500, state.StateName);
                builder.CloseElement();
                builder.OpenElement(501, "small");
                // Shows how many cities the profile lists for that state.
                builder.AddContent(503, state.Cities.Count);
                builder.AddContent(504, " cities available");
                builder.CloseElement();
                builder.CloseElement();
                if (selected) builder.AddContent(505, CheckIcon);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(506, "label");
        builder.AddContent(508, "City");
        builder.OpenElement(509, "div");
        builder.AddAttribute(510, "class", "smart-select compact " + (_cityOpen ? "open" : null));
        builder.OpenElement(512, "button");
        builder.AddAttribute(513, "type", "button");
        builder.AddAttribute(514, "class", "smart-trigger");
        // The city trigger stays disabled until the chosen state matches a location; ToggleCity
        // checks the same condition.
        builder.AddAttribute(515, "disabled", SelectedLocation is null);
        builder.AddAttribute(516, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleCity));
        builder.OpenElement(518, "span");
        builder.AddMarkupContent(520, "<small>Delivery city</small>");
        builder.OpenElement(521, "b");
        builder.AddContent(523, string.IsNullOrWhiteSpace(_deliveryCity) ? "Choose city" : _deliveryCity);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddContent(524, Chevron);
        builder.CloseElement();
        // City options come from the chosen state's list, filtered by _citySearch.
        if (_cityOpen)
        {
            builder.OpenElement(525, "div");
            builder.AddAttribute(526, "class", "smart-menu");
            builder.OpenElement(528, "label");
            builder.AddAttribute(529, "class", "smart-search");
            builder.AddContent(531, SearchIcon);
            builder.OpenElement(532, "input");
            builder.AddAttribute(533, "value", _citySearch);
            builder.AddAttribute(534, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, FilterCities));
            builder.AddAttribute(535, "placeholder", "Search city…");
            builder.AddAttribute(536, "autofocus");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(538, "div");
            builder.AddAttribute(539, "class", "smart-options");
            foreach (var city in FilteredCities)
            {
                // Exact string match against the stored city.
                var selected = _deliveryCity == city;
                builder.OpenElement(541, "button");
                builder.AddAttribute(542, "type", "button");
                builder.AddAttribute(543, "class", selected ? "selected" : null);
                builder.AddAttribute(544, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCity(city)));
                builder.OpenElement(546, "span");
                builder.OpenElement(548, "b");
                builder.AddContent(550, city);
                builder.CloseElement();
                builder.OpenElement(551, "small");
                builder.AddContent(553, _deliveryState);
                builder.CloseElement();
                builder.CloseElement();
                if (selected) builder.AddContent(554, CheckIcon);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(555, "div");
        builder.AddAttribute(556, "class", "two-cols address-tail");
        builder.OpenElement(558, "label");
        builder.AddContent(560, "Landmark ");
        builder.AddMarkupContent(561, "<span>Optional</span>");
        builder.OpenElement(562, "input");
        builder.AddAttribute(563, "placeholder", "Nearby landmark");
        builder.AddAttribute(564, "value", BindConverter.FormatValue(_landmark));
        builder.AddAttribute(565, "onchange", EventCallback.Factory.CreateBinder(this, __value => _landmark = __value, _landmark));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(567, "label");
        builder.AddContent(569, "Postal code");
        builder.OpenElement(570, "input");
        // The input allows six characters; IsValidPostalCode then demands exactly six digits.
        builder.AddAttribute(571, "maxlength", "6");
        builder.AddAttribute(572, "inputmode", "numeric");
        builder.AddAttribute(573, "placeholder", "6-digit PIN");
        builder.AddAttribute(574, "value", BindConverter.FormatValue(_postalCode));
        // Bound on input so the PIN error and Continue state update as each digit is typed.
        builder.AddAttribute(575, "oninput", EventCallback.Factory.CreateBinder(this, __value => _postalCode = __value, _postalCode));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        // Like the mobile check, a blank PIN shows no error; CanContinue still requires a valid
        // one for delivery.
        if (PostalHasError)
            builder.AddMarkupContent(577, "<small class=\"field-error\">Enter a valid 6-digit PIN code.</small>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(578, "section");
        builder.AddAttribute(579, "class", "delivery-section compact");
        builder.OpenElement(581, "header");
        builder.AddContent(583, NotesIcon);
        builder.AddMarkupContent(584, "<span><b>Handover notes</b><small>Optional instructions for the delivery team.</small></span>");
        builder.CloseElement();
        builder.OpenElement(585, "input");
        builder.AddAttribute(586, "placeholder", "Gate, floor, parking, call-on-arrival or surprise delivery…");
        builder.AddAttribute(587, "value", BindConverter.FormatValue(_deliveryInstructions));
        builder.AddAttribute(588, "onchange", EventCallback.Factory.CreateBinder(this, __value => _deliveryInstructions = __value, _deliveryInstructions));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        // Static assurance badges; no state feeds them.
        builder.OpenElement(590, "div");
        builder.AddAttribute(591, "class", "delivery-assurance");
        builder.OpenElement(593, "span");
        builder.AddContent(595, SnowIcon);
        builder.AddContent(596, " Temperature-safe handling");
        builder.CloseElement();
        builder.OpenElement(597, "span");
        builder.AddContent(599, OtpIcon);
        builder.AddContent(600, " Delivery OTP");
        builder.CloseElement();
        builder.OpenElement(601, "span");
        builder.AddContent(603, CameraIcon);
        builder.AddContent(604, " Proof of delivery");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Heading for the progress bar; any step past 3 reads as the final step.
    /// </summary>
    private string ProgressTitle => _step switch
    {
        1 => "Occasion",
        2 => "Cake preferences",
        3 => "Design inspiration",
        _ => "Promise & contact"
    };
    /// <summary>
    /// Keys must match the Names in Occasions; "Something else" and any unknown value fall to the
    /// generic label.
    /// </summary>
    private string CelebrantLabel => _occasion switch
    {
        "Birthday" => "Who is the birthday cake for?",
        "Anniversary" => "Who is celebrating?",
        "Wedding" => "Names of the couple",
        "Baby shower" => "Parent or baby name",
        "Corporate" => "Company or event name",
        _ => "Who or what is this celebration for?"
    };
    /// <summary>
    /// Placeholder text picked the same way as the label, from the current occasion.
    /// </summary>
    private string CelebrantPlaceholder => _occasion switch
    {
        "Birthday" => "Enter their name",
        "Anniversary" => "Enter the names of the couple",
        "Wedding" => "e.g. Aanya & Rohan",
        "Baby shower" => "Enter the parent or baby name",
        "Corporate" => "Enter the company, team or event",
        _ => "Name, group or occasion"
    };
    /// <summary>
    /// First requires the loaded profile to belong to the current channel, so a stale or failed
    /// load blocks progress. Step 4 then needs a date and time at least the lead time ahead: with
    /// 48 hours at 10:00 today, 9:30 two days ahead fails and 10:00 passes. It also needs name, a
    /// valid mobile and consent. Delivery adds address, state, city, a six-digit PIN and a valid
    /// recipient mobile, or the customer's mobile when that is blank.
    /// </summary>
    private bool CanContinue => _pricingProfile?.ChannelId == (_chosenChannel ?? BookingChannelId) && _step switch
    {
        1 => !string.IsNullOrWhiteSpace(_occasion) && !string.IsNullOrWhiteSpace(_celebrant),
        2 => !string.IsNullOrWhiteSpace(_flavour) && _selectedSize.WeightKg > 0,
        3 => true,
        _ => _deliveryDate is { } date
             && date.Date.Add(SelectedTime.ToTimeSpan()) >= DateTime.Now.AddHours(_minimumLeadHours)
             && !string.IsNullOrWhiteSpace(_deliveryTime)
             && !string.IsNullOrWhiteSpace(_customerName)
             && IsValidMobile(_mobile)
             && _consent
             && (_fulfilment != "Delivery" || (!string.IsNullOrWhiteSpace(_addressLine1)
                 && !string.IsNullOrWhiteSpace(_deliveryState) && !string.IsNullOrWhiteSpace(_deliveryCity)
                 && IsValidPostalCode(_postalCode) && IsValidMobile(string.IsNullOrWhiteSpace(_deliveryMobile) ? _mobile : _deliveryMobile)))
    };

    /// <summary>
    /// Parses _deliveryTime in the TimeOptions format; an unparsable value falls back to 3:00 PM,
    /// the same as the field's default.
    /// </summary>
    private TimeOnly SelectedTime =>
        TimeOnly.TryParseExact(_deliveryTime, "h:mm tt", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var time)
            ? time : new(15, 0);

    /// <summary>
    /// Loads the booking profile for the current channel and adapts every option to it. It runs on
    /// each parameter set and is called directly by ChangeBookingOutlet; the _loadedChannel guard
    /// makes repeat calls for the same channel do nothing.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // The chosen outlet wins over the query key, matching every other place that resolves the
        // channel.
        var channel = _chosenChannel ?? BookingChannelId;
        if (channel is null || _loadedChannel == channel.Value) return;
        // Recorded before the await, so a second call for the same channel during the fetch
        // returns immediately instead of fetching twice.
        _loadedChannel = channel.Value;
        var profile = await Api.BookingProfileAsync(channel.Value);
        // On failure the error shows in the footer and the old options stay; the _loadedChannel
        // guard means the same channel is not fetched again.
        if (!profile.IsSuccess || profile.Data is null)
        {
            _submitError = profile.ErrorMessage ?? "This booking link is unavailable."; return;
        }
        // From here on the profile's ChannelId is compared with the current channel in
        // CanContinue.
        _pricingProfile = profile.Data;
        _allowPickup = profile.Data.AllowPickup;
        _allowDelivery = profile.Data.AllowHomeDelivery;
        // Prefers pickup whenever the profile allows it; otherwise starts on delivery.
        _fulfilment = _allowPickup ? "Pickup" : "Delivery";
        _minimumLeadHours = profile.Data.MinimumLeadHours;
        // EarliestDate depends on _minimumLeadHours, so it must be read after the lead time is
        // updated above.
        var earliest = EarliestDate;
        _deliveryDate = earliest;
        var leadEarliest = DateTime.Now.AddHours(_minimumLeadHours);
        // When the earliest date at the chosen time is still inside the lead window, the date and
        // time move to the next half-hour slot after the cutoff.
        if (earliest.Add(SelectedTime.ToTimeSpan()) < leadEarliest)
        {
            // Rounds up to the next :00 or :30; for example a cutoff at 23:45 adds 15 minutes,
            // giving 00:00 on the following day, so the date becomes that day and the time "12:00
            // AM". A cutoff exactly on :00 or :30 moves a full 30 minutes.
            var nextSlot = leadEarliest.AddMinutes(30 - (leadEarliest.Minute % 30));
            _deliveryDate = nextSlot.Date;
            _deliveryTime = nextSlot.ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture);
        }
        // The calendar opens on the month of the lead-time date, even when the slot above moved
        // into the next day.
        _calendarMonth = new DateTime(earliest.Year, earliest.Month, 1);
        // Blank names are dropped, the rest trimmed and deduplicated ignoring case, keeping
        // first-seen order.
        var flavours = (profile.Data.Flavours ?? [])
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .Select(x => x.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
        // An empty or missing profile list keeps the current flavours rather than leaving the menu
        // empty.
        if (flavours.Count > 0)
        {
            _flavours = flavours;
            // Keeps the visitor's flavour when the new list still has it; otherwise selects the
            // first profile flavour.
            if (!_flavours.Contains(_flavour, StringComparer.OrdinalIgnoreCase)) _flavour = _flavours[0];
        }
        // Sizes without a positive weight and servings are discarded and the rest ordered lightest
        // first, so the fallback below picks the smallest.
        var sizes = (profile.Data.CakeSizes ?? [])
            .Where(x => x.WeightKg > 0 && x.SuggestedServings > 0)
            .OrderBy(x => x.WeightKg)
            .ToList();
        if (sizes.Count > 0)
        {
            _cakeSizes = sizes;
            // Keeps the selected size when a size of the same weight exists; otherwise selects the
            // lightest one.
            if (!_cakeSizes.Any(x => x.WeightKg == _selectedSize.WeightKg)) _selectedSize = _cakeSizes[0];
        }
        // Locations without a state name are dropped; this list is replaced even when it ends up
        // empty, which hides every state.
        _locations = (profile.Data.DeliveryLocations ?? [])
            .Where(x => !string.IsNullOrWhiteSpace(x.StateName))
            .OrderBy(x => x.StateName)
            .ToList();
    }

    /// <summary>
    /// Advances the wizard or, on the final step, sends the request; it rechecks CanContinue
    /// because the button state may be stale.
    /// </summary>
    private async Task NextCore()
    {
        if (!CanContinue) return;
        // Moving between steps closes any open menu or calendar so the next step starts collapsed.
        if (_step < 4) { _step++; CloseMenus(); return; }
        // Without a channel from the picker or the query key there is nowhere to submit, so the
        // visitor is told the link is incomplete.
        if ((_chosenChannel ?? BookingChannelId) is not { } bookingChannel) { _submitError = "This booking link is incomplete. Please request a fresh GaldaNo link from the bakery."; return; }
        // The required date and chosen time are combined as local time and converted to UTC for
        // the request. Fulfilment maps to "HomeDelivery" or "Pickup", and a blank recipient name
        // or mobile falls back to the customer's own. The summary text joins occasion and
        // celebrant, for example "Birthday cake for Sam".
        var result = await Api.SubmitPublicAsync(bookingChannel, new CustomOrderPublicRequest(
            _submissionId, _customerName, _mobile, _email, _occasion, $"{_occasion} cake for {_celebrant}",
            _flavour, "To be confirmed", "To be confirmed", "To be confirmed", _designNotes,
            _cakeMessage, _selectedSize.WeightKg, _selectedSize.SuggestedServings,
            DateTime.SpecifyKind(_deliveryDate!.Value.Date.AddHours(SelectedTime.Hour).AddMinutes(SelectedTime.Minute), DateTimeKind.Local)
                .ToUniversalTime(), _fulfilment == "Delivery" ? "HomeDelivery" : "Pickup",
            string.IsNullOrWhiteSpace(_deliveryRecipient) ? _customerName : _deliveryRecipient,
            string.IsNullOrWhiteSpace(_deliveryMobile) ? _mobile : _deliveryMobile, _addressLine1, "", _landmark,
            _deliveryCity, _deliveryState, _postalCode, _deliveryTime, _deliveryInstructions, _attachments));
        // Success switches to the receipt screen; failure keeps step 4 and the same submission id
        // so the visitor can retry.
        if (result.IsSuccess) { _submitted = true; _submitError = ""; }
        else _submitError = result.ErrorMessage ?? "We could not send the request. Please try again.";
    }
    /// <summary>
    /// Steps back without going below 1; menu flags are left as they are.
    /// </summary>
    private void Previous() { if (_step > 1) _step--; }
    /// <summary>
    /// Only called from the pickup button, which is disabled when the profile disallows pickup.
    /// </summary>
    private void SelectPickup() => _fulfilment = "Pickup";
    private void SelectDelivery() => _fulfilment = "Delivery";
    /// <summary>
    /// Colour comes from the flavour's position in _flavours, wrapping every eight entries; an
    /// unknown flavour gives index -1, which Math.Max lifts to 0. For example the tenth flavour,
    /// index 9, uses 9 % 8 = 1, the second colour.
    /// </summary>
    private string FlavourColour(string flavour) =>
        (new[] { "#5f382d", "#d89ca7", "#9e343d", "#d09a45", "#8aac68", "#8a786e", "#6b5478", "#d87f5f" })
        [Math.Max(0, _flavours.FindIndex(x => x.Equals(flavour, StringComparison.OrdinalIgnoreCase))) % 8];
    /// <summary>
    /// Names containing "recommend" or "choose", ignoring case, are labelled as the artist's
    /// suggestion; all others get the generic note.
    /// </summary>
    private static string FlavourNote(string flavour) => flavour.Contains("recommend", StringComparison.OrdinalIgnoreCase)
        || flavour.Contains("choose", StringComparison.OrdinalIgnoreCase)
        ? "Cake artist suggestion" : "Available for custom orders";
    /// <summary>
    /// A blank search shows every flavour; otherwise a case-insensitive substring match.
    /// </summary>
    private IEnumerable<string> FilteredFlavours => _flavours.Where(x =>
        string.IsNullOrWhiteSpace(_flavourSearch) || x.Contains(_flavourSearch, StringComparison.OrdinalIgnoreCase));
    /// <summary>
    /// Matches against label, description and servings joined together, so "20" finds a size that
    /// serves 20 and "kg" matches every size whose label contains it.
    /// </summary>
    private IEnumerable<CustomOrderCakeSizeOption> FilteredSizes => _cakeSizes.Where(x =>
        string.IsNullOrWhiteSpace(_sizeSearch) || $"{x.Label} {x.Description} {x.SuggestedServings}"
            .Contains(_sizeSearch, StringComparison.OrdinalIgnoreCase));
    /// <summary>
    /// Same search rule as flavours, over state names.
    /// </summary>
    private IEnumerable<CustomOrderLocationOption> FilteredStates => _locations.Where(x =>
        string.IsNullOrWhiteSpace(_stateSearch) || x.StateName.Contains(_stateSearch, StringComparison.OrdinalIgnoreCase));
    /// <summary>
    /// Null until a state exactly matching a profile location is chosen; this gates the city
    /// picker.
    /// </summary>
    private CustomOrderLocationOption? SelectedLocation => _locations.FirstOrDefault(x => x.StateName == _deliveryState);
    /// <summary>
    /// With no chosen state the city list is empty.
    /// </summary>
    private IEnumerable<string> FilteredCities => (SelectedLocation?.Cities ?? [])
        .Where(x => string.IsNullOrWhiteSpace(_citySearch) || x.Contains(_citySearch, StringComparison.OrdinalIgnoreCase));
    /// <summary>
    /// Date part of now plus the lead hours, with a negative lead treated as zero; for example 48
    /// hours from Monday 22:00 gives Wednesday.
    /// </summary>
    private DateTime EarliestDate => DateTime.Now.AddHours(Math.Max(0, _minimumLeadHours)).Date;

    /// <summary>
    /// A time slot is offered only when the chosen date at that time is no earlier than now plus
    /// the lead time.
    /// </summary>
    private bool IsTimeAvailable(string value)
    {
        // No chosen date or an unparsable slot value counts as unavailable.
        if (_deliveryDate is not { } selected || !TimeOnly.TryParseExact(
            value, "h:mm tt", System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out var time)) return false;
        return selected.Date.Add(time.ToTimeSpan()) >= DateTime.Now.AddHours(_minimumLeadHours);
    }

    /// <summary>
    /// Builds the 42 cells, six weeks of seven, of a Sunday-first month grid.
    /// </summary>
    private IEnumerable<CalendarCell> CalendarCells
    {
        get
        {
            var first = new DateTime(_calendarMonth.Year, _calendarMonth.Month, 1);
            // DayOfWeek counts Sunday as 0, so the grid starts on the Sunday on or before the
            // first; a month beginning on Wednesday starts three days earlier.
            var start = first.AddDays(-(int)first.DayOfWeek);
            for (var i = 0; i < 42; i++)
            {
                var date = start.AddDays(i);
                // Cells from the adjacent months are marked Outside; days before EarliestDate are
                // disabled.
                yield return new(date, date.Month != _calendarMonth.Month, date.Date < EarliestDate.Date);
            }
        }
    }

    /// <summary>
    /// Joins only the classes that apply, for example "selected today" or "outside".
    /// </summary>
    private string CalendarClass(CalendarCell cell) => string.Join(" ", new[]
    {
        cell.Outside ? "outside" : "", _deliveryDate?.Date == cell.Date.Date ? "selected" : "",
        cell.Date.Date == DateTime.Today ? "today" : ""
    }.Where(x => x.Length > 0));

    /// <summary>
    /// Closes every other menu, then opens this one; clicking the trigger again leaves it open.
    /// </summary>
    private void ToggleFlavour() { CloseMenus(); _flavourOpen = true; }
    private void ToggleSize() { CloseMenus(); _sizeOpen = true; }
    private void ToggleState() { CloseMenus(); _stateOpen = true; }
    /// <summary>
    /// Refuses to open the city menu until a state with a location is chosen.
    /// </summary>
    private void ToggleCity() { if (SelectedLocation is null) return; CloseMenus(); _cityOpen = true; }
    /// <summary>
    /// Unlike the menu openers, this flips the calendar; the target state is read before CloseMenus
    /// resets it.
    /// </summary>
    private void ToggleCalendar() { var shouldOpen = !_calendarOpen; CloseMenus(); _calendarOpen = shouldOpen; }
    /// <summary>
    /// Chained assignment sets every menu and calendar flag to false in one statement.
    /// </summary>
    private void CloseMenus() => _flavourOpen = _sizeOpen = _stateOpen = _cityOpen = _calendarOpen = false;
    private void SelectFlavour(string value) { _flavour = value; _flavourOpen = false; _flavourSearch = ""; }
    private void SelectSize(CustomOrderCakeSizeOption value) { _selectedSize = value; _sizeOpen = false; _sizeSearch = ""; }
    /// <summary>
    /// Clears the city because it belonged to the previously chosen state's list.
    /// </summary>
    private void SelectState(CustomOrderLocationOption value) { _deliveryState = value.StateName; _deliveryCity = ""; _stateOpen = false; _stateSearch = ""; }
    private void SelectCity(string value) { _deliveryCity = value; _cityOpen = false; _citySearch = ""; }
    private void MoveCalendar(int months) => _calendarMonth = _calendarMonth.AddMonths(months);
    /// <summary>
    /// Sets the required date from a calendar cell and closes the popover.
    /// </summary>
    private void SelectDate(DateTime value)
    {
        // Ignores dates before the earliest allowed one, even if a click reaches a disabled cell.
        if (value.Date < EarliestDate.Date) return;
        _deliveryDate = value.Date;
        // Follows the chosen date, so picking a cell from an adjacent month shows that month next
        // time.
        _calendarMonth = new DateTime(value.Year, value.Month, 1);
        _calendarOpen = false;
    }
    /// <summary>
    /// The search handlers store the typed text, using an empty string when the event value is
    /// null.
    /// </summary>
    private void FilterFlavours(ChangeEventArgs e) => _flavourSearch = e.Value?.ToString() ?? "";
    private void FilterSizes(ChangeEventArgs e) => _sizeSearch = e.Value?.ToString() ?? "";
    private void FilterStates(ChangeEventArgs e) => _stateSearch = e.Value?.ToString() ?? "";
    private void FilterCities(ChangeEventArgs e) => _citySearch = e.Value?.ToString() ?? "";
    /// <summary>
    /// Occasion cards in display order; each Name must match a case in CelebrantLabel and
    /// CelebrantPlaceholder.
    /// </summary>
    private static readonly (string Name, string Icon, string Description)[] Occasions =
    [
        ("Birthday", "cake", "Make a wish"), ("Anniversary", "favorite", "Celebrate together"),
        ("Wedding", "diamond", "Your beautiful day"), ("Baby shower", "child_friendly", "Welcome little one"),
        ("Corporate", "business_center", "Make an impression"), ("Something else", "auto_awesome", "A moment of your own")
    ];
    /// <summary>
    /// 48 half-hour slots from 12:00 AM to 11:30 PM, each with the same "h:mm tt" text as value and
    /// label, so stored values parse back with the pattern SelectedTime uses.
    /// </summary>
    private static readonly (string Value, string Label)[] TimeOptions = Enumerable.Range(0, 48)
        .Select(x => DateTime.Today.AddMinutes(x * 30))
        .Select(x => (x.ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture),
                      x.ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture))).ToArray();
    /// <summary>
    /// Sunday-first headings, matching the grid start in CalendarCells.
    /// </summary>
    private static readonly string[] Weekdays = ["Su", "Mo", "Tu", "We", "Th", "Fr", "Sa"];
    /// <summary>
    /// Inline SVG icons held as MarkupString so AddContent writes them as raw markup instead of
    /// escaped text.
    /// </summary>
    private static readonly MarkupString Chevron = new("<svg class='ui-icon chevron' viewBox='0 0 24 24' aria-hidden='true'><path d='m7 9.5 5 5 5-5' fill='none' stroke='currentColor' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/></svg>");
    private static readonly MarkupString SearchIcon = new("<svg class='ui-icon' viewBox='0 0 24 24' aria-hidden='true'><circle cx='11' cy='11' r='7' fill='none' stroke='currentColor' stroke-width='2'/><path d='m16.5 16.5 4 4' fill='none' stroke='currentColor' stroke-width='2' stroke-linecap='round'/></svg>");
    private static readonly MarkupString CheckIcon = new("<svg class='ui-icon check' viewBox='0 0 24 24' aria-hidden='true'><path d='m5 12.5 4.2 4.2L19 7' fill='none' stroke='currentColor' stroke-width='2.3' stroke-linecap='round' stroke-linejoin='round'/></svg>");
    private static readonly MarkupString CakeIcon = new("<svg class='ui-icon feature-icon' viewBox='0 0 24 24' aria-hidden='true'><path d='M5 11h14v8H5zM7 8h10v3H7zM9 8V5m3 3V4m3 4V5M5 15c2 1.4 4 .1 7 0 3-.1 5 1.4 7 0' fill='none' stroke='currentColor' stroke-width='1.8' stroke-linejoin='round'/></svg>");
    private static readonly MarkupString CalendarIcon = new("<svg class='ui-icon feature-icon' viewBox='0 0 24 24' aria-hidden='true'><rect x='3.5' y='5.5' width='17' height='15' rx='3' fill='none' stroke='currentColor' stroke-width='1.8'/><path d='M7 3.5v4m10-4v4M3.5 10h17' fill='none' stroke='currentColor' stroke-width='1.8' stroke-linecap='round'/><path d='M8 14h2m4 0h2m-8 3h2' stroke='currentColor' stroke-width='2' stroke-linecap='round'/></svg>");
    private static readonly MarkupString ClockIcon = new("<svg class='ui-icon feature-icon' viewBox='0 0 24 24' aria-hidden='true'><circle cx='12' cy='12' r='8.5' fill='none' stroke='currentColor' stroke-width='1.8'/><path d='M12 7v5l3.5 2' fill='none' stroke='currentColor' stroke-width='1.8' stroke-linecap='round'/></svg>");
    private static readonly MarkupString PreviousIcon = new("<svg class='ui-icon' viewBox='0 0 24 24'><path d='m14.5 6-6 6 6 6' fill='none' stroke='currentColor' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/></svg>");
    private static readonly MarkupString NextIcon = new("<svg class='ui-icon' viewBox='0 0 24 24'><path d='m9.5 6 6 6-6 6' fill='none' stroke='currentColor' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/></svg>");
    private static readonly MarkupString TruckIcon = new("<svg class='ui-icon delivery-hero-icon' viewBox='0 0 24 24'><path d='M3 6h11v11H3zm11 4h4l3 3v4h-7z' fill='none' stroke='currentColor' stroke-width='1.8' stroke-linejoin='round'/><circle cx='7' cy='18' r='2'/><circle cx='18' cy='18' r='2'/></svg>");
    private static readonly MarkupString StoreIcon = new("<svg class='ui-icon delivery-hero-icon' viewBox='0 0 24 24'><path d='M4 10v10h16V10M3 10l2-6h14l2 6M7 20v-6h5v6' fill='none' stroke='currentColor' stroke-width='1.8' stroke-linecap='round' stroke-linejoin='round'/><path d='M3 10c1.2 1.7 3.4 1.7 4.5 0 1.2 1.7 3.4 1.7 4.5 0 1.2 1.7 3.4 1.7 4.5 0 1.2 1.7 3.4 1.7 4.5 0' fill='none' stroke='currentColor' stroke-width='1.8'/></svg>");
    private static readonly MarkupString PersonIcon = new("<svg class='ui-icon section-icon' viewBox='0 0 24 24'><circle cx='12' cy='8' r='3.5' fill='none' stroke='currentColor' stroke-width='1.8'/><path d='M5 20c.7-4.1 3-6.2 7-6.2s6.3 2.1 7 6.2' fill='none' stroke='currentColor' stroke-width='1.8' stroke-linecap='round'/></svg>");
    private static readonly MarkupString PinIcon = new("<svg class='ui-icon section-icon' viewBox='0 0 24 24'><path d='M19 10c0 5-7 11-7 11S5 15 5 10a7 7 0 1 1 14 0Z' fill='none' stroke='currentColor' stroke-width='1.8'/><circle cx='12' cy='10' r='2.3'/></svg>");
    private static readonly MarkupString NotesIcon = new("<svg class='ui-icon section-icon' viewBox='0 0 24 24'><path d='M5 4h14v16H5zM8 8h8m-8 4h8m-8 4h5' fill='none' stroke='currentColor' stroke-width='1.8' stroke-linecap='round' stroke-linejoin='round'/></svg>");
    private static readonly MarkupString SnowIcon = new("<svg class='ui-icon' viewBox='0 0 24 24'><path d='M12 3v18M4.2 7.5l15.6 9M4.2 16.5l15.6-9M9 5l3 2 3-2M9 19l3-2 3 2' fill='none' stroke='currentColor' stroke-width='1.7' stroke-linecap='round'/></svg>");
    private static readonly MarkupString OtpIcon = new("<svg class='ui-icon' viewBox='0 0 24 24'><rect x='4' y='5' width='16' height='14' rx='3' fill='none' stroke='currentColor' stroke-width='1.8'/><path d='M8 10h1m3 0h1m3 0h1M8 14h8' stroke='currentColor' stroke-width='2' stroke-linecap='round'/></svg>");
    private static readonly MarkupString CameraIcon = new("<svg class='ui-icon' viewBox='0 0 24 24'><path d='M4 8h4l1.5-2h5L16 8h4v11H4z' fill='none' stroke='currentColor' stroke-width='1.8' stroke-linejoin='round'/><circle cx='12' cy='13' r='3'/></svg>");
    /// <summary>
    /// One calendar day: its date, whether it lies outside the shown month, and whether it is
    /// before the earliest date.
    /// </summary>
    private sealed record CalendarCell(DateTime Date, bool Outside, bool Disabled);

    /// <summary>
    /// Accepts a ten-digit mobile beginning with 6 to 9, allowing spaces, parentheses, plus and
    /// hyphens as separators.
    /// </summary>
    private static bool IsValidMobile(string? value)
    {
        // Any character besides ASCII digits and those separators rejects the value outright, as
        // does a blank value.
        if (string.IsNullOrWhiteSpace(value) || value.Any(c => !char.IsAsciiDigit(c) && c is not ' ' and not '(' and not ')' and not '+' and not '-')) return false;
        // After the filter above only ASCII digits remain here, so this collects the number
        // without separators.
        var digits = new string((value ?? "").Where(char.IsDigit).ToArray());
        // A 12-digit string beginning 91 has those two digits dropped; for example "+91 90000
        // 00000" becomes "9000000000".
        if (digits.Length == 12 && digits.StartsWith("91")) digits = digits[2..];
        // Exactly ten digits with a first digit from 6 to 9; "5000000000" fails the first-digit
        // rule.
        return digits.Length == 10 && digits[0] is >= '6' and <= '9';
    }
    /// <summary>
    /// Exactly six characters, all digits; null fails because the lifted length comparison is
    /// false.
    /// </summary>
    private static bool IsValidPostalCode(string? value) => value?.Length == 6 && value.All(char.IsDigit);
    /// <summary>
    /// True only for non-blank invalid input, so untouched fields show no error text.
    /// </summary>
    private static bool MobileHasError(string? value) => !string.IsNullOrWhiteSpace(value) && !IsValidMobile(value);
    private bool PostalHasError => !string.IsNullOrWhiteSpace(_postalCode) && !IsValidPostalCode(_postalCode);

    /// <summary>
    /// Returns from the receipt to step 1 with a new submission id; all other entered values,
    /// photos and the chosen outlet stay as they were.
    /// </summary>
    private void StartAgain()
    {
        _submitted = false; _step = 1; _submissionId = Guid.NewGuid();
    }
}
