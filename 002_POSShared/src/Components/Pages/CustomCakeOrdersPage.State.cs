using MudBlazor;
using POS.Shared.Dtos;

namespace POS.Shared.Components.Pages;

/// <summary>
/// The page's state and the members its render code and other partials read: the loaded settings,
/// report and selection, the board's filters and computed lists, and the settings saves.
/// </summary>
public partial class CustomCakeOrdersPage
{
    private CustomOrderSettings? _settings;
    private CustomOrderReport? _report;
    private CustomOrderStoragePreview? _storage;
    private int? _outletId;
    private CakeOrder? _selectedOrder;
    private bool _canSettings, _showNewOrder, _savingDraft, _mutating, _storageBusy, _confirmCleanup;
    private decimal _newPrice, _newAdvance, _newDeliveryFee;
    private decimal _ruleRadius, _ruleFee;
    private int? _defaultProductId;
    private int _selectedTaxRuleId;
    /// <summary>The board's promise-date range; null ends mean no limit.</summary>
    private DateTime? _from, _to;
    /// <summary>The day picked on the date rail, if any.</summary>
    private DateTime? _selectedDay;

    private static readonly string[] ClosedStatuses = ["Completed", "Cancelled"];
    private static readonly string[] ProductionStatuses = ["Confirmed", "ProofApproval", "Production", "QualityCheck", "Ready", "OutForDelivery"];

    private sealed partial record CakeOrder
    {
        /// <summary>The estimate shown for the order: its quoted total, or "To quote" before a price is agreed.</summary>
        public string Est => Total > 0 ? Money(Total) : "To quote";
    }

    /// <summary>
    /// The tax rate of a counter order's cake line: the saved GST rule's rate, else the saved billing
    /// product's own rate, else 0.
    /// </summary>
    private decimal DefaultTaxRate =>
        _taxRules.FirstOrDefault(x => x.Id == _settings?.DefaultTaxRuleId) is { } rule ? rule.GstPercent + rule.CessPercent
        : _products.FirstOrDefault(x => x.Id == _settings?.DefaultProductId)?.TaxRate ?? 0;

    /// <summary>The selected order in the shape the workspace takes.</summary>
    private CustomOrderSummary WorkspaceOrder => _selectedOrder is not { } o ? new() : new()
    {
        Id = o.Id, OrderNumber = o.Number, Source = o.Source, Status = o.Status, CustomerName = o.Customer,
        Mobile = o.Phone, DesignTitle = o.Title, Flavour = o.Flavour,
        WeightKg = decimal.TryParse(o.Weight.Split(' ')[0], out var weight) ? weight : 0,
        Servings = o.Servings, CakeMessage = o.Message, PromiseAtUtc = o.PromiseAt.ToUniversalTime(),
        FulfilmentType = o.Fulfilment == "Home delivery" ? "HomeDelivery" : "Pickup",
        TotalAmount = o.Total, BalanceAmount = o.Balance, PaidAmount = o.Total - o.Balance, AssignedTo = o.AssignedTo
    };

    // --- Views and the order board -----------------------------------------------------------------

    private IEnumerable<(string key, string label, string icon, int count)> Views =>
    [
        ("orders", "Orders", "receipt_long", Orders.Count),
        ("production", "Production", "bakery_dining", ProductionTasks.Count()),
        ("calendar", "Calendar", "calendar_month", CalendarOrders.Count()),
        ("insights", "Insights", "insights", 0),
        ("settings", "Settings", "tune", 0)
    ];
    private bool IsViewVisible((string key, string label, string icon, int count) view) => CanShowTab(view);

    private string ViewKicker => _from is null ? "ORDER BOARD" : "SELECTED DATES";
    private string ViewTitle => _statusFilter.Length == 0 ? "All custom orders" : _statusFilter;
    private string ViewDescription => $"{FilteredOrders.Count()} of {Orders.Count} orders, by promise date.";

    /// <summary>Orders matching the search (name, mobile or number), the status and the promise-date range.</summary>
    private IEnumerable<CakeOrder> FilteredOrders => Orders
        .Where(o => _search.Length == 0 || o.Customer.Contains(_search, StringComparison.OrdinalIgnoreCase)
            || o.Phone.Contains(_search) || o.Number.Contains(_search, StringComparison.OrdinalIgnoreCase))
        .Where(o => _statusFilter.Length == 0 || o.Status == _statusFilter)
        .Where(o => (_from is null || o.PromiseAt.Date >= _from.Value.Date) && (_to is null || o.PromiseAt.Date <= _to.Value.Date))
        .OrderBy(o => o.PromiseAt);

    /// <summary>The next fourteen days: date, weekday, day of month, orders promised, selected.</summary>
    private IEnumerable<(DateTime date, string day, string number, string count, bool selected)> Days =>
        Enumerable.Range(0, 14).Select(i => DateTime.Today.AddDays(i)).Select(d => (d, d.ToString("ddd"), d.ToString("dd"),
            $"{Orders.Count(o => o.PromiseAt.Date == d)} orders", _selectedDay == d));

