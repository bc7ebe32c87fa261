/*
 * Holds the injected services, fixed lookup tables and mutable form state for the custom cake
 * orders page, plus the small handlers that its markup binds to. On the intake form, flavour and
 * size changes run CustomOrderPricing.Resolve against the loaded settings and write the result
 * back into the price and advance fields. Order summaries become CakeOrder records through Map,
 * which derives a progress percentage, a colour tone and the next status from the status string.
 * StageLane sorts the same statuses into production lanes. Choosing a delivery state reloads the
 * city list from the admin API.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components.Pages;

public partial class CustomCakeOrdersPage : ComponentBase
{
    /// <summary>
    /// Blazor assigns these before the component's lifecycle methods run, so the null! initialisers
    /// are not read during normal rendering.
    /// </summary>
    [Inject]
    private IClientAuthService Auth { get; set; } = null!;
    [Inject]
    private ProductsApiClient ProductsApi { get; set; } = null!;
    [Inject]
    private OwnerAdminApiClient AdminApi { get; set; } = null!;
    [Inject]
    private CustomOrdersApiClient Api { get; set; } = null!;
    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;
    [Inject]
    private NavigationManager Navigation { get; set; } = null!;
    /// <summary>
    /// The field is readonly, so a refresh has to clear and refill this same list instead of
    /// assigning a new one.
    /// </summary>
    private readonly List<CakeOrder> Orders = [];
    /// <summary>
    /// _settingsSection starts at "rules", the first key here, so the settings view opens on that
    /// tab.
    /// </summary>
    private static readonly (string key, string label)[] SettingTabs = [("rules", "Booking rules"), ("menu", "Flavours & sizes"), ("delivery", "Delivery & billing"), ("storage", "Photo storage")];
    private static readonly string[] Occasions = ["Birthday", "Anniversary", "Wedding", "Baby shower"];
    private static readonly string[] NotificationSettings = ["Quote & proof ready", "Advance received", "Order ready"];
    /// <summary>
    /// Each row has a role name followed by four flags, in the order accept, quote, payment and
    /// delivery.
    /// </summary>
    private static readonly (string role, bool accept, bool quote, bool payment, bool delivery)[] RoleRows = [("Owner", true, true, true, true), ("Manager", true, true, true, true), ("Cashier", true, false, true, false), ("Cake artist", true, false, false, false), ("Rider", false, false, false, true)];
    /// <summary>
    /// Every key here is a value that StageLane can return, so each order status maps to one of
    /// these four lanes.
    /// </summary>
    private static readonly (string key, string label, string icon, int wip)[] ProductionLanes = [("prep", "Prep & baking", "outdoor_grill", 2), ("finish", "Finishing", "palette", 2), ("quality", "Quality check", "fact_check", 1), ("ready", "Ready", "inventory_2", 1)];
    private int _maxPhotos = 4, _maxOriginalMb = 3, _retentionHours = 24, _ruleLead = 48, _ruleCapacity = 12;
    private decimal _ruleAdvance = 50, _exampleDistance = 5;
    private bool _ruleProof = true, _ruleActive = true, _rulePickup = true, _ruleDelivery = true;
    private Guid _draftCommand = Guid.NewGuid();
    private string _clientName = "Client workspace", _view = "orders", _settingsSection = "rules", _storageMessage = "";
    private List<FlavourEditor> _flavourRows = [];
    private List<SizeEditor> _sizeRows = [];
    private List<OutletDto> _outlets = [];
    private string _search = "", _statusFilter = "";
    /// <summary>
    /// DateTime.Today is local midnight, and PreviousWeek and NextWeek move this start by seven
    /// days at a time.
    /// </summary>
    private DateTime _calendarStart = DateTime.Today;
    /// <summary>
    /// _occasion starts at Occasions[0], which is "Birthday".
    /// </summary>
    private string _newCustomer = "", _occasion = Occasions[0], _newMobile = "", _newFlavour = "Belgian chocolate";
    private decimal _newWeight = 2;
    private int _newServings = 20;
    private string _newMessage = "";
    /// <summary>
    /// This is computed once, when the component is created, in local time.
    /// </summary>
    private DateTime _newPromise = DateTime.Now.AddDays(3);
    private string _newFulfilment = "Pickup";
    private List<ProductDto> _products = [];
    private List<TaxRuleDto> _taxRules = [];
    private string _newDeliveryWindow = "", _newDeliveryRecipient = "", _newDeliveryMobile = "";
    private string _newDeliveryAddress = "", _newDeliveryLandmark = "", _newDeliveryCity = "";
    private string _newDeliveryState = "", _newDeliveryStateCode = "", _newDeliveryPostalCode = "";
    private string _newDeliveryInstructions = "";
    private string _flavourOptions = "", _cakeSizeOptions = "";
    private List<LocationStateDto> _staffStates = [];
    private List<LocationCityDto> _staffCities = [];
    private readonly List<CustomOrderAttachmentInput> _newAttachments = [];

    /// <summary>
    /// A blank search returns every configured size, otherwise the match is a case-insensitive
    /// substring test on Label. With no settings loaded, the result is empty. The result is wrapped
    /// in a Task so the method fits the async search delegate shape.
    /// </summary>
    private Task<IEnumerable<CustomOrderCakeSizeOption>> SearchIntakeSizes(string value, CancellationToken ct) =>
        Task.FromResult((_settings?.CakeSizes ?? []).Where(x => string.IsNullOrWhiteSpace(value)
            || x.Label.Contains(value, StringComparison.OrdinalIgnoreCase)));
    private string FlavourPriceLabel(string value)
    {
        // The weight used here is the current intake weight, so each flavour in the list is priced
        // at the size chosen on the form.
        var price = CustomOrderPricing.Resolve(value, _newWeight, _settings?.WeightPrices, _settings?.FlavourPrices);
        // With a resolved price of 1200 at 2 kg this gives "Belgian chocolate · ₹1,200 for 2 kg".
        // If Resolve returns null, only the flavour name is shown.
        return price is null ? value : $"{value} · {Money(price.Value)} for {_newWeight:0.##} kg";
    }
    private string IntakePriceNote =>
        CustomOrderPricing.Resolve(_newFlavour, _newWeight, _settings?.WeightPrices, _settings?.FlavourPrices) is not { } price
        ? "No configured price for this selection. Enter the agreed order price."
        : $"Suggested cake price: {Money(price)} for {_newWeight:0.##} kg. Weight-specific pricing takes priority; tax and delivery are extra.";
    private void IntakeFlavourChanged(string value)
    {
        // A null selection becomes an empty flavour, which then goes through pricing like any
        // other value.
        _newFlavour = value ?? "";
        ApplyFlavourPrice();
    }
    private void IntakeSizeChanged(CustomOrderCakeSizeOption value)
    {
        // A null size is ignored, so clearing the picker keeps the previous weight and servings.
        if (value is null) { return; }
        _newWeight = value.WeightKg;
        _newServings = value.SuggestedServings;
        ApplyFlavourPrice();
    }
    private void ApplyFlavourPrice()
    {
        // This overwrites any price typed through SetNewPrice. A later flavour or size change
        // resets a manual price. An unresolved price becomes 0.
        _newPrice = CustomOrderPricing.Resolve(_newFlavour, _newWeight, _settings?.WeightPrices,
            _settings?.FlavourPrices) ?? 0;
        // The advance is the minimum percentage of the price, rounded to two places with the
        // default banker's rounding. For example, 999 at 33% gives 329.67. With no settings the
        // percentage is 0, so the advance is 0.
        _newAdvance = Math.Round(_newPrice * (_settings?.MinimumAdvancePercent ?? 0) / 100, 2);
    }

    private void SetRuleLead(int value) => _ruleLead = value;
    private void SetRuleCapacity(int value) => _ruleCapacity = value;
    private void SetRuleAdvance(decimal value) => _ruleAdvance = value;
    private void SetRuleActive(bool value) => _ruleActive = value;
    private void SetRuleProof(bool value) => _ruleProof = value;
    private void SetSelectedTaxRule(int value) => _selectedTaxRuleId = value;
    /// <summary>
    /// This and SetDeliveryDefaultProduct write the same _defaultProductId, so the rules tab and
    /// the delivery tab share one default product.
    /// </summary>
    private void SetRulesDefaultProduct(int? value) => _defaultProductId = value;
    private void AddFlavourRow() => _flavourRows.Add(new());
    private void AddSizeRow() => _sizeRows.Add(new());
    private void SetRulePickup(bool value) => _rulePickup = value;
    private void SetRuleDelivery(bool value) => _ruleDelivery = value;
    private void SetRuleRadius(decimal value) => _ruleRadius = value;
    private void SetRuleFee(decimal value) => _ruleFee = value;
    private void SetExampleDistance(decimal value) => _exampleDistance = value;
    private void SetDeliveryDefaultProduct(int? value) => _defaultProductId = value;
    private void SetMaxPhotos(int value) => _maxPhotos = value;
    private void SetMaxOriginalMb(int value) => _maxOriginalMb = value;
    /// <summary>
    /// The new value is stored before RetentionChanged runs, so that method sees the updated hours.
    /// </summary>
    private Task SetRetentionHours(int value) { _retentionHours = value; RetentionChanged(); return Task.CompletedTask; }
    private void SetConfirmCleanup(bool value) => _confirmCleanup = value;
    private void OpenEnquiries() => OpenInbox("Enquiry");
    private void OpenQuoted() => OpenInbox("Quoted");
    private void OpenReady() => OpenInbox("Ready");
    /// <summary>
    /// An empty status string is what opens the inbox for every status.
    /// </summary>
    private void OpenAllInbox() => OpenInbox("");
    private void SetSearch(string value) => _search = value;
    private void SetStatusFilter(string value) => _statusFilter = value;
    private void ClearSelectedDay() => _selectedDay = null;
    private void SetNewMobile(string value) => _newMobile = value;
    private void SetNewMessage(string value) => _newMessage = value;
    private void SetNewPrice(decimal value) => _newPrice = value;
    private void SetNewAdvance(decimal value) => _newAdvance = value;
    private void SetNewFulfilment(string value) => _newFulfilment = value;
    private void SetNewDeliveryWindow(string value) => _newDeliveryWindow = value;
    private void SetNewDeliveryRecipient(string value) => _newDeliveryRecipient = value;
    private void SetNewDeliveryMobile(string value) => _newDeliveryMobile = value;
    private void SetNewDeliveryAddress(string value) => _newDeliveryAddress = value;
    private void SetNewDeliveryCity(string value) => _newDeliveryCity = value;
    private void SetNewDeliveryPostalCode(string value) => _newDeliveryPostalCode = value;
    private void SetNewDeliveryLandmark(string value) => _newDeliveryLandmark = value;
    private void SetNewDeliveryFee(decimal value) => _newDeliveryFee = value;
    private void SetNewDeliveryInstructions(string value) => _newDeliveryInstructions = value;
    /// <summary>
    /// Returns inline SVG path markup for the three named occasions. Any other value, including
    /// "Birthday", gets the last branch.
    /// </summary>
    private static string IntakeOccasionIcon(string value) => value switch
    {
        "Wedding" => "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 21.35l-1.45-1.32C5.4 15.36 2 12.28 2 8.5 2 5.42 4.42 3 7.5 3c1.74 0 3.41.81 4.5 2.09C13.09 3.81 14.76 3 16.5 3 19.58 3 22 5.42 22 8.5c0 3.78-3.4 6.86-8.55 11.54L12 21.35z\"/>",
        "Anniversary" => "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 9l1.25-2.75L23 5l-2.75-1.25L19 1l-1.25 2.75L15 5l2.75 1.25L19 9zm-7.5.5L9 4 6.5 9.5 1 12l5.5 2.5L9 20l2.5-5.5L17 12l-5.5-2.5zM19 15l-1.25 2.75L15 19l2.75 1.25L19 23l1.25-2.75L23 19l-2.75-1.25L19 15z\"/>",
        "Baby shower" => "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M13 2v8h8c0-4.42-3.58-8-8-8zm6.32 13.89C20.37 14.54 21 12.840 21 11H6.44l-.95-2H2v2h2.22s1.89 4.07 2.12 4.42c-1.1.59-1.84 1.750-1.84 3.08C4.5 20.43 6.07 22 8 22c1.76 0 3.22-1.3 3.46-3h2.08c.24 1.7 1.7 3 3.46 3 1.93 0 3.5-1.57 3.5-3.5 0-1.04-.46-1.97-1.18-2.61zM8 20c-.83 0-1.5-.67-1.5-1.5S7.17 17 8 17s1.5.67 1.5 1.5S8.83 20 8 20zm9 0c-.83 0-1.5-.67-1.5-1.5S16.17 17 17 17s1.5.67 1.5 1.5S17.83 20 17 20z\"/>",
        _ => "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 6c1.11 0 2-.9 2-2 0-.38-.1-.73-.29-1.03L12 0l-1.71 2.97c-.19.3-.29.65-.29 1.03 0 1.1.9 2 2 2zm4.6 9.99l-1.07-1.07-1.08 1.07c-1.3 1.3-3.58 1.31-4.89 0l-1.07-1.07-1.09 1.07C6.75 16.64 5.88 17 4.96 17c-.73 0-1.4-.23-1.96-.61V21c0 .55.45 1 1 1h16c.55 0 1-.45 1-1v-4.61c-.56.38-1.23.61-1.96.61-.92 0-1.790-.36-2.44-1.01zM18 9h-5V7h-2v2H6c-1.66 0-3 1.34-3 3v1.54c0 1.08.88 1.96 1.96 1.96.52 0 1.02-.2 1.38-.57l2.14-2.13 2.13 2.13c.74.74 2.03.74 2.77 0l2.14-2.13 2.13 2.13c.37.37.86.57 1.38.57 1.08 0 1.96-.88 1.96-1.96V12C21 10.34 19.66 9 18 9z\"/>"
    };
    /// <summary>
    /// A null value gives a null Length, which is not equal to 6, so the All check is never reached
    /// and the result is false. char.IsDigit also accepts Unicode decimal digits outside 0–9.
    /// </summary>
    private static bool IsValidPostalCode(string value) => value?.Length == 6 && value.All(char.IsDigit);
    private async Task StaffStateChanged(ChangeEventArgs e)
    {
        _newDeliveryStateCode = e.Value?.ToString() ?? "";
        _newDeliveryState = _staffStates.FirstOrDefault(x => x.Code == _newDeliveryStateCode)?.Name ?? "";
        // The city and the city list are cleared before the fetch, so a city from the previous
        // state cannot stay selected while the new list loads.
        _newDeliveryCity = "";
        _staffCities = [];
        // An empty code, from clearing the state, skips the API call and leaves the city list
        // empty.
        if (_newDeliveryStateCode.Length > 0)
        {
            var response = await AdminApi.GetCitiesAsync(_newDeliveryStateCode);
            // A null Data becomes an empty list. Cities are sorted by name for the picker.
            _staffCities = (response.Data ?? []).OrderBy(x => x.Name).ToList();
        }
    }
    /// <summary>
    /// Only the "settings" tab depends on _canSettings. Every other key always passes.
    /// </summary>
    private bool CanShowTab((string key, string label, string icon, int count) x) => x.key != "settings" || _canSettings;
    private Task SelectOrder(CakeOrder order)
    {
        // Orders still waiting for outlet sync are not opened. The user gets an info message and
        // _selectedOrder stays unchanged.
        if (order.Status == "Awaiting outlet sync")
        {
            Snackbar.Add("Request received in Cloud. Connect this outlet's primary Hub to import it before quoting or processing.", Severity.Info);
            return Task.CompletedTask;
        }
        _selectedOrder = order;
        return Task.CompletedTask;
    }
    private void PreviousWeek() => _calendarStart = _calendarStart.AddDays(-7);
    private void NextWeek() => _calendarStart = _calendarStart.AddDays(7);
    private void CloseOrder() => _selectedOrder = null;
    /// <summary>
    /// Takes the first letter of each of the first two non-empty words, so "Asha  Rao Kumar" gives
    /// "AR". A blank name gives "".
    /// </summary>
    private static string Initials(string name) =>
        string.Concat(name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Take(2).Select(x => x[0]));
    /// <summary>
    /// N0 rounds to whole rupees and uses the current culture's grouping, so 1250 shows as "₹1,250"
    /// in a culture that groups with commas.
    /// </summary>
    private static string Money(decimal value) => value == 0 ? "₹0" : $"₹{value:N0}";
    private bool IsSelectedOutlet(OutletDto x) => x.Id == _outletId;
    private static string OccasionIcon(string value) => value switch
    {
        "Wedding" => "favorite",
        "Anniversary" => "auto_awesome",
        "Baby shower" => "child_friendly",
        _ => "cake"
    };
    private static CakeOrder Map(CustomOrderSummary x)
    {
        // Any unrecognised status gets 5, which is below Draft, so unknown orders show the least
        // progress.
        var progress = x.Status switch { "Draft" => 8, "Enquiry" => 15, "Quoted" => 25, "Confirmed" => 35,
            "ProofApproval" => 45, "Production" => 65, "QualityCheck" => 78, "Ready" => 90,
            "OutForDelivery" => 94, "Completed" => 100, _ => 5 };
        // Ready (90), OutForDelivery (94) and Completed (100) are rose. Production (65) and
        // QualityCheck (78) are violet. Confirmed (35) and ProofApproval (45) are green. Draft,
        // Enquiry, Quoted and unknown statuses are amber.
        var tone = progress >= 90 ? "rose" : progress >= 55 ? "violet" : progress >= 30 ? "green" : "amber";
        // The promise time is converted from UTC to local time twice: once as display text and
        // once as a DateTime for the calendar. The same progress value is passed for both
        // Completion and Progress.
        return new(x.Id, x.OrderNumber, x.Source, x.Status, tone, x.CustomerName, x.Mobile, x.DesignTitle, x.Flavour,
            $"{x.WeightKg:0.##} kg", x.Servings, x.CakeMessage, x.PromiseAtUtc.ToLocalTime().ToString("dd MMM · h:mm tt"),
            x.PromiseAtUtc.ToLocalTime(), x.FulfilmentType == "HomeDelivery" ? "Home delivery" : "Pickup", x.TotalAmount,
            x.BalanceAmount, progress, NextStatus(x.Status), progress, x.AssignedTo);
    }
    /// <summary>
    /// Ready goes straight to Completed. Completed and any unlisted status map to themselves.
    /// </summary>
    private static string NextStatus(string status) => status switch
    {
        "Draft" => "Enquiry", "Enquiry" => "Quoted", "Quoted" => "Confirmed", "Confirmed" => "ProofApproval",
        "ProofApproval" => "Production", "Production" => "QualityCheck", "QualityCheck" => "Ready",
        "Ready" => "Completed", "OutForDelivery" => "Completed", _ => status
    };
    /// <summary>
    /// Draft, Enquiry, Quoted, Confirmed, ProofApproval and unknown statuses all fall to the "prep"
    /// lane.
    /// </summary>
    private static string StageLane(string status) => status switch
    {
        "QualityCheck" => "quality",
        "Ready" or "OutForDelivery" or "Completed" => "ready",
        "Production" => "finish",
        _ => "prep"
    };
    private sealed partial record CakeOrder(Guid Id, string Number, string Source, string Status, string Tone, string Customer,
        string Phone, string Title, string Flavour, string Weight, int Servings, string Message, string Promise,
        DateTime PromiseAt, string Fulfilment, decimal Total, decimal Balance, int Completion, string NextStep,
        int Progress, string AssignedTo);
    /// <summary>
    /// New rows from AddFlavourRow start with Id 0, Active set to true, an empty name and no price.
    /// </summary>
    private sealed class FlavourEditor
    {
        public int Id { get; set; }
        public int SortOrder { get; set; }
        public bool Active { get; set; } = true;
        public string Name { get; set; } = "";
        /// <summary>
        /// The price is nullable, so a row can have no flavour price.
        /// </summary>
        public decimal? Price { get; set; }
        public Dictionary<decimal, decimal> Weights { get; set; } = [];
    }
    /// <summary>
    /// New rows from AddSizeRow start with Id 0, Active set to true, a weight of 1 and 12 servings.
    /// </summary>
    private sealed class SizeEditor
    {
        public int Id { get; set; }
        public int SortOrder { get; set; }
        public bool Active { get; set; } = true;
        public string Label { get; set; } = "";
        public decimal Weight { get; set; } = 1;
        public int Servings { get; set; } = 12;
        public string Description { get; set; } = "";
    }
}
