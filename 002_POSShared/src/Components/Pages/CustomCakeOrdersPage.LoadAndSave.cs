/*
 * Loads and saves the custom cake order page's data for the selected outlet. Switching outlet
 * clears page state, then pulls orders, a 30-day report, settings or the intake catalogue, tax
 * rules and active products from the APIs. After each await, loading checks that _outletId still
 * matches the outlet it started for, so a switch made mid-load keeps stale responses out of the
 * newer outlet's state. New-order intake resets the form, fetches the catalogue, validates and
 * posts a create request, then reloads orders. Settings edits copy the current record with `with`,
 * save it, and adopt the server's returned copy.
 */
using System.Security.Cryptography;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using POS.Shared.Components.Layout;
using POS.Shared.Dtos;
using POS.Shared.Services;
using POS.Shared.Entities;

namespace POS.Shared.Components.Pages;

public partial class CustomCakeOrdersPage
{
    /// <summary>
    /// Each opened form gets a fresh _draftCommand, which becomes the first argument of the create
    /// request. Weight, fulfilment, occasion and promise time are not reset here, so they carry
    /// over from the previous entry.
    /// </summary>
    private async Task OpenNewOrder()
    {
        _draftCommand = Guid.NewGuid();
        _newCustomer = "";
        _newMobile = "";
        _newMessage = "";
        _newPrice = 0;
        _newAdvance = 0;
        _newDeliveryFee = 0;
        _newDeliveryRecipient = "";
        _newDeliveryMobile = "";
        _newDeliveryAddress = "";
        _newDeliveryCity = "";
        _newDeliveryState = "";
        _newDeliveryPostalCode = "";
        _newAttachments.Clear();
        // With no outlet the fields are still cleared, but the form stays hidden.
        if (_outletId is not int intakeOutletId)
        {
            return;
        }
        var catalogue = await Api.IntakeCatalogueAsync(intakeOutletId);
        if (!catalogue.IsSuccess || catalogue.Data is null)
        {
            Snackbar.Add(catalogue.ErrorMessage ?? "Unable to load cake catalogue", Severity.Error);
            return;
        }
        _settings = catalogue.Data;
        _newFlavour = _settings.Flavours?.FirstOrDefault() ?? "";
        // Prefers the size matching the current _newWeight, otherwise the first configured size.
        // For example, with _newWeight 1 and sizes of 0.5 and 1 kg, the 1 kg entry is chosen;
        // IntakeSizeChanged runs only when some size exists.
        var firstSize = _settings.CakeSizes?.FirstOrDefault(x => x.WeightKg == _newWeight) ?? _settings.CakeSizes?.FirstOrDefault();
        if (firstSize is not null) IntakeSizeChanged(firstSize);
        _showNewOrder = true;
    }
    private void CloseNewOrder() => _showNewOrder = false;
    /// <summary>
    /// The channel id uses the "D" format, the hyphenated 32-digit form, appended to the app's
    /// absolute base URI.
    /// </summary>
    private string BookingLink => _settings is null
        ? "Complete setup to create link"
        : $"{Navigation.BaseUri}cake-order?key={_settings.ChannelId:D}";
    private void OpenBookingPage()
    {
        if (_settings is null)
        {
            Snackbar.Add("Complete custom-order setup first", Severity.Warning);
            return;
        }
        Snackbar.Add("GaldaNo customer booking link ready to share", Severity.Success);
        // forceLoad makes the browser do a full page load instead of a client-side route change.
        Navigation.NavigateTo($"/cake-order?key={_settings.ChannelId:D}", forceLoad: true);
    }

    /// <summary>
    /// Input that does not parse, or names no loaded outlet, is ignored.
    /// </summary>
    private async Task ChangeOutlet(ChangeEventArgs e)
    {
        if (int.TryParse(e.Value?.ToString(), out var id) && _outlets.Any(x => x.Id == id))
        {
            _outletId = id;
            _selectedOrder = null;
            _showNewOrder = false;
            await LoadOutlet();
        }
    }

