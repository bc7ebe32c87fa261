/*
 * Turns a hyphen-separated naming template into a product display name. NormalizeTemplate checks
 * the template and rewrites it in canonical form. Format normalizes the template again on every
 * call before it substitutes the supplied values, so an invalid template makes Format throw too.
 */
using System.Collections.Generic;
using System.Linq;

namespace POS.Shared.Utilities;

/// <summary>Renders consistent product display names from a naming template.</summary>
public static class ProductDisplayNameFormatter
{
    public const string DefaultTemplate = "{Product} - {Variant}";
    public const string BakeryExampleTemplate = "{FoodType} - {Brand} - {Product} - {Variant}";

    /// <summary>
    /// Maps any casing of a supported token to its canonical spelling. The keys also serve as the
    /// list of allowed tokens that NormalizeTemplate checks.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> CanonicalTokens = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
    {
        ["{FoodType}"] = "{FoodType}",
        ["{Brand}"] = "{Brand}",
        ["{Product}"] = "{Product}",
        ["{Variant}"] = "{Variant}",
        ["{Category}"] = "{Category}",
        ["{ProductCode}"] = "{ProductCode}"
    };

    public static string NormalizeTemplate(string? template)
    {
        // A null or blank template falls back to DefaultTemplate. Empty pieces from doubled or
        // trailing hyphens are dropped, so "{brand}--{PRODUCT}-" becomes "{Brand} - {Product}".
        // Repeated tokens are accepted.
        var parts = (string.IsNullOrWhiteSpace(template) ? DefaultTemplate : template)
            .Split('-', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries);
        if (parts.Length == 0 || parts.Any(part => !CanonicalTokens.ContainsKey(part)))
            throw new System.ArgumentException("Use only supported fields separated by hyphens: {FoodType}, {Brand}, {Product}, {Variant}, {Category}, {ProductCode}.");
        if (!parts.Any(part => part.Equals("{Product}", System.StringComparison.OrdinalIgnoreCase)))
            throw new System.ArgumentException("The product naming template must include {Product}.");

        return string.Join(" - ", parts.Select(part => CanonicalTokens[part]));
    }

    public static string Format(string? template, string? product, string? variant = null, string? foodType = null, string? brand = null, string? category = null, string? productCode = null)
    {
        var values = new Dictionary<string, string?>(System.StringComparer.OrdinalIgnoreCase)
        {
            ["{FoodType}"] = IsMeaningfulFoodType(foodType) ? foodType : null,
            ["{Brand}"] = brand,
            ["{Product}"] = product,
            ["{Variant}"] = variant,
            ["{Category}"] = category,
            ["{ProductCode}"] = productCode
        };

        // Because the normalized template is canonical, every token is a key in values. Tokens
        // with no value are dropped, and case-insensitive duplicates collapse to the first one, so
        // product "Cake" with variant "cake" gives "Cake". With no values at all, the result is an
        // empty string.
        return string.Join(
            " - ",
            NormalizeTemplate(template).Split(" - ", System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries)
                .Select(token => values[token]?.Trim())
                .Where(value => !string.IsNullOrWhiteSpace(value))
                .Distinct(System.StringComparer.OrdinalIgnoreCase));
    }

    /// <summary>
    /// A food type of "Not specified", in any casing, counts as absent, so it never appears in a
    /// name.
    /// </summary>
    private static bool IsMeaningfulFoodType(string? value)
        => !string.IsNullOrWhiteSpace(value) && !value.Equals("Not specified", System.StringComparison.OrdinalIgnoreCase);
}
