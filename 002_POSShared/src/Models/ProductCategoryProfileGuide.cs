/*
 * Supplies per-business-profile UI wording and quick-pick suggestion lists for category and
 * variant setup, plus the fixed weight labels used in bakery variant suggestions. Both guide
 * records expose a static For method that upper-cases the profile code and picks one preset; a
 * null, unrecognised or differently spelt code falls to a generic preset rather than failing. Each
 * call builds a new record, so callers get value-equal but separate instances.
 * ProductVariantWeightNames builds its 100 labels once at type initialisation and can also turn a
 * label back into its sort position.
 */
namespace POS.Shared.Models;

public sealed record ProductCategoryProfileGuide(
    string Singular,
    string Plural,
    string PageTitle,
    string Description,
    string ProductFieldLabel,
    string ProductFieldPlaceholder,
    IReadOnlyList<string> MainSuggestions,
    IReadOnlyList<string> SubSuggestions,
    string ReadinessDescription)
{
    /// <summary>
    /// Matching is case-insensitive only through ToUpperInvariant, so "bakery" and "Bakery" both
    /// select the BAKERY preset, but surrounding spaces or other spellings such as "RESTAURANT
    /// CAFE" fall to the default.
    /// </summary>
    public static ProductCategoryProfileGuide For(string? profileCode)
    {
        // A null code makes the null-conditional yield null, which matches no string pattern and
        // lands in the discard arm; that arm passes its arguments positionally, so it depends on
        // the record's parameter order.
        return profileCode?.ToUpperInvariant() switch
        {
            "RESTAURANT_CAFE" => new(
                Singular: "menu category",
                Plural: "menu categories",
                PageTitle: "Menu Categories",
                Description: "Organize dishes and beverages for menus, Food POS, KOT routing, pricing, and reports.",
                ProductFieldLabel: "Menu category",
                ProductFieldPlaceholder: "Search starters, beverages, desserts...",
                MainSuggestions: ["Food", "Beverages", "Desserts"],
                SubSuggestions: ["Starters", "Soups", "Main Course", "Rice & Biryani", "Hot Beverages", "Cold Beverages", "Desserts"],
                ReadinessDescription: "Create at least one active menu category containing an active product."),
            "BAKERY" => new(
                Singular: "bakery category",
                Plural: "bakery categories",
                PageTitle: "Product & Menu Categories",
                Description: "Organize bakery products for counter billing, menus, production, batches, and reports.",
                ProductFieldLabel: "Bakery category",
                ProductFieldPlaceholder: "Search cakes, breads, pastries...",
                MainSuggestions: ["Cakes", "Breads", "Pastries"],
                SubSuggestions: ["Birthday Cakes", "Wedding Cakes", "Cookies", "Muffins", "Savories", "Fresh Breads"],
                ReadinessDescription: "Create at least one active bakery category containing an active product."),
            "MOBILE_ELECTRONICS" => new(
                Singular: "inventory category",
                Plural: "inventory categories",
                PageTitle: "Mobile & Electronics Categories",
                Description: "Organize devices and accessories for Retail POS, IMEI inventory, purchasing, warranty, and reports.",
                ProductFieldLabel: "Inventory category",
                ProductFieldPlaceholder: "Search smartphones, chargers, audio...",
                MainSuggestions: ["Mobiles", "Accessories", "Electronics"],
                SubSuggestions: ["Smartphones", "Feature Phones", "Chargers", "Cables", "Earphones", "Smartwatches", "Power Banks"],
                ReadinessDescription: "Create at least one active inventory category containing an active device or accessory."),
            "GARMENTS" => new(
                Singular: "inventory category",
                Plural: "inventory categories",
                PageTitle: "Fashion Categories",
                Description: "Organize fashion products for Retail POS, size/colour inventory, purchasing, and reports.",
                ProductFieldLabel: "Inventory category",
                ProductFieldPlaceholder: "Search men, women, kids, footwear...",
                MainSuggestions: ["Men", "Women", "Kids"],
                SubSuggestions: ["Shirts", "T-Shirts", "Jeans", "Ethnic Wear", "Footwear", "Accessories"],
                ReadinessDescription: "Create at least one active fashion category containing an active product."),
            "STATIONERY" => new(
                Singular: "inventory category",
                Plural: "inventory categories",
                PageTitle: "Stationery Categories",
                Description: "Organize stationery for Retail POS, pack inventory, purchasing, institutional sales, and reports.",
                ProductFieldLabel: "Inventory category",
                ProductFieldPlaceholder: "Search writing, paper, office supplies...",
                MainSuggestions: ["Writing", "Paper", "Office Supplies"],
                SubSuggestions: ["Pens", "Pencils", "Notebooks", "Printer Paper", "Art Supplies", "Files & Folders"],
                ReadinessDescription: "Create at least one active stationery category containing an active product."),
            _ => new(
                "product category",
                "product categories",
                "Product Categories",
                "Organize products for Retail POS, inventory, purchasing, pricing, and reports.",
                "Product category",
                "Search product category...",
                ["Products", "Accessories", "Services"],
                ["New Arrivals", "Best Sellers", "Essentials", "Premium", "Value Packs"],
                "Create at least one active product category containing an active product.")
        };
    }
}

