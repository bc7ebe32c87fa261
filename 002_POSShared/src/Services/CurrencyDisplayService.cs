/*
 * The display currency is held for the client and amounts are formatted with currency symbols. The
 * instance starts on INR, then LoadAsync or SaveAsync replace its current settings from the
 * owner-admin API. Every code is mapped through a fixed table of five supported currencies. An
 * unknown or blank code falls back to INR. The static FormatAmount stands apart and formats an
 * amount for any given code without touching the instance state.
 */
using System.Globalization;
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>Keeps the active outlet currency in shared client state.</summary>
public class CurrencyDisplayService
{
    private readonly OwnerAdminApiClient _ownerAdminApiClient;
    private CurrencySettingsDto _settings;
    /// <summary>
    /// The table is matched case-insensitively, so "usd" and "USD" resolve to the same entry.
    /// </summary>
    private static readonly Dictionary<string, CurrencySettingsDto> SupportedCurrencies =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["INR"] = new() { CurrencyCode = "INR", CurrencySymbol = "₹", CurrencyName = "Indian Rupee" },
            ["USD"] = new() { CurrencyCode = "USD", CurrencySymbol = "$", CurrencyName = "US Dollar" },
            ["EUR"] = new() { CurrencyCode = "EUR", CurrencySymbol = "€", CurrencyName = "Euro" },
            ["GBP"] = new() { CurrencyCode = "GBP", CurrencySymbol = "£", CurrencyName = "British Pound" },
            ["AED"] = new() { CurrencyCode = "AED", CurrencySymbol = "د.إ", CurrencyName = "UAE Dirham" }
        };

    public CurrencyDisplayService(OwnerAdminApiClient ownerAdminApiClient)
    {
        _ownerAdminApiClient = ownerAdminApiClient;
        _settings = SupportedCurrencies["INR"];
    }

    public IReadOnlyCollection<CurrencySettingsDto> Options => SupportedCurrencies.Values;
    public CurrencySettingsDto Current => _settings;

    public async Task LoadAsync(CancellationToken cancellationToken = default)
    {
        var result = await _ownerAdminApiClient.GetCurrencySettingsAsync(cancellationToken);
        _settings = Normalize(result.Data?.CurrencyCode);
    }

    public async Task SaveAsync(string currencyCode, CancellationToken cancellationToken = default)
    {
        var result = await _ownerAdminApiClient.SaveCurrencySettingsAsync(
            new CurrencySettingsUpsertDto { CurrencyCode = currencyCode }, cancellationToken);
        // When the response carries no code, the requested code is kept, though it still passes
        // through Normalize and becomes INR if it is not supported.
        _settings = Normalize(result.Data?.CurrencyCode ?? currencyCode);
    }

    /// <summary>
    /// The instance formatter always uses invariant two-decimal grouping, for example 1234.5 in USD
    /// gives "$1,234.50".
    /// </summary>
    public string Format(decimal value) => _settings.CurrencySymbol + value.ToString("N2", CultureInfo.InvariantCulture);

    /// <summary>
    /// An unrecognised code is printed as a prefix, for example "xyz " trimmed and upper-cased
    /// gives "XYZ 1,234.50".
    /// </summary>
    public static string FormatAmount(decimal value, string currencyCode)
    {
        var code = (currencyCode ?? "").Trim().ToUpperInvariant();
        var symbol = SupportedCurrencies.TryGetValue(code, out var known)
            ? known.CurrencySymbol
            : code switch
            {
                "SAR" or "QAR" => "﷼",
                "KWD" => "د.ك",
                "BHD" => "د.ب",
                "OMR" => "ر.ع.",
                "SGD" => "S$",
                "AUD" => "A$",
                "CAD" => "C$",
                "JPY" or "CNY" => "¥",
                "MYR" => "RM",
                _ => code + " "
            };
        // INR uses Indian digit grouping, so 1234567.5 becomes "₹12,34,567.50"; JPY shows no
        // decimals and KWD, BHD and OMR show three.
        var culture = code == "INR" ? CultureInfo.GetCultureInfo("en-IN") : CultureInfo.InvariantCulture;
        var format = code == "JPY" ? "N0" : code is "KWD" or "BHD" or "OMR" ? "N3" : "N2";
        return symbol + value.ToString(format, culture);
    }
    private static CurrencySettingsDto Normalize(string? currencyCode)
        => string.IsNullOrWhiteSpace(currencyCode) || !SupportedCurrencies.TryGetValue(currencyCode, out var settings)
            ? SupportedCurrencies["INR"]
            : settings;
}