    /// <summary>
    /// The selection and form are reset before loading. The _canSettings flag picks the full
    /// settings or the intake catalogue, and either one lands in _settings. A failed response
    /// leaves _settings null, and the editors then build from empty lists.
    /// </summary>
    private async Task LoadOutlet()
    {
        ResetStoragePreview();
        _newAttachments.Clear();
        Orders.Clear();
        _report = null;
        _settings = null;
        _products = [];
        if (_outletId is not int outlet) return;
        await LoadOrdersAsync();
        // Repeated after every await: if the user picked another outlet meanwhile, this load stops
        // and leaves that outlet's state alone.
        if (_outletId != outlet) return;
        var settingsResponse = await (_canSettings
            ? Api.SettingsAsync(outlet)
            : Api.IntakeCatalogueAsync(outlet));
        if (_outletId != outlet) return;
        _settings = settingsResponse.Data;
        LoadRules();
        LoadFlavourRows();
        _defaultProductId = _settings?.DefaultProductId;
        _selectedTaxRuleId = _settings?.DefaultTaxRuleId ?? 0;
        var taxResponse = await AdminApi.GetTaxRulesAsync();
        if (_outletId != outlet) return;
        _taxRules = taxResponse.Data ?? [];
        // Flavours and sizes are also kept as newline-joined text for the text editors.
        _flavourOptions = string.Join(Environment.NewLine, _settings?.Flavours ?? []);
        _cakeSizeOptions = FormatCakeSizes(_settings?.CakeSizes ?? []);
        _sizeRows = (_settings?.CakeSizes ?? []).Select(x => new SizeEditor { Label = x.Label, Weight = x.WeightKg, Servings = x.SuggestedServings, Description = x.Description }).ToList();
        var productsResponse = await ProductsApi.GetAllAsync(null, null, null, outlet);
        if (_outletId != outlet) return;
        // Only active products are offered as billing products.
        _products = (productsResponse.Data ?? []).Where(x => x.IsActive).ToList();
    }

    /// <summary>
    /// On a failed list call the existing Orders are kept. On success the selected order is
    /// re-found by id in the new list, and becomes null if it is gone.
    /// </summary>
    private async Task LoadOrdersAsync()
    {
        if (_outletId is not int outlet) return;
        var response = await Api.ListAsync(outlet);
        if (_outletId != outlet) return;
        if (!response.IsSuccess)
        {
            Snackbar.Add(response.ErrorMessage ?? "Unable to load custom orders", Severity.Error);
            return;
        }
        Orders.Clear();
        Orders.AddRange((response.Data ?? []).Select<CustomOrderSummary, CakeOrder>(Map));
        if (_selectedOrder is not null)
        {
            _selectedOrder = Orders.FirstOrDefault(x => x.Id == _selectedOrder.Id);
        }
        // The report covers 30 days ago through one day ahead, in UTC. A failed report leaves the
        // previous _report in place.
        var reportResponse = await Api.ReportAsync(outlet, DateTime.UtcNow.AddDays(-30), DateTime.UtcNow.AddDays(1));
        if (_outletId == outlet && reportResponse.IsSuccess) _report = reportResponse.Data;
    }

    private async Task ToggleOnboarding(string key)
    {
        // Flips one readiness flag chosen by key; an unknown key saves the settings unchanged. The
        // flipped value stays in _settings even when the save fails, since only success replaces
        // it.
        if (_settings is not { } configured || _outletId is not int outlet) return;
        _settings = key switch
        {
            "brand" => configured with { BrandProfileReady = !configured.BrandProfileReady },
            "rules" => configured with { OrderingRulesReady = !configured.OrderingRulesReady },
            "delivery" => configured with { DeliveryReady = !configured.DeliveryReady },
            "payment" => configured with { PaymentsReady = !configured.PaymentsReady },
            "team" => configured with { TeamPermissionsReady = !configured.TeamPermissionsReady },
            "notice" => configured with { NotificationsReady = !configured.NotificationsReady },
            "test" => configured with { TestOrderReady = !configured.TestOrderReady },
            _ => configured
        };
        var saved = await Api.SaveSettingsAsync(outlet, _settings);
        if (saved.IsSuccess) _settings = saved.Data;
        else Snackbar.Add(saved.ErrorMessage ?? "Unable to save setup", Severity.Error);
    }