/// <summary>
/// The first and second axis label/placeholder pairs describe two variant dimensions,
/// VariantPlaceholder shows a combined example, and Suggestions holds quick-pick values.
/// </summary>
public sealed record ProductVariantProfileGuide(
    string Title,
    string Description,
    string FirstAxisLabel,
    string FirstAxisPlaceholder,
    string SecondAxisLabel,
    string SecondAxisPlaceholder,
    string VariantPlaceholder,
    IReadOnlyList<string> Suggestions,
    string ReadinessDescription)
{
    /// <summary>
    /// Uses the same upper-casing and default fallback as the category guide, so one profile code
    /// selects the matching preset in both. The BAKERY preset spreads all 100 weight labels ahead
    /// of four extra names, giving 104 suggestions that start with "100g" and end with "Vanilla".
    /// </summary>
    public static ProductVariantProfileGuide For(string? profileCode)
    {
        // Every arm passes arguments positionally and nearly all are strings, so reordering the
        // record's parameters would silently swap texts instead of failing to compile.
        return profileCode?.ToUpperInvariant() switch
        {
            "RESTAURANT_CAFE" => new(
                "Portions and serving options",
                "Create portions, serving sizes, preparation choices, or meal options used by Food POS.",
                "Portions / sizes", "Half, Full, Regular, Large",
                "Preparation / options", "Regular, Jain, Extra cheese",
                "Half / Full / Large",
                ["Half", "Full", "Regular", "Large", "Single", "Double", "Family Pack", "Combo"],
                "Configure at least one food product with a portion, serving-size, or preparation variant."),
            "BAKERY" => new(
                "Weights, flavours and cake options",
                "Create weight, flavour, shape, slice, or pack variants used by bakery billing.",
                "Weights / sizes", "100g, 500g, 1kg, 10kg",
                "Flavours / shapes", "Chocolate, Vanilla, Round",
                "100g / Chocolate / Whole cake",
                [.. ProductVariantWeightNames.All, "Slice", "Whole Cake", "Chocolate", "Vanilla"],
                "Configure at least one bakery product with a weight, flavour, shape, slice, or pack variant."),
            "MOBILE_ELECTRONICS" => new(
                "Models, storage and colours",
                "Create model, RAM/storage, colour, connectivity, or condition variants for device billing.",
                "Models / storage", "128GB, 256GB, 8GB+256GB",
                "Colours / options", "Black, Blue, 5G, New",
                "128GB / Black / 5G",
                ["64GB", "128GB", "256GB", "512GB", "4GB+64GB", "8GB+128GB", "Black", "Blue", "5G"],
                "Configure at least one device or accessory with a model, storage, colour, or connectivity variant."),
            "GARMENTS" => new(
                "Sizes, colours and fits",
                "Create size, colour, fit, fabric, or style variants for fashion inventory and billing.",
                "Sizes / fits", "XS, S, M, L, XL",
                "Colours / styles", "Black, Blue, Slim Fit",
                "M / Black / Slim Fit",
                ["XS", "S", "M", "L", "XL", "XXL", "Black", "Blue", "Regular Fit", "Slim Fit"],
                "Configure at least one garment with a size, colour, fit, fabric, or style variant."),
            "STATIONERY" => new(
                "Packs, sizes and specifications",
                "Create pack quantity, paper size, colour, ruling, or specification variants.",
                "Packs / sizes", "Single, Pack of 10, A4, A3",
                "Colours / specifications", "Blue, Black, Ruled, Plain",
                "Pack of 10 / Blue / A4",
                ["Single", "Pack of 5", "Pack of 10", "A4", "A3", "Blue", "Black", "Ruled", "Plain"],
                "Configure at least one stationery product with a pack, size, colour, ruling, or specification variant."),
            _ => new(
                "Product variants",
                "Create size, pack, model, colour, material, or other sellable product options.",
                "Sizes / packs / models", "Small, Box of 10, Model A",
                "Colours / options", "Black, Blue, Premium",
                "Small / Black / Box of 10",
                ["Small", "Medium", "Large", "Single", "Pack of 5", "Pack of 10", "Black", "Blue", "Premium"],
                "Configure at least one product with the size, pack, model, colour, or option variants this business sells.")
        };
    }
}

