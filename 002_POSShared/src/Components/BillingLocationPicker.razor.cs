/*
 * Lets a user build a billing address by choosing a country, then a state, then a city from
 * cascading MudBlazor autocompletes, and falls back to free-text fields where a level has no list.
 * The country list loads when the component first gets parameters or when the tenant changes.
 * Picking a country loads its states, and picking a state loads its cities, each through the
 * injected billing client. A change at one level clears the levels below it and raises
 * ValueChanged with a fresh copy of the address. A shared epoch counter lets a slow response that
 * arrives after a newer selection be dropped.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components;

public class BillingLocationPicker : ComponentBase
{
    [Inject] private SubscriptionBillingApiClient Billing { get; set; } = null!;
    [Parameter] public int? ClientTenantId { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public EventCallback<SubscriptionBillingAddress> ValueChanged { get; set; }

    private List<LocationCountryDto> _countries = new();
    private List<LocationStateDto> _states = new();
    private List<LocationCityDto> _cities = new();
    /// <summary>
    /// The address being built. Country and state handlers replace or edit it, and Notify only ever
    /// passes a copy of it to the parent.
    /// </summary>
    private SubscriptionBillingAddress _value = new();
    private LocationCountryDto? _country;
    private LocationStateDto? _state;
    /// <summary>
    /// Holds the city autocomplete's selection, which may be the OtherCity entry, while the real
    /// city text lives in _value.City.
    /// </summary>
    private string? _city;
    private string _error = "";
    /// <summary>
    /// Shown as the last entry of every city search; picking it reveals a free-text city field.
    /// </summary>
    private const string OtherCity = "Enter another city…";
    private bool _loading;
    private bool _initialized;
    /// <summary>
    /// The tenant the lists were last loaded for, compared in OnParametersSetAsync to decide
    /// whether to reload.
    /// </summary>
    private int? _tenant;
    /// <summary>
    /// Initialize, CountryChanged and StateChanged each bump this and keep their own copy; after an
    /// await they apply results, errors and the loading flag only if no newer step has started.
    /// </summary>
    private int _epoch;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "billing-location");
        builder.AddAttribute(2, "aria-busy", _loading ? "true" : "false");

        builder.OpenComponent<MudAutocomplete<LocationCountryDto>>(3);
        builder.AddComponentParameter(4, "Label", "Country / region *");
        builder.AddComponentParameter(5, "Value", _country);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<LocationCountryDto>(this, CountryChanged));
        builder.AddComponentParameter(7, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<LocationCountryDto>>>(SearchCountries));
        builder.AddComponentParameter(8, "ToStringFunc", new Func<LocationCountryDto?, string>(x => x?.Name ?? string.Empty));
        builder.AddComponentParameter(9, "Variant", Variant.Outlined);
        builder.AddComponentParameter(10, "Dense", true);
        builder.AddComponentParameter(11, "Clearable", true);
        builder.AddComponentParameter(12, "ResetValueOnEmptyText", true);
        builder.AddComponentParameter(13, "Disabled", Disabled || _loading);
        builder.AddComponentParameter(14, "MaxItems", (int?)100);
        builder.CloseComponent();

        // "OTHER" is the pseudo-country appended in Initialize; choosing it keeps CountryCode as
        // "OTHER" and takes the country name from this text field.
        if (_country?.Code == "OTHER")
        {
            builder.OpenComponent<MudTextField<string>>(15);
            builder.AddComponentParameter(16, "Label", "Country name *");
            builder.AddComponentParameter(17, "Value", _value.Country);
            builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, OtherCountryChanged));
            builder.AddComponentParameter(19, "Immediate", true);
            builder.AddComponentParameter(20, "Variant", Variant.Outlined);
            builder.AddComponentParameter(21, "Disabled", Disabled);
            builder.AddComponentParameter(22, "MaxLength", 80);
            builder.CloseComponent();
        }

        // An empty state list means one of four cases: a custom country, no states returned, a
        // failed load, or no country chosen yet. In each case state is typed; with no country the
        // field is disabled.
        if (_states.Count > 0)
        {
            builder.OpenComponent<MudAutocomplete<LocationStateDto>>(23);
            builder.AddComponentParameter(24, "Label", "State / province *");
            builder.AddComponentParameter(25, "Value", _state);
            builder.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<LocationStateDto>(this, StateChanged));
            builder.AddComponentParameter(27, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<LocationStateDto>>>(SearchStates));
            builder.AddComponentParameter(28, "ToStringFunc", new Func<LocationStateDto?, string>(x => x?.Name ?? string.Empty));
            builder.AddComponentParameter(29, "Variant", Variant.Outlined);
            builder.AddComponentParameter(30, "Dense", true);
            builder.AddComponentParameter(31, "Clearable", true);
            builder.AddComponentParameter(32, "ResetValueOnEmptyText", true);
            builder.AddComponentParameter(33, "Disabled", Disabled || _loading || _country is null);
            builder.AddComponentParameter(34, "MaxItems", (int?)100);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudTextField<string>>(35);
            builder.AddComponentParameter(36, "Label", "State / province *");
            builder.AddComponentParameter(37, "Value", _value.State);
            builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, OtherStateChanged));
            builder.AddComponentParameter(39, "Immediate", true);
            builder.AddComponentParameter(40, "Variant", Variant.Outlined);
            builder.AddComponentParameter(41, "Disabled", Disabled || _loading || _country is null);
            builder.AddComponentParameter(42, "MaxLength", 80);
            builder.CloseComponent();
        }

        if (_cities.Count > 0)
        {
            builder.OpenComponent<MudAutocomplete<string>>(43);
            builder.AddComponentParameter(44, "Label", "City *");
            builder.AddComponentParameter(45, "Value", _city);
            builder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, CityChanged));
            builder.AddComponentParameter(47, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<string>>>(SearchCities));
            builder.AddComponentParameter(48, "Variant", Variant.Outlined);
            builder.AddComponentParameter(49, "Dense", true);
            builder.AddComponentParameter(50, "Clearable", true);
            builder.AddComponentParameter(51, "ResetValueOnEmptyText", true);
            builder.AddComponentParameter(52, "Disabled", Disabled || _loading || _state is null);
            builder.AddComponentParameter(53, "MaxItems", (int?)50);
            builder.CloseComponent();
        }

        // After the OtherCity entry is picked, both the autocomplete and this field render, and
        // the label switches to "Your city *".
        if (_cities.Count == 0 || _city == OtherCity)
        {
            builder.OpenComponent<MudTextField<string>>(54);
            builder.AddComponentParameter(55, "Label", _cities.Count > 0 ? "Your city *" : "City *");
            builder.AddComponentParameter(56, "Value", _value.City);
            builder.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<string>(this, OtherCityChanged));
            builder.AddComponentParameter(58, "Immediate", true);
            builder.AddComponentParameter(59, "Variant", Variant.Outlined);
            // Checks _value.State rather than _state, so the field unlocks after either a picked
            // state or a typed one.
            builder.AddComponentParameter(60, "Disabled", Disabled || _loading || string.IsNullOrWhiteSpace(_value.State));
            builder.AddComponentParameter(61, "MaxLength", 100);
            builder.CloseComponent();
        }

        if (_loading)
        {
            builder.AddMarkupContent(62, "<span class=\"location-note\" role=\"status\">Loading locations…</span>");
        }

        // The retry button runs Initialize, which reloads the countries and resets every level,
        // not only the one that failed.
        if (_error.Length > 0)
        {
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "location-error");
            builder.AddAttribute(65, "role", "alert");
            builder.AddContent(66, _error);
            builder.AddContent(67, " ");
            builder.OpenElement(68, "button");
            builder.AddAttribute(69, "type", "button");
            builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Initialize));
            builder.AddContent(71, "Retry locations");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Reloads only on the first call or when ClientTenantId differs, so changes to other
        // parameters such as Disabled keep the current selection.
        if (_initialized && _tenant == ClientTenantId) return;
        _initialized = true;
        _tenant = ClientTenantId;
        await Initialize();
    }

    /// <summary>
    /// Unwraps an ApiResult, throwing on failure or null data so that the callers' catch blocks
    /// turn the message into _error.
    /// </summary>
    private static T Data<T>(ApiResult<T> result)
    {
        if (!result.IsSuccess || result.Data is null)
            throw new InvalidOperationException(result.ErrorMessage ?? "Locations could not load.");
        return result.Data;
    }

    /// <summary>
    /// Sends a new instance each time, so a parent that keeps or edits the received address cannot
    /// change _value.
    /// </summary>
    private Task Notify() => ValueChanged.InvokeAsync(new SubscriptionBillingAddress
    {
        CountryCode = _value.CountryCode,
        Country = _value.Country,
        StateCode = _value.StateCode,
        State = _value.State,
        City = _value.City
    });

    private async Task Initialize()
    {
        // Bumping the epoch here makes any states or cities request still in flight discard its
        // result.
        var epoch = ++_epoch;
        _loading = true;
        _error = "";
        _country = null;
        _state = null;
        _city = null;
        _value = new SubscriptionBillingAddress();
        _states = new();
        _cities = new();
        // Tells the parent the address is empty before the load, so it never holds a value from
        // the previous tenant.
        await Notify();
        try
        {
            var countries = Data(await Billing.CountriesAsync(ClientTenantId));
            // A newer Initialize or selection started while the countries loaded, so this result
            // is stale.
            if (epoch != _epoch) return;
            _countries = countries;
            // Appended after the server list, so the custom entry comes last in search results.
            _countries.Add(new LocationCountryDto { Code = "OTHER", Name = "Other country / region" });
            // Defaults to the country coded "IN" if the list has one; otherwise FirstOrDefault
            // gives null and no country is chosen. CountryChanged bumps the epoch again, so this
            // method's finally no longer matches and leaves the loading flag to CountryChanged.
            await CountryChanged(_countries.FirstOrDefault(x => x.Code == "IN"));
        }
        catch (Exception exception) { if (epoch == _epoch) _error = exception.Message; }
        finally { if (epoch == _epoch) _loading = false; }
    }

    private async Task CountryChanged(LocationCountryDto? country)
    {
        var epoch = ++_epoch;
        _country = country;
        _state = null;
        _city = null;
        _states = new();
        _cities = new();
        _error = "";
        // For the custom country the name starts empty until typed; a null country gives empty
        // code and name.
        _value = new SubscriptionBillingAddress
        {
            CountryCode = country?.Code ?? "",
            Country = country?.Code == "OTHER" ? "" : country?.Name ?? ""
        };
        await Notify();
        // No states request runs here, so the loading flag is cleared directly instead of by the
        // epoch-guarded finally.
        if (country is null || country.Code == "OTHER") { _loading = false; return; }
        _loading = true;
        try
        {
            var states = Data(await Billing.StatesAsync(country.Code, ClientTenantId));
            if (epoch == _epoch) _states = states;
        }
        catch (Exception exception) { if (epoch == _epoch) _error = exception.Message; }
        finally { if (epoch == _epoch) _loading = false; }
    }

    private async Task StateChanged(LocationStateDto? state)
    {
        var epoch = ++_epoch;
        _state = state;
        _city = null;
        _cities = new();
        // Edits _value in place, keeping the country fields that CountryChanged set.
        _value.StateCode = state?.Code ?? "";
        _value.State = state?.Name ?? "";
        _value.City = "";
        _error = "";
        await Notify();
        if (state is null) return;
        _loading = true;
        try
        {
            // Reads the country code from _value at call time, so it is the code that
            // CountryChanged stored.
            var cities = Data(await Billing.CitiesAsync(_value.CountryCode, state.Code, ClientTenantId));
            if (epoch == _epoch) _cities = cities;
        }
        catch (Exception exception) { if (epoch == _epoch) _error = exception.Message; }
        finally { if (epoch == _epoch) _loading = false; }
    }

    private Task OtherCountryChanged(string value)
    {
        _value.Country = value;
        // The chained assignment empties state name, state code and city, since a new custom
        // country invalidates them.
        _value.State = _value.StateCode = _value.City = "";
        _state = null;
        _city = null;
        return Notify();
    }

    /// <summary>
    /// Used when there is no state list; StateCode is not touched and stays as the country handlers
    /// left it.
    /// </summary>
    private Task OtherStateChanged(string value)
    {
        _value.State = value;
        _value.City = "";
        _city = null;
        return Notify();
    }

    private Task OtherCityChanged(string value)
    {
        _value.City = value;
        return Notify();
    }

    /// <summary>
    /// The OtherCity entry stays in _city so the text field remains visible, but _value.City is
    /// emptied so the entry's text never reaches the parent.
    /// </summary>
    private Task CityChanged(string? value)
    {
        _city = value;
        _value.City = value == OtherCity ? "" : value ?? "";
        return Notify();
    }

    /// <summary>
    /// A blank term returns every country. Otherwise a name matches if it contains the term,
    /// ignoring case, and a code matches only if it equals the term; for example "in" matches code
    /// "IN" and any name containing "in".
    /// </summary>
    private Task<IEnumerable<LocationCountryDto>> SearchCountries(string term, CancellationToken token) =>
        Task.FromResult(_countries.Where(x => string.IsNullOrWhiteSpace(term) || x.Name.Contains(term, StringComparison.OrdinalIgnoreCase) || x.Code.Equals(term, StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// Matches state names only, by case-insensitive substring; codes are not searched.
    /// </summary>
    private Task<IEnumerable<LocationStateDto>> SearchStates(string term, CancellationToken token) =>
        Task.FromResult(_states.Where(x => string.IsNullOrWhiteSpace(term) || x.Name.Contains(term, StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// OtherCity is appended after filtering, so it appears even when no city name matches the
    /// term.
    /// </summary>
    private Task<IEnumerable<string>> SearchCities(string term, CancellationToken token) =>
        Task.FromResult(_cities.Select(x => x.Name).Where(x => string.IsNullOrWhiteSpace(term) || x.Contains(term, StringComparison.OrdinalIgnoreCase)).Append(OtherCity));
}