    private void OpenInbox(string status)
    {
        _view = "orders";
        _statusFilter = status;
        _from = _to = _selectedDay = null;
    }

    private Task OpenOrderAsync(CakeOrder order) => SelectOrder(order);

    /// <summary>
    /// Filters the board to a promise-date range and loads the report for it; no range returns to
    /// the last 30 days. A start after the end is refused.
    /// </summary>
    private async Task SetDateRangeAsync(DateTime? from, DateTime? to)
    {
        if (from > to)
        {
            Snackbar.Add("The start date must not be after the end date.", Severity.Warning);
            return;
        }
        _from = from;
        _to = to;
        _selectedDay = from == to ? from : null;
        if (_outletId is not int outlet) return;
        var fromUtc = from?.Date.ToUniversalTime() ?? DateTime.UtcNow.AddDays(-30);
        var toUtc = to?.Date.AddDays(1).ToUniversalTime() ?? DateTime.UtcNow.AddDays(1);
        var response = await Api.ReportAsync(outlet, fromUtc, toUtc);
        if (_outletId != outlet) return;
        if (response.IsSuccess) _report = response.Data;
        else Snackbar.Add(response.ErrorMessage ?? "Unable to load the report", Severity.Error);
        // The date rail starts this without awaiting it, so the report's arrival re-renders here.
        StateHasChanged();
    }

    private bool IsOpen(CakeOrder o) => !ClosedStatuses.Contains(o.Status);
    private List<CakeOrder> DueToday => Orders.Where(o => IsOpen(o) && o.PromiseAt.Date == DateTime.Today).ToList();
    private List<CakeOrder> DueThisWeek => Orders.Where(o => IsOpen(o) && o.PromiseAt.Date >= DateTime.Today && o.PromiseAt.Date < DateTime.Today.AddDays(7)).ToList();
    private int OverdueCount => Orders.Count(o => IsOpen(o) && o.PromiseAt < DateTime.Now);

    /// <summary>Share of the report's billed value already received, as a whole percent.</summary>
    private int CollectionPercent => _report is { } r && r.PaymentsReceived + r.Outstanding > 0
        ? (int)Math.Round(r.PaymentsReceived * 100 / (r.PaymentsReceived + r.Outstanding))
        : 0;

    private IEnumerable<ProductionTask> ProductionTasks => Orders
        .Where(o => ProductionStatuses.Contains(o.Status))
        .OrderBy(o => o.PromiseAt)
        .Select(o => new ProductionTask(StageLane(o.Status), o, o.Promise,
            string.IsNullOrWhiteSpace(o.AssignedTo) ? "Unassigned" : o.AssignedTo, "Next: " + o.NextStep,
            o.PromiseAt < DateTime.Now ? "danger" : o.PromiseAt.Date == DateTime.Today ? "busy" : "good"));

    // --- Calendar ----------------------------------------------------------------------------------

    private IEnumerable<CakeOrder> CalendarOrders => Orders
        .Where(o => o.PromiseAt.Date >= _calendarStart.Date && o.PromiseAt.Date < _calendarStart.Date.AddDays(7));

    /// <summary>Seven days from the calendar start; the load is the day's orders against the daily capacity.</summary>
    private IEnumerable<CapacityDay> CapacityDays => Enumerable.Range(0, 7).Select(i =>
    {
        var day = _calendarStart.Date.AddDays(i);
        var items = CalendarOrders.Where(o => o.PromiseAt.Date == day).OrderBy(o => o.PromiseAt)
            .Select(o => new CapacityItem(o.PromiseAt.ToString("h:mm tt"), o, o.Fulfilment == "Home delivery" ? "local_shipping" : "storefront"))
            .ToArray();
        var capacity = Math.Max(1, _settings?.DailyCapacity ?? 12);
        return new CapacityDay(day.ToString("ddd"), day.ToString("dd MMM"), items.Length * 100 / capacity, day == DateTime.Today, items);
    });

    /// <summary>Reloads the outlet's orders for the week now shown.</summary>
    private async Task LoadCalendarAsync()
    {
        await LoadOrdersAsync();
        StateHasChanged();
    }

    // --- Insights ----------------------------------------------------------------------------------

    /// <summary>Order value by status, each bar as a percent of the largest.</summary>
    private IEnumerable<(string label, int height)> RevenueBars
    {
        get
        {
            var groups = Orders.GroupBy(o => o.Status).Select(g => (g.Key, Total: g.Sum(o => o.Total))).ToList();
            var max = groups.Count == 0 ? 0 : groups.Max(g => g.Total);
            return groups.Select(g => (g.Key, max > 0 ? (int)Math.Round(g.Total * 100 / max) : 0));
        }
    }

    /// <summary>The five most ordered flavours with their share of orders in percent.</summary>
    private IEnumerable<(string flavour, int share)> PopularChoices => Orders
        .GroupBy(o => o.Flavour)
        .OrderByDescending(g => g.Count())
        .Take(5)
        .Select(g => (g.Key, (int)Math.Round(g.Count() * 100m / Orders.Count)));