/// <summary>
/// Weight variant labels from 100g to 10kg in 100 g steps, kept in ascending weight order so a
/// label's index doubles as its sort key.
/// </summary>
public static class ProductVariantWeightNames
{
    /// <summary>
    /// Exposes the shared array as read-only; the same 100-element instance comes back on every
    /// access.
    /// </summary>
    public static IReadOnlyList<string> All => Names;

    /// <summary>
    /// Trims the name and looks it up ignoring case, so " 1KG " returns 9 and "500g" returns 4;
    /// null, blank or any non-weight text returns int.MaxValue so such variants sort after every
    /// weight.
    /// </summary>
    public static int SortOrder(string? name)
        => !string.IsNullOrWhiteSpace(name) && Order.TryGetValue(name.Trim(), out var value)
            ? value
            : int.MaxValue;

    /// <summary>
    /// Turns a count of 100 g steps into a label, using grams below one kilogram and kilograms with
    /// at most one decimal digit from there on.
    /// </summary>
    private static string Format(int hundredGramStep)
    {
        // Steps 1 to 9 give "100g" to "900g".
        if (hundredGramStep < 10)
        {
            return $"{hundredGramStep * 100}g";
        }

        // Integer division and remainder split the step into whole kilograms and tenths: 25 gives
        // 2 and 5, so "2.5kg"; 10 gives 1 and 0, so "1kg" with no ".0".
        var kilograms = hundredGramStep / 10;
        var hundreds = hundredGramStep % 10;
        return hundreds == 0 ? $"{kilograms}kg" : $"{kilograms}.{hundreds}kg";
    }

    /// <summary>
    /// Steps 1 to 100 map to indexes 0 to 99, from "100g" up to "10kg". This must stay declared
    /// above Order, because static field initializers run in textual order and Order would
    /// otherwise read a null array during type initialisation.
    /// </summary>
    private static readonly string[] Names = Enumerable.Range(1, 100).Select(Format).ToArray();

    /// <summary>
    /// Maps each label to its index with case-insensitive keys; ToDictionary throws on duplicate
    /// keys, which cannot arise here since every step formats to a distinct label.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, int> Order = Names
        .Select((name, index) => new { name, index })
        .ToDictionary(item => item.name, item => item.index, StringComparer.OrdinalIgnoreCase);
}
