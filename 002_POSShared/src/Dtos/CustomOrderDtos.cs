/*
 * Define the records and classes exchanged for custom cake orders: summaries, customer views,
 * reports, storage previews, settings, the booking profile, and command requests. Every command
 * request carries a CommandId Guid, and those acting on an existing order also carry its OrderId.
 * CustomOrderPricing.Resolve derives a suggested price from the weight-price rows and per-kg
 * flavour rates that appear in both the settings and the booking profile.
 */
namespace POS.Shared.Dtos;

/// <summary>
/// CustomCakeOrdersPage builds one from its selected order, computing PaidAmount as total minus
/// balance and leaving ProofStatus empty.
/// </summary>
public sealed record CustomOrderSummary
{
    public Guid Id { get; init; }
    public string OrderNumber { get; init; } = string.Empty;
    public string Source { get; init; } = string.Empty;
    public string Status { get; init; } = string.Empty;
    public string CustomerName { get; init; } = string.Empty;
    public string Mobile { get; init; } = string.Empty;
    public string DesignTitle { get; init; } = string.Empty;
    public string Flavour { get; init; } = string.Empty;
    /// <summary>
    /// The page parses this from the first space-separated token of its display weight, so "1.5 kg"
    /// gives 1.5 and unparseable text gives 0.
    /// </summary>
    public decimal WeightKg { get; init; }
    public int Servings { get; init; }
    public string CakeMessage { get; init; } = string.Empty;
    /// <summary>
    /// In UTC; the page converts its local promise time with ToUniversalTime.
    /// </summary>
    public DateTime PromiseAtUtc { get; init; }
    /// <summary>
    /// The page sends "HomeDelivery" for "Home delivery" and "Pickup" for every other value.
    /// </summary>
    public string FulfilmentType { get; init; } = string.Empty;
    public decimal TotalAmount { get; init; }
    public decimal PaidAmount { get; init; }
    public decimal BalanceAmount { get; init; }
    public string ProofStatus { get; init; } = string.Empty;
    public string AssignedTo { get; init; } = string.Empty;
}

public sealed class CustomOrderTimelineItem
{
    public string Status { get; set; } = string.Empty;
    public string Note { get; set; } = string.Empty;
    public string Actor { get; set; } = string.Empty;
    public DateTime AtUtc { get; set; }
}