    // --- Settings ----------------------------------------------------------------------------------

    private decimal DeliveryExample => Math.Max(0, _exampleDistance - _ruleRadius) * _ruleFee;

    private bool RetentionDirty => _settings is not null && _retentionHours != _settings.PhotoRetentionHours;

    private void LoadRules()
    {
        if (_settings is not { } s) return;
        _ruleLead = s.MinimumLeadHours;
        _ruleCapacity = s.DailyCapacity;
        _ruleAdvance = s.MinimumAdvancePercent;
        _ruleActive = s.AcceptOnlineOrders;
        _ruleProof = s.RequireDesignApproval;
        _rulePickup = s.AllowPickup;
        _ruleDelivery = s.AllowHomeDelivery;
        _ruleRadius = s.FreeDeliveryRadiusKm;
        _ruleFee = s.DeliveryRatePerKm;
        _maxPhotos = s.MaxPhotos;
        _maxOriginalMb = s.MaxOriginalPhotoMb;
        _retentionHours = s.PhotoRetentionHours;
    }

    /// <summary>One editor row per configured flavour, with its per-kg rate and exact weight prices.</summary>
    private void LoadFlavourRows() => _flavourRows = (_settings?.Flavours ?? []).Select((name, i) => new FlavourEditor
    {
        Id = i + 1,
        SortOrder = i + 1,
        Active = true,
        Name = name,
        Price = ConfiguredPrice(name),
        Weights = (_settings!.WeightPrices ?? []).Where(p => string.Equals(p.Flavour, name, StringComparison.OrdinalIgnoreCase))
            .GroupBy(p => p.WeightKg).ToDictionary(g => g.Key, g => g.First().Price)
    }).ToList();

    private void ResetStoragePreview()
    {
        _storage = null;
        _confirmCleanup = false;
        _storageMessage = "";
    }

    /// <summary>A changed policy makes the last preview stale.</summary>
    private void RetentionChanged() => ResetStoragePreview();

    /// <summary>Runs one save at a time with the page made inert.</summary>
    private async Task Mutate(Func<Task> save)
    {
        if (_mutating) return;
        _mutating = true;
        try { await save(); }
        finally { _mutating = false; }
    }

    private Task SaveDraft() => Mutate(SaveDraftCore);
    private Task SaveFlavours() => Mutate(SaveFlavoursCore);
    private Task SaveCakeSizes() => Mutate(SaveCakeSizesCore);
    private Task SaveBillingProduct() => Mutate(SaveBillingProductCore);

    private Task SaveRules() => SaveSettings(s => s with
    {
        MinimumLeadHours = _ruleLead,
        DailyCapacity = _ruleCapacity,
        MinimumAdvancePercent = _ruleAdvance,
        AcceptOnlineOrders = _ruleActive,
        RequireDesignApproval = _ruleProof,
        AllowPickup = _rulePickup,
        AllowHomeDelivery = _ruleDelivery,
        FreeDeliveryRadiusKm = _ruleRadius,
        DeliveryRatePerKm = _ruleFee
    }, "Rules saved");

    private Task SaveUploadLimits() => SaveSettings(s => s with { MaxPhotos = _maxPhotos, MaxOriginalPhotoMb = _maxOriginalMb }, "Upload limits saved");

    private Task SavePhotoRetention() => SaveSettings(s => s with { PhotoRetentionHours = _retentionHours }, "Photo retention policy saved");

    private Task SaveSettings(Func<CustomOrderSettings, CustomOrderSettings> change, string done) => Mutate(async () =>
    {
        if (_settings is null || _outletId is not int outlet) return;
        var saved = await Api.SaveSettingsAsync(outlet, change(_settings));
        if (!saved.IsSuccess)
        {
            Snackbar.Add(saved.ErrorMessage ?? "Unable to save settings", Severity.Error);
            return;
        }
        _settings = saved.Data;
        LoadRules();
        ResetStoragePreview();
        Snackbar.Add(done, Severity.Success);
    });

    private Task PreviewStorage() => StorageCall(Api.StoragePreviewAsync, null);

    private Task CleanupPhotos() => StorageCall(Api.CleanupPhotosAsync, "Expired photos deleted.");

    private async Task StorageCall(Func<int, Task<Services.ApiResult<CustomOrderStoragePreview>>> call, string? done)
    {
        if (_storageBusy || _outletId is not int outlet) return;
        _storageBusy = true;
        try
        {
            var response = await call(outlet);
            _confirmCleanup = false;
            if (!response.IsSuccess) { _storageMessage = response.ErrorMessage ?? "Unable to read photo storage."; return; }
            _storage = response.Data;
            _storageMessage = done ?? "";
        }
        finally { _storageBusy = false; }
    }

    private static string FormatBytes(long bytes) => bytes switch
    {
        >= 1024 * 1024 => $"{bytes / 1024d / 1024:0.#} MB",
        >= 1024 => $"{bytes / 1024d:0.#} KB",
        _ => $"{bytes} B"
    };
}