    /// <summary>
    /// Validation runs in order, and the first failing check shows its warning and stops.
    /// _savingDraft blocks a second create while one is awaiting.
    /// </summary>
    private async Task SaveDraftCore()
    {
        if (_savingDraft || !_showNewOrder) return;
        if (_outletId is not int outlet || string.IsNullOrWhiteSpace(_newCustomer) || !IsValidMobile(_newMobile))
        {
            Snackbar.Add("Customer and a valid 10-digit Indian mobile are required", Severity.Warning);
            return;
        }
        if (_newFulfilment == "HomeDelivery" && (string.IsNullOrWhiteSpace(_newDeliveryAddress) || string.IsNullOrWhiteSpace(_newDeliveryState) ||
            string.IsNullOrWhiteSpace(_newDeliveryCity) || !IsValidPostalCode(_newDeliveryPostalCode) || !IsValidMobile(_newDeliveryMobile)))
        {
            Snackbar.Add("Delivery address, state, city, 6-digit PIN and valid recipient mobile are required", Severity.Warning);
            return;
        }
        // The advance may not exceed the price plus tax at DefaultTaxRate percent plus the
        // delivery fee. For example, a price of 1000 at 5% with a 50 fee allows up to 1100, so an
        // advance of 1200 is rejected.
        if (string.IsNullOrWhiteSpace(_newFlavour) || IntakeSize is null || _newPrice < 0 ||
            _newAdvance < 0 || _newAdvance > _newPrice * (1 + DefaultTaxRate / 100) + _newDeliveryFee)
        {
            Snackbar.Add("Choose a flavour and weight, and check the order price and advance.", Severity.Warning);
            return;
        }
        // Servings come from the chosen size rather than from free entry.
        _newServings = IntakeSize.SuggestedServings;
        // Shape and some details are sent as fixed placeholder text, and the promise time is
        // converted to UTC. The price goes in as one "Custom cake" line at DefaultTaxRate, tied to
        // the settings' default product.
        var draft = new CustomOrderCreateRequest(
            _draftCommand,
            _newCustomer,
            _newMobile,
            "",
            _occasion,
            $"Custom {_occasion} cake",
            _newFlavour,
            "Round",
            "To confirm",
            "To confirm",
            "",
            _newMessage,
            "",
            _newWeight,
            _newServings,
            _newPromise.ToUniversalTime(),
            _newFulfilment,
            _newDeliveryRecipient,
            _newDeliveryMobile,
            _newDeliveryAddress,
            "",
            _newDeliveryLandmark,
            _newDeliveryCity,
            _newDeliveryState,
            _newDeliveryPostalCode,
            0,
            _newDeliveryFee,
            _newDeliveryWindow,
            _newDeliveryInstructions,
            "",
            0,
            _newAdvance,
            0,
            "",
            [new CustomOrderLineInput("Custom cake", 1, _newPrice, DefaultTaxRate, _settings?.DefaultProductId, null)],
            _newAttachments,
            null,
            "Counter");
        _savingDraft = true;
        var response = await Api.CreateAsync(outlet, draft);
        _savingDraft = false;
        if (!response.IsSuccess)
        {
            Snackbar.Add(response.ErrorMessage ?? "Unable to save custom order", Severity.Error);
            return;
        }
        // _newCustomer still holds the name for the message, because fields are only cleared on
        // the next open.
        _showNewOrder = false;
        await LoadOrdersAsync();
        Snackbar.Add($"Draft created for {_newCustomer}", Severity.Success);
    }
    private async Task SaveBillingProductCore()
    {
        if (_settings is null || _outletId is not int outlet) return;
        // Only the billing product and tax rule change; every other setting is sent as currently
        // held.
        var saved = await Api.SaveSettingsAsync(outlet, _settings with
        {
            DefaultProductId = _defaultProductId,
            DefaultTaxRuleId = _selectedTaxRuleId
        });
        if (!saved.IsSuccess)
        {
            Snackbar.Add(saved.ErrorMessage ?? "Unable to save billing product", Severity.Error);
            return;
        }
        _settings = saved.Data;
        Snackbar.Add("GST and billing product saved", Severity.Success);
    }

    private async Task SaveFlavoursCore()
    {
        if (_settings is null || _outletId is not int outlet) return;
        // Blank rows are dropped. Duplicates are compared after trimming and ignoring case, so
        // "Vanilla" and " vanilla" are rejected together.
        var rows = _flavourRows.Where(x => !string.IsNullOrWhiteSpace(x.Name)).ToList();
        if (rows.Select(x => x.Name.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).Count() != rows.Count)
        {
            Snackbar.Add("Flavour names must be unique.", Severity.Warning);
            return;
        }
        // Each row's Weights map is flattened into one price entry per weight. The flavour price
        // map only includes rows that have a price.
        var priced = _settings with
        {
            Flavours = rows.Select(x => x.Name.Trim()).ToArray(),
            WeightPrices = rows.SelectMany(x => x.Weights.Select(p => new CustomOrderWeightPrice(x.Name.Trim(), p.Key, p.Value))).ToArray(),
            FlavourPrices = rows.Where(x => x.Price.HasValue).ToDictionary(x => x.Name.Trim(), x => x.Price!.Value)
        };
        var response = await Api.SaveSettingsAsync(outlet, priced);
        if (!response.IsSuccess)
        {
            Snackbar.Add(response.ErrorMessage ?? "Unable to save flavours", Severity.Error);
            return;
        }
        _settings = response.Data;
        // Rows are rebuilt from the saved settings so the editor shows what the server kept.
        LoadFlavourRows();
        Snackbar.Add("Flavours saved", Severity.Success);
    }