public sealed class CustomOrderPhoto
{
    public string Kind { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public string ContentType { get; set; } = string.Empty;
    /// <summary>
    /// The file's bytes travel as base64 text inside the DTO.
    /// </summary>
    public string ContentBase64 { get; set; } = string.Empty;
}

public sealed class CustomOrderReceipt
{
    public decimal Amount { get; set; }
    public string Method { get; set; } = string.Empty;
    public string Reference { get; set; } = string.Empty;
    public DateTime AtUtc { get; set; }
}

public sealed class CustomOrderCustomerView
{
    public string OrderNumber { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public string ProofStatus { get; set; } = string.Empty;
    public string DesignTitle { get; set; } = string.Empty;
    public DateTime PromiseAtUtc { get; set; }
    public decimal TotalAmount { get; set; }
    public decimal PaidAmount { get; set; }
    public IReadOnlyList<CustomOrderPhoto> Proofs { get; set; } = [];
}

public sealed class CustomOrderReport
{
    public int OrderCount { get; set; }
    public decimal QuotedSales { get; set; }
    public decimal PaymentsReceived { get; set; }
    /// <summary>
    /// The page's CollectionPercent divides PaymentsReceived by PaymentsReceived plus this value,
    /// so 300 received and 700 outstanding show 30.
    /// </summary>
    public decimal Outstanding { get; set; }
    public decimal EstimatedCost { get; set; }
    public decimal ProjectedGrossMargin { get; set; }
}

public sealed class CustomOrderStoragePreview
{
    public int ImageCount { get; set; }
    /// <summary>
    /// The page's FormatBytes shows byte counts like this one, so 1572864 reads "1.5 MB".
    /// </summary>
    public long StoredBytes { get; set; }
    public int EligibleImages { get; set; }
    public long EligibleBytes { get; set; }
}

public sealed record CustomOrderCakeSizeOption(string Label, decimal WeightKg, int SuggestedServings, string Description);

/// <summary>
/// An exact price for one cake of this flavour and weight; a blank Flavour applies to every flavour.
/// </summary>
public sealed record CustomOrderWeightPrice(string Flavour, decimal WeightKg, decimal Price);

public sealed class CustomOrderLocationOption
{
    public string StateName { get; set; } = string.Empty;
    public IReadOnlyList<string> Cities { get; set; } = [];
}

public sealed class CustomOrderBookingOutlet
{
    public Guid ChannelId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
}

public sealed class CustomOrderBookingProfile
{
    public Guid ChannelId { get; set; }
    public IReadOnlyList<CustomOrderBookingOutlet> Outlets { get; set; } = [];
    public IReadOnlyList<string> Flavours { get; set; } = [];
    public IReadOnlyList<CustomOrderCakeSizeOption> CakeSizes { get; set; } = [];
    public IReadOnlyList<CustomOrderWeightPrice> WeightPrices { get; set; } = [];
    /// <summary>
    /// Resolve matches these keys after trimming, ignoring case.
    /// </summary>
    public IReadOnlyDictionary<string, decimal> FlavourPrices { get; set; } = new Dictionary<string, decimal>();
    public IReadOnlyList<CustomOrderLocationOption> DeliveryLocations { get; set; } = [];
    public bool AllowPickup { get; set; }
    public bool AllowHomeDelivery { get; set; }
    public int MinimumLeadHours { get; set; }
    /// <summary>
    /// These defaults match those of CustomOrderSettings.
    /// </summary>
    public int MaxPhotos { get; set; } = 4;
    public int MaxOriginalPhotoMb { get; set; } = 3;
}

/// <summary>
/// Being a record lets SaveSettings send a with-expression copy, so _settings changes only after
/// the server returns the saved data.
/// </summary>
public sealed record CustomOrderSettings
{
    public Guid ChannelId { get; init; }
    public IReadOnlyList<string> Flavours { get; init; } = [];
    public IReadOnlyList<CustomOrderCakeSizeOption> CakeSizes { get; init; } = [];
    /// <summary>
    /// Resolve applies a blank-flavour row to every flavour; LoadFlavourRows keeps the first price
    /// per weight for each flavour.
    /// </summary>
    public IReadOnlyList<CustomOrderWeightPrice> WeightPrices { get; init; } = [];
    /// <summary>
    /// Per-kg rate by flavour name.
    /// </summary>
    public IReadOnlyDictionary<string, decimal> FlavourPrices { get; init; } = new Dictionary<string, decimal>();
    public int? DefaultProductId { get; init; }
    /// <summary>
    /// The page's DefaultTaxRate uses this rule's GST plus cess percent, then falls back to
    /// DefaultProductId's tax rate, then to 0.
    /// </summary>
    public int? DefaultTaxRuleId { get; init; }
    public decimal MinimumAdvancePercent { get; init; }
    /// <summary>
    /// CapacityDays divides by Math.Max(1, this), so 0 acts as 1; 6 orders against a capacity of 12
    /// show a load of 50.
    /// </summary>
    public int DailyCapacity { get; init; }
    public int MaxPhotos { get; init; } = 4;
    public int MaxOriginalPhotoMb { get; init; } = 3;
    // Rule fields for the page's LoadRules/SaveRules/SavePhotoRetention (in CustomCakeOrdersPage.State.cs);
    // named after the booking profile and the settings form labels.
    public int MinimumLeadHours { get; init; }
    public bool AcceptOnlineOrders { get; init; }
    public bool RequireDesignApproval { get; init; }
    public bool AllowPickup { get; init; }
    public bool AllowHomeDelivery { get; init; }
    public decimal FreeDeliveryRadiusKm { get; init; }
    public decimal DeliveryRatePerKm { get; init; }
    /// <summary>
    /// Editing this on the page marks the retention as dirty, and saving clears the storage
    /// preview.
    /// </summary>
    public int PhotoRetentionHours { get; init; }
    public bool BrandProfileReady { get; init; }
    public bool OrderingRulesReady { get; init; }
    public bool DeliveryReady { get; init; }
    public bool PaymentsReady { get; init; }
    public bool TeamPermissionsReady { get; init; }
    public bool NotificationsReady { get; init; }
    public bool TestOrderReady { get; init; }
}

/// <summary>
/// Describes one uploaded file, with its hash and size carried next to the base64 content.
/// </summary>
public sealed record CustomOrderAttachmentInput(
    string Kind, string Caption, string FileName, string ContentType, string Sha256, long SizeBytes, string ContentBase64);

public sealed record CustomOrderLineInput(
    string Description, decimal Quantity, decimal UnitPrice, decimal TaxRate, int? ProductId, int? ProductVariantId = null);

/// <summary>
/// Positional, and many adjacent parameters are strings, so swapped arguments still compile; keep
/// the call order aligned with this list.
/// </summary>
public sealed record CustomOrderCreateRequest(
    Guid CommandId,
    string CustomerName,
    string Mobile,
    string Email,
    string Occasion,
    string DesignTitle,
    string Flavour,
    string Shape,
    string Finish,
    string ColourPalette,
    string DietaryNotes,
    string CakeMessage,
    string InternalNotes,
    decimal WeightKg,
    int Servings,
    DateTime PromiseAtUtc,
    string FulfilmentType,
    string DeliveryRecipient,
    string DeliveryMobile,
    string AddressLine1,
    string AddressLine2,
    string Landmark,
    string City,
    string State,
    string PostalCode,
    decimal DistanceKm,
    decimal DeliveryFee,
    string DeliveryWindow,
    string Instructions,
    string DeliveryPartner,
    decimal Discount,
    decimal AdvanceRequired,
    decimal EstimatedCost,
    string AssignedTo,
    IReadOnlyList<CustomOrderLineInput> Lines,
    IReadOnlyList<CustomOrderAttachmentInput> Attachments,
    int? CustomerId,
    string Source);

/// <summary>
/// Unlike the create request, this carries no internal notes, distance, fees, discount, advance,
/// cost, assignee or lines, and uses a SubmissionId.
/// </summary>
public sealed record CustomOrderPublicRequest(
    Guid SubmissionId,
    string CustomerName,
    string Mobile,
    string Email,
    string Occasion,
    string DesignTitle,
    string Flavour,
    string Shape,
    string Finish,
    string ColourPalette,
    string DietaryNotes,
    string CakeMessage,
    decimal WeightKg,
    int Servings,
    DateTime PromiseAtUtc,
    string FulfilmentType,
    string DeliveryRecipient,
    string DeliveryMobile,
    string AddressLine1,
    string AddressLine2,
    string Landmark,
    string City,
    string State,
    string PostalCode,
    string DeliveryWindow,
    string Instructions,
    IReadOnlyList<CustomOrderAttachmentInput> Attachments);

/// <summary>
/// Carries the update time the caller last saw, alongside the quoted amounts.
/// </summary>
public sealed record CustomOrderQuoteRequest(
    Guid CommandId, Guid OrderId, DateTime ExpectedUpdatedAtUtc, decimal Subtotal, decimal AdvanceRequired,
    decimal DeliveryFee, int ProductId, string AssignedTo, string Note);

public sealed record CustomOrderTransitionRequest(Guid CommandId, Guid OrderId, string Status, string Note);

public sealed record CustomOrderPaymentRequest(Guid CommandId, Guid OrderId, decimal Amount, string Method, string Reference, string Kind);

public sealed record CustomOrderProofRequest(
    Guid CommandId, Guid OrderId, string Note, IReadOnlyList<CustomOrderAttachmentInput> Attachments, string Action);

public sealed record CustomOrderDeliveryRequest(
    Guid CommandId, Guid OrderId, string DeliveryPartner, string TrackingReference, string DeliveryWindow,
    string Instructions, string Status);

public sealed record CustomOrderCompleteRequest(Guid CommandId, Guid OrderId);

public sealed record CustomOrderCustomerAction(Guid ActionId, string Action, string Channel, string? Note);

public static class CustomOrderPricing
{
    /// <summary>
    /// Suggested cake price before tax and delivery: an exact weight price for the flavour (or a
    /// flavour-less row) wins; otherwise the flavour's per-kg rate times the weight. Null means the
    /// order needs a manual quote.
    /// </summary>
    public static decimal? Resolve(string flavour, decimal weightKg,
        IEnumerable<CustomOrderWeightPrice>? weightPrices, IReadOnlyDictionary<string, decimal>? flavourPrices)
    {
        // A zero or negative weight returns null before any lookup.
        if (weightKg <= 0) return null;
        // A null flavour is treated as empty; trimming lets " Chocolate " match "Chocolate".
        var name = (flavour ?? string.Empty).Trim();
        // The weight must match exactly, so a 1.5 kg row never prices a 1.25 kg cake; decimal
        // equality ignores scale, so 1.0 matches 1.
        var rows = (weightPrices ?? []).Where(x => x.WeightKg == weightKg).ToList();
        // A flavour-specific row beats a blank-flavour row, and among duplicates the first wins:
        // with (Chocolate, 1, 900) and ("", 1, 700), Chocolate at 1 kg gives 900 and Vanilla at 1
        // kg gives 700.
        var exact = rows.FirstOrDefault(x => string.Equals(x.Flavour?.Trim(), name, StringComparison.OrdinalIgnoreCase))
            ?? rows.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.Flavour));
        if (exact is not null) return exact.Price;
        // An empty flavour can only be priced by a blank-flavour exact row and never by a per-kg
        // rate.
        if (name.Length == 0 || flavourPrices is null) return null;
        // A linear scan rather than an indexer, so a key is matched after trimming and ignoring
        // case, whatever comparer the dictionary uses.
        foreach (var (key, perKg) in flavourPrices)
        {
            // Rounded to 2 places, away from zero: 850 per kg at 1.25 kg gives 1062.50, and
            // 333.333 at 1.5 kg gives 499.9995, rounded to 500.00.
            if (string.Equals(key.Trim(), name, StringComparison.OrdinalIgnoreCase))
                return decimal.Round(perKg * weightKg, 2, MidpointRounding.AwayFromZero);
        }
        // No exact row and no per-kg rate means the order needs a manual quote.
        return null;
    }
}