    private async Task SaveCakeSizesCore()
    {
        if (_settings is null || _outletId is not int outlet) return;
        var sizes = _sizeRows.Select(x => new CustomOrderCakeSizeOption(x.Label, x.Weight, x.Servings, x.Description)).ToList();
        // Weight prices for weights no longer among the sizes are dropped. For example, removing
        // the 2 kg size deletes every flavour's 2 kg price.
        var saved = await Api.SaveSettingsAsync(outlet, _settings with
        {
            CakeSizes = sizes,
            WeightPrices = (_settings.WeightPrices ?? []).Where(p => sizes.Any(s => s.WeightKg == p.WeightKg)).ToArray()
        });
        if (!saved.IsSuccess)
        {
            Snackbar.Add(saved.ErrorMessage ?? "Unable to save cake sizes", Severity.Error);
            return;
        }
        _settings = saved.Data;
        LoadFlavourRows();
        Snackbar.Add("Cake sizes saved", Severity.Success);
    }

    /// <summary>
    /// Each size becomes "Label | weight | servings | description". Weight uses invariant culture
    /// with up to three decimals, so 1.5 prints "1.5" and 0.750 prints "0.75".
    /// </summary>
    private static string FormatCakeSizes(IEnumerable<CustomOrderCakeSizeOption> sizes)
        => string.Join(Environment.NewLine,
            sizes.Select(x => $"{x.Label} | {x.WeightKg.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)} | {x.SuggestedServings} | {x.Description}"));
    /// <summary>
    /// Allows only ASCII digits, spaces, '+', '-' and parentheses. The `!= null` clause exists only
    /// to strip a leading 91 from 12-digit numbers. For example, "+91 98765 43210" yields
    /// 919876543210, then 9876543210, which is valid because it has 10 digits starting 6–9.
    /// </summary>
    private static bool IsValidMobile(string value) =>
        !string.IsNullOrWhiteSpace(value) && !value.Any(c => !char.IsAsciiDigit(c) && c is not ' ' and not '+' and not '-' and not '(' and not ')') &&
        ((new string((value ?? "").Where(char.IsDigit).ToArray()) is var digits &&
          (digits.Length == 12 && digits.StartsWith("91") ? digits = digits[2..] : digits) != null
          && digits.Length == 10 && digits[0] is >= '6' and <= '9'));
    /// <summary>
    /// Returns null when settings are absent or the flavour has no price.
    /// </summary>
    private decimal? ConfiguredPrice(string flavour) => _settings?.FlavourPrices?.TryGetValue(flavour, out var price) == true ? price : null;
    private void SetConfiguredPrice(string flavour, ChangeEventArgs e)
    {
        if (_settings is null) return;
        // The dictionary is copied so the current record's map is not edited in place. Empty or
        // unparseable input removes the price, and the change stays local until a save.
        var prices = new Dictionary<string, decimal>(_settings.FlavourPrices ?? new Dictionary<string, decimal>());
        if (decimal.TryParse(e.Value?.ToString(), out var price)) prices[flavour] = price;
        else prices.Remove(flavour);
        _settings = _settings with { FlavourPrices = prices };
    }

    /// <summary>
    /// Names are uppercased as they are typed.
    /// </summary>
    private void CustomerNameChanged(ChangeEventArgs e) => _newCustomer = (e.Value?.ToString() ?? "").ToUpperInvariant();
    /// <summary>
    /// Needs an exact weight match; null here makes SaveDraftCore refuse the draft.
    /// </summary>
    private CustomOrderCakeSizeOption? IntakeSize => _settings?.CakeSizes?.FirstOrDefault(x => x.WeightKg == _newWeight);
    private DateTime? IntakeDate => _newPromise.Date;
    private TimeSpan? IntakeTime => _newPromise.TimeOfDay;
    /// <summary>
    /// A date change keeps the time of day and a time change keeps the date; null picks are
    /// ignored.
    /// </summary>
    private void IntakeDateChanged(DateTime? date) { if (date is { } value) _newPromise = value.Date + _newPromise.TimeOfDay; }
    private void IntakeTimeChanged(TimeSpan? time) { if (time is { } value) _newPromise = _newPromise.Date + value; }
    /// <summary>
    /// An empty query returns every flavour; otherwise it matches substrings, ignoring case.
    /// </summary>
    private Task<IEnumerable<string>> SearchIntakeFlavours(string value, CancellationToken ct) =>
        Task.FromResult(_settings?.Flavours?.Where(x => string.IsNullOrWhiteSpace(value) || x.Contains(value, StringComparison.OrdinalIgnoreCase)) ?? []);
}
