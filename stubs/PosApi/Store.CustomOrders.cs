// Stands in for the cloud POS API: custom cake orders. Per-outlet settings (whose ChannelId is the
// outlet's public booking key), the orders with their timeline, payments and photos, and the
// status rules every staff and customer action goes through. Reads and the report are computed
// from these lists; every action changes them. A command id already applied is not applied again.
using System.Text.Json.Serialization;
using POS.Shared.Dtos;
using CustomOrderEntity = POS.Shared.Entities.CustomOrder;

namespace PosApi;

public sealed partial class SeedData
{
    /// <summary>Outlet id → custom order settings.</summary>
    public Dictionary<int, CustomOrderSettings> CustomOrderSettings { get; set; } = [];
    public List<CustomOrderRecord> CustomOrders { get; set; } = [];
}

public sealed class CustomOrderRecord
{
    public Guid Id { get; set; }
    public int OutletId { get; set; }
    public string OrderNumber { get; set; } = string.Empty;
    /// <summary>"Counter" or "Online".</summary>
    public string Source { get; set; } = "Counter";
    public string Status { get; set; } = "Draft";
    public string ProofStatus { get; set; } = "Not started";
    public string CustomerName { get; set; } = string.Empty;
    public string Mobile { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Occasion { get; set; } = string.Empty;
    public string DesignTitle { get; set; } = string.Empty;
    public string Flavour { get; set; } = string.Empty;
    public string Shape { get; set; } = string.Empty;
    public string Finish { get; set; } = string.Empty;
    public string ColourPalette { get; set; } = string.Empty;
    public string DietaryNotes { get; set; } = string.Empty;
    public string CakeMessage { get; set; } = string.Empty;
    public decimal WeightKg { get; set; }
    public int Servings { get; set; }
    /// <summary>"Pickup" or "HomeDelivery".</summary>
    public string FulfilmentType { get; set; } = "Pickup";
    public string DeliveryRecipient { get; set; } = string.Empty;
    public string DeliveryMobile { get; set; } = string.Empty;
    public string AddressLine1 { get; set; } = string.Empty;
    public string Landmark { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public string PostalCode { get; set; } = string.Empty;
    public string DeliveryWindow { get; set; } = string.Empty;
    public string Instructions { get; set; } = string.Empty;
    public string DeliveryPartner { get; set; } = string.Empty;
    public string TrackingReference { get; set; } = string.Empty;
    /// <summary>Cake price before tax.</summary>
    public decimal Subtotal { get; set; }
    public decimal TaxRate { get; set; }
    public decimal Discount { get; set; }
    public decimal DeliveryFee { get; set; }
    public decimal AdvanceRequired { get; set; }
    public decimal EstimatedCost { get; set; }
    public decimal PaidAmount { get; set; }
    public int? ProductId { get; set; }
    public string AssignedTo { get; set; } = string.Empty;
    /// <summary>The key of the customer's private order page.</summary>
    public Guid CustomerToken { get; set; }
    public string InvoiceNumber { get; set; } = string.Empty;
    public List<CustomOrderTimelineItem> Timeline { get; set; } = [];
    public List<CustomOrderPhoto> Photos { get; set; } = [];
    public List<CustomOrderReceipt> Payments { get; set; } = [];
    /// <summary>
    /// Seed only: the promise is this many days from today, at PromiseTime (local "HH:mm"). Seeded
    /// receipts without a time were received a day before start-up.
    /// </summary>
    public int PromiseInDays { get; set; }
    public string PromiseTime { get; set; } = "15:00";

    [JsonIgnore] public DateTime PromiseAtUtc { get; set; }
    [JsonIgnore] public DateTime UpdatedAtUtc { get; set; }
    [JsonIgnore] public bool TimesResolved { get; set; }
    /// <summary>Ids of the commands and customer actions already applied.</summary>
    [JsonIgnore] public HashSet<Guid> Commands { get; } = [];
    [JsonIgnore] public decimal TotalAmount => Math.Round(Subtotal * (1 + TaxRate / 100), 2) - Discount + DeliveryFee;
    [JsonIgnore] public decimal BalanceAmount => TotalAmount - PaidAmount;
}

/// <summary>A refused request: its status and the message the app shows.</summary>
public sealed class CustomOrderRefusal(int status, string message) : Exception(message)
{
    public int Status { get; } = status;
}

public sealed partial class Store
{
    private static CustomOrderRefusal BadRequest(string message) => new(StatusCodes.Status400BadRequest, message);
    private static CustomOrderRefusal Conflict(string message) => new(StatusCodes.Status409Conflict, message);
    private static CustomOrderRefusal NotFound(string message) => new(StatusCodes.Status404NotFound, message);

    // --- Orders, settings and products of an outlet ---------------------------------------------

    private List<CustomOrderRecord> CustomOrdersOf(SeedData d)
    {
        foreach (var order in d.CustomOrders.Where(o => !o.TimesResolved))
        {
            var time = TimeSpan.TryParse(order.PromiseTime, out var t) ? t : TimeSpan.FromHours(15);
            order.PromiseAtUtc = LocalNow.Date.AddDays(order.PromiseInDays).Add(time).ToUniversalTime();
            order.UpdatedAtUtc = UtcNow;
            if (order.CustomerToken == Guid.Empty) order.CustomerToken = Guid.NewGuid();
            foreach (var receipt in order.Payments.Where(p => p.AtUtc == default)) receipt.AtUtc = UtcNow.AddDays(-1);
            order.TimesResolved = true;
        }
        return d.CustomOrders;
    }

    private static OutletDto CustomOrderOutlet(SeedData d, UserRecord user, int outletId)
        => OutletsOf(d, user).FirstOrDefault(o => o.Id == outletId)
           ?? throw NotFound("This outlet was not found or is not yours.");

    private static CustomOrderSettings SettingsOf(SeedData d, int outletId)
    {
        if (!d.CustomOrderSettings.TryGetValue(outletId, out var settings))
            d.CustomOrderSettings[outletId] = settings = new CustomOrderSettings { ChannelId = Guid.NewGuid(), DailyCapacity = 12 };
        return settings;
    }

    private CustomOrderRecord OrderOf(SeedData d, UserRecord user, int outletId, Guid orderId)
    {
        CustomOrderOutlet(d, user, outletId);
        return CustomOrdersOf(d).FirstOrDefault(o => o.Id == orderId && o.OutletId == outletId)
               ?? throw NotFound("This custom order was not found at this outlet.");
    }

    public CustomOrderSettings CustomOrderSettingsOf(UserRecord user, int outletId) => Write(d =>
    {
        CustomOrderOutlet(d, user, outletId);
        return SettingsOf(d, outletId);
    });

    public CustomOrderSettings SaveCustomOrderSettings(UserRecord user, int outletId, CustomOrderSettings model) => Write(d =>
    {
        CustomOrderOutlet(d, user, outletId);
        if (!(user.IsOwner || user.IsSuperAdmin || user.PermissionCodes.Any(c => c is "*" || c.Equals("customorders.settings", StringComparison.OrdinalIgnoreCase))))
            throw new CustomOrderRefusal(StatusCodes.Status403Forbidden, "You cannot change custom order settings.");
        if (model.DailyCapacity < 1) throw BadRequest("Daily capacity must be at least one order.");
        if (model.MinimumLeadHours < 0) throw BadRequest("The minimum lead time cannot be negative.");
        if (model.MinimumAdvancePercent is < 0 or > 100) throw BadRequest("The default advance must be between 0 and 100%.");
        if (model.MaxPhotos is < 1 or > 8) throw BadRequest("Allow between 1 and 8 photos per upload.");
        if (model.MaxOriginalPhotoMb is < 1 or > 10) throw BadRequest("The original photo size must be between 1 and 10 MB.");
        if (model.FreeDeliveryRadiusKm < 0 || model.DeliveryRatePerKm < 0) throw BadRequest("Delivery distance and rate cannot be negative.");
        var flavours = (model.Flavours ?? []).Select(f => f.Trim()).ToList();
        if (flavours.Any(f => f.Length == 0) || flavours.Distinct(StringComparer.OrdinalIgnoreCase).Count() != flavours.Count)
            throw BadRequest("Flavour names must be filled in and unique.");
        if ((model.CakeSizes ?? []).Any(s => string.IsNullOrWhiteSpace(s.Label) || s.WeightKg <= 0 || s.SuggestedServings <= 0))
            throw BadRequest("Each cake size needs a name, a weight above zero and at least one serving.");
        if ((model.WeightPrices ?? []).Any(p => p.Price < 0) || (model.FlavourPrices ?? new Dictionary<string, decimal>()).Values.Any(p => p < 0))
            throw BadRequest("Prices cannot be negative.");
        if (model.DefaultProductId is { } productId && !d.Products.Any(p => p.Id == productId))
            throw BadRequest("Choose a billing product from this client's catalogue.");
        // The booking key stays the outlet's own.
        var saved = model with { ChannelId = SettingsOf(d, outletId).ChannelId, Flavours = flavours };
        d.CustomOrderSettings[outletId] = saved;
        return saved;
    });

    public List<CustomOrderSummary> CustomOrderList(UserRecord user, int outletId) => Write(d =>
    {
        CustomOrderOutlet(d, user, outletId);
        return CustomOrdersOf(d).Where(o => o.OutletId == outletId).OrderBy(o => o.PromiseAtUtc).Select(Summary).ToList();
    });

    public CustomOrderDetail CustomOrderDetails(UserRecord user, int outletId, Guid orderId) => Write(d =>
    {
        var o = OrderOf(d, user, outletId, orderId);
        var settings = SettingsOf(d, outletId);
        var address = string.Join(", ", new[] { o.AddressLine1, o.Landmark, o.City, o.State, o.PostalCode }.Where(x => !string.IsNullOrWhiteSpace(x)));
        return new CustomOrderDetail(o.Occasion, o.Shape, o.Finish, o.DietaryNotes, o.ColourPalette, o.ProofStatus,
            address, o.DeliveryRecipient, o.DeliveryMobile, o.Instructions, o.InvoiceNumber, [.. o.Timeline],
            o.UpdatedAtUtc, o.CustomerToken, o.Subtotal, o.AdvanceRequired, o.DeliveryFee, o.ProductId, o.AssignedTo,
            o.DeliveryPartner, o.TrackingReference, o.DeliveryWindow, [.. o.Photos], [.. o.Payments],
            settings.MaxPhotos, settings.MaxOriginalPhotoMb);
    });

    /// <summary>Orders promised within [from, to): their quoted value, money received and still due.</summary>
    public CustomOrderReport CustomOrderReport(UserRecord user, int outletId, DateTime fromUtc, DateTime toUtc) => Write(d =>
    {
        CustomOrderOutlet(d, user, outletId);
        if (fromUtc >= toUtc) throw BadRequest("The report start must be before its end.");
        var from = fromUtc.ToUniversalTime();
        var to = toUtc.ToUniversalTime();
        var orders = CustomOrdersOf(d)
            .Where(o => o.OutletId == outletId && o.Status != "Cancelled" && o.PromiseAtUtc >= from && o.PromiseAtUtc < to)
            .ToList();
        var quoted = orders.Sum(o => o.TotalAmount);
        var cost = orders.Sum(o => o.EstimatedCost);
        return new CustomOrderReport
        {
            OrderCount = orders.Count,
            QuotedSales = quoted,
            PaymentsReceived = orders.Sum(o => o.PaidAmount),
            Outstanding = orders.Sum(o => Math.Max(0, o.BalanceAmount)),
            EstimatedCost = cost,
            ProjectedGrossMargin = quoted - cost,
        };
    });

    // --- Photo storage -----------------------------------------------------------------------------

    private static long PhotoBytes(CustomOrderPhoto photo) => photo.ContentBase64.Length * 3L / 4;

    private IEnumerable<(CustomOrderRecord Order, CustomOrderPhoto Photo)> ExpiredPhotos(SeedData d, int outletId)
    {
        var cutoff = UtcNow.AddHours(-SettingsOf(d, outletId).PhotoRetentionHours);
        return CustomOrdersOf(d)
            .Where(o => o.OutletId == outletId && o.Status is "Completed" or "Cancelled" && o.UpdatedAtUtc <= cutoff)
            .SelectMany(o => o.Photos.Select(p => (o, p)));
    }

    private CustomOrderStoragePreview StorageOf(SeedData d, int outletId)
    {
        var photos = CustomOrdersOf(d).Where(o => o.OutletId == outletId).SelectMany(o => o.Photos).ToList();
        var expired = ExpiredPhotos(d, outletId).ToList();
        return new CustomOrderStoragePreview
        {
            ImageCount = photos.Count,
            StoredBytes = photos.Sum(PhotoBytes),
            EligibleImages = expired.Count,
            EligibleBytes = expired.Sum(x => PhotoBytes(x.Photo)),
        };
    }

    public CustomOrderStoragePreview CustomOrderStorage(UserRecord user, int outletId) => Write(d =>
    {
        CustomOrderOutlet(d, user, outletId);
        return StorageOf(d, outletId);
    });

    public CustomOrderStoragePreview CleanupCustomOrderPhotos(UserRecord user, int outletId) => Write(d =>
    {
        CustomOrderOutlet(d, user, outletId);
        foreach (var (order, photo) in ExpiredPhotos(d, outletId).ToList()) order.Photos.Remove(photo);
        return StorageOf(d, outletId);
    });

    // --- Staff actions -----------------------------------------------------------------------------

    public CustomOrderEntity CreateCustomOrder(UserRecord user, int outletId, CustomOrderCreateRequest r) => Write(d =>
    {
        var outlet = CustomOrderOutlet(d, user, outletId);
        if (CustomOrdersOf(d).FirstOrDefault(o => o.Commands.Contains(r.CommandId)) is { } existing) return Entity(existing);
        RequireOrderDetails(r.CustomerName, r.Mobile, r.Flavour, r.WeightKg, r.FulfilmentType, r.AddressLine1, r.State, r.City, r.PostalCode);
        var lines = r.Lines ?? [];
        if (lines.Any(l => l.Quantity <= 0 || l.UnitPrice < 0)) throw BadRequest("Each order line needs a quantity and a price that is not negative.");
        if (r.AdvanceRequired < 0 || r.DeliveryFee < 0 || r.Discount < 0) throw BadRequest("Advance, delivery fee and discount cannot be negative.");
        var order = NewOrder(d, outlet, r.Source is { Length: > 0 } source ? source : "Counter", "Draft", r.CustomerName, r.Mobile,
            r.Occasion, r.DesignTitle, r.Flavour, r.WeightKg, r.Servings, r.PromiseAtUtc, r.FulfilmentType);
        order.Email = r.Email; order.Shape = r.Shape; order.Finish = r.Finish; order.ColourPalette = r.ColourPalette;
        order.DietaryNotes = r.DietaryNotes; order.CakeMessage = r.CakeMessage;
        SetDelivery(order, r.DeliveryRecipient, r.DeliveryMobile, r.AddressLine1, r.Landmark, r.City, r.State, r.PostalCode, r.DeliveryWindow, r.Instructions);
        order.DeliveryPartner = r.DeliveryPartner;
        order.Subtotal = lines.Sum(l => l.Quantity * l.UnitPrice);
        order.TaxRate = lines.FirstOrDefault()?.TaxRate ?? 0;
        order.ProductId = lines.FirstOrDefault()?.ProductId;
        order.Discount = r.Discount;
        order.DeliveryFee = r.DeliveryFee;
        order.AdvanceRequired = r.AdvanceRequired;
        order.EstimatedCost = r.EstimatedCost;
        order.AssignedTo = r.AssignedTo;
        order.Photos.AddRange((r.Attachments ?? []).Select(Photo));
        order.Commands.Add(r.CommandId);
        AddEvent(order, "Draft", "Taken at the counter", user.DisplayName);
        return Entity(order);
    });

    public CustomOrderEntity QuoteCustomOrder(UserRecord user, int outletId, Guid orderId, CustomOrderQuoteRequest r)
        => Act(user, outletId, orderId, r.CommandId, (d, o) =>
        {
            if (o.Status is not ("Draft" or "Enquiry" or "Quoted") || o.PaidAmount != 0)
                throw Conflict($"An order that is {o.Status} or has a payment cannot be quoted again.");
            if (r.ExpectedUpdatedAtUtc.ToUniversalTime() != o.UpdatedAtUtc)
                throw Conflict("This order was changed elsewhere. Reload it and quote again.");
            if (r.Subtotal <= 0) throw BadRequest("Enter the order price.");
            if (r.DeliveryFee < 0) throw BadRequest("The delivery charge cannot be negative.");
            var product = r.ProductId > 0
                ? d.Products.FirstOrDefault(p => p.Id == r.ProductId)
                  ?? throw BadRequest("Choose a billing product from this client's catalogue.")
                : null;
            var taxRate = product?.TaxRate ?? o.TaxRate;
            var fee = o.FulfilmentType == "HomeDelivery" ? r.DeliveryFee : 0;
            var total = Math.Round(r.Subtotal * (1 + taxRate / 100), 2) - o.Discount + fee;
            if (r.AdvanceRequired < 0 || r.AdvanceRequired > total)
                throw BadRequest("The advance must be between zero and the order total.");
            o.ProductId = product?.Id ?? o.ProductId;
            o.TaxRate = taxRate;
            o.Subtotal = r.Subtotal;
            o.DeliveryFee = fee;
            o.AdvanceRequired = r.AdvanceRequired;
            o.AssignedTo = r.AssignedTo ?? "";
            o.Status = "Quoted";
            return string.IsNullOrWhiteSpace(r.Note) ? $"Quoted {o.TotalAmount:N2}" : r.Note;
        });

    public CustomOrderEntity AcceptCustomOrder(UserRecord user, int outletId, Guid orderId, CustomOrderTransitionRequest r)
        => Act(user, outletId, orderId, r.CommandId, (d, o) =>
        {
            if (r.Status != "Confirmed") throw BadRequest("Acceptance confirms the order.");
            if (o.Status != "Quoted") throw Conflict($"Only a quoted order can be accepted; this one is {o.Status}.");
            o.Status = "Confirmed";
            return r.Note;
        });

    /// <summary>The production path: which status each status may move to.</summary>
    private static readonly Dictionary<string, string[]> NextStatuses = new()
    {
        ["Confirmed"] = ["Production"],
        ["ProofApproval"] = ["Production"],
        ["Production"] = ["QualityCheck"],
        ["QualityCheck"] = ["Ready", "Production"],
    };

    public CustomOrderEntity TransitionCustomOrder(UserRecord user, int outletId, Guid orderId, CustomOrderTransitionRequest r)
        => Act(user, outletId, orderId, r.CommandId, (d, o) =>
        {
            if (!NextStatuses.TryGetValue(o.Status, out var allowed) || !allowed.Contains(r.Status))
                throw Conflict($"An order that is {o.Status} cannot move to {r.Status}.");
            if (o.Status is "Confirmed" or "ProofApproval")
            {
                if (SettingsOf(d, o.OutletId).RequireDesignApproval && o.ProofStatus != "Approved")
                    throw Conflict("The design proof must be approved before production.");
                if (o.PaidAmount < o.AdvanceRequired)
                    throw Conflict("Record the required advance before production.");
            }
            o.Status = r.Status;
            return r.Note;
        });

    public CustomOrderEntity PayCustomOrder(UserRecord user, int outletId, Guid orderId, CustomOrderPaymentRequest r)
        => Act(user, outletId, orderId, r.CommandId, (d, o) =>
        {
            if (o.Status is "Completed" or "Cancelled") throw Conflict($"A {o.Status.ToLowerInvariant()} order takes no payment.");
            if (r.Amount <= 0 || r.Amount > o.BalanceAmount) throw BadRequest("The amount must be more than zero and no more than the balance.");
            if (r.Method is not ("Cash" or "UPI" or "Card")) throw BadRequest("Choose cash, UPI or card.");
            if (r.Method != "Cash" && string.IsNullOrWhiteSpace(r.Reference)) throw BadRequest("Add the payment reference for UPI or card.");
            o.PaidAmount += r.Amount;
            o.Payments.Add(new CustomOrderReceipt { Amount = r.Amount, Method = r.Method, Reference = r.Reference ?? "", AtUtc = UtcNow });
            return $"{r.Kind} of {r.Amount:N2} received by {r.Method}";
        });

    public CustomOrderEntity ProofCustomOrder(UserRecord user, int outletId, Guid orderId, CustomOrderProofRequest r)
        => Act(user, outletId, orderId, r.CommandId, (d, o) =>
        {
            if (o.Status is not ("Confirmed" or "ProofApproval")) throw Conflict($"Design proofs are for confirmed orders; this one is {o.Status}.");
            if (r.Action == "Submit" && (r.Attachments ?? []).Count == 0) throw BadRequest("Add the design proof photo.");
            if (r.Action is not ("Submit" or "Approve")) throw BadRequest("Submit a proof or record its approval.");
            if (r.Action == "Submit")
            {
                o.Photos.AddRange((r.Attachments ?? []).Select(Photo));
                o.ProofStatus = "Awaiting approval";
                o.Status = "ProofApproval";
                return string.IsNullOrWhiteSpace(r.Note) ? "Design proof sent to the customer" : r.Note;
            }
            o.ProofStatus = "Approved";
            return string.IsNullOrWhiteSpace(r.Note) ? "Customer approved the design" : r.Note;
        });

    public CustomOrderEntity DeliverCustomOrder(UserRecord user, int outletId, Guid orderId, CustomOrderDeliveryRequest r)
        => Act(user, outletId, orderId, r.CommandId, (d, o) =>
        {
            if (o.FulfilmentType != "HomeDelivery") throw Conflict("This order is collected from the store.");
            var allowedFrom = r.Status switch
            {
                "OutForDelivery" => new[] { "Ready", "DeliveryException" },
                "DeliveryException" => ["OutForDelivery"],
                _ => [],
            };
            if (!allowedFrom.Contains(o.Status)) throw Conflict($"An order that is {o.Status} cannot move to {r.Status}.");
            if (string.IsNullOrWhiteSpace(r.DeliveryPartner) || string.IsNullOrWhiteSpace(r.TrackingReference))
                throw BadRequest("Enter the delivery partner and tracking reference.");
            o.DeliveryPartner = r.DeliveryPartner;
            o.TrackingReference = r.TrackingReference;
            o.DeliveryWindow = r.DeliveryWindow ?? "";
            o.Instructions = r.Instructions ?? "";
            o.Status = r.Status;
            return $"{r.DeliveryPartner} · {r.TrackingReference}";
        });

    public CustomOrderEntity CompleteCustomOrder(UserRecord user, int outletId, Guid orderId, CustomOrderCompleteRequest r)
        => Act(user, outletId, orderId, r.CommandId, (d, o) =>
        {
            if (o.Status is not ("Ready" or "OutForDelivery")) throw Conflict($"Only a ready order can be handed over; this one is {o.Status}.");
            if (o.BalanceAmount > 0) throw Conflict("Collect the full balance before completing the handover.");
            if (o.ProductId is null) throw Conflict("Choose a billing product in the quote before completing.");
            o.InvoiceNumber = $"INV-CO-{d.CustomOrders.Count(x => x.InvoiceNumber.Length > 0) + 1:0000}";
            o.Status = "Completed";
            return $"Handed over; invoice {o.InvoiceNumber}";
        });

    /// <summary>
    /// One staff action on an order: a command already applied returns the order as it is;
    /// otherwise apply refuses by throwing before it changes anything, or changes the order and
    /// gives the timeline note.
    /// </summary>
    private CustomOrderEntity Act(UserRecord user, int outletId, Guid orderId, Guid commandId,
        Func<SeedData, CustomOrderRecord, string> apply) => Write(d =>
    {
        var order = OrderOf(d, user, outletId, orderId);
        if (order.Commands.Contains(commandId)) return Entity(order);
        var note = apply(d, order);
        order.Commands.Add(commandId);
        AddEvent(order, order.Status, note, user.DisplayName);
        return Entity(order);
    });

    // --- Public booking and the customer's page (anonymous) ------------------------------------

    private static (int OutletId, CustomOrderSettings Settings) ChannelOf(SeedData d, Guid channel)
    {
        foreach (var (outletId, settings) in d.CustomOrderSettings)
            if (settings.ChannelId == channel && settings.AcceptOnlineOrders && d.Outlets.Any(o => o.Id == outletId && o.IsActive))
                return (outletId, settings);
        throw NotFound("This booking link is unavailable. Please ask the bakery for a fresh link.");
    }

    public CustomOrderBookingProfile BookingProfile(Guid channel) => Read(d =>
    {
        var (outletId, s) = ChannelOf(d, channel);
        var tenant = d.Outlets.First(o => o.Id == outletId).ClientTenantId;
        return new CustomOrderBookingProfile
        {
            ChannelId = s.ChannelId,
            Outlets = d.Outlets
                .Where(o => o.ClientTenantId == tenant && o.IsActive && d.CustomOrderSettings.TryGetValue(o.Id, out var x) && x.AcceptOnlineOrders)
                .Select(o => new CustomOrderBookingOutlet { ChannelId = d.CustomOrderSettings[o.Id].ChannelId, Name = o.Name, City = o.City })
                .ToList(),
            Flavours = s.Flavours,
            CakeSizes = s.CakeSizes,
            WeightPrices = s.WeightPrices,
            FlavourPrices = s.FlavourPrices,
            DeliveryLocations = d.Countries.SelectMany(c => c.States)
                .Select(st => new CustomOrderLocationOption { StateName = st.Name, Cities = st.Cities })
                .ToList(),
            AllowPickup = s.AllowPickup,
            AllowHomeDelivery = s.AllowHomeDelivery,
            MinimumLeadHours = s.MinimumLeadHours,
            MaxPhotos = s.MaxPhotos,
            MaxOriginalPhotoMb = s.MaxOriginalPhotoMb,
        };
    });

    /// <summary>A customer's booking becomes an enquiry on the outlet's board; a repeated submission id is taken once.</summary>
    public void SubmitBooking(Guid channel, CustomOrderPublicRequest r) => Write(d =>
    {
        var (outletId, s) = ChannelOf(d, channel);
        if (CustomOrdersOf(d).Any(o => o.Commands.Contains(r.SubmissionId))) return true;
        RequireOrderDetails(r.CustomerName, r.Mobile, r.Flavour, r.WeightKg, r.FulfilmentType, r.AddressLine1, r.State, r.City, r.PostalCode);
        if (r.Servings <= 0) throw BadRequest("Choose a cake size.");
        if (r.FulfilmentType == "HomeDelivery" ? !s.AllowHomeDelivery : !s.AllowPickup)
            throw BadRequest("This outlet does not offer that fulfilment option.");
        if (r.PromiseAtUtc.ToUniversalTime() < UtcNow.AddHours(s.MinimumLeadHours))
            throw BadRequest($"Choose a time at least {s.MinimumLeadHours} hours from now.");
        if ((r.Attachments ?? []).Count > s.MaxPhotos) throw BadRequest($"Attach at most {s.MaxPhotos} photos.");
        var order = NewOrder(d, d.Outlets.First(o => o.Id == outletId), "Online", "Enquiry", r.CustomerName, r.Mobile,
            r.Occasion, r.DesignTitle, r.Flavour, r.WeightKg, r.Servings, r.PromiseAtUtc, r.FulfilmentType);
        order.Email = r.Email; order.Shape = r.Shape; order.Finish = r.Finish; order.ColourPalette = r.ColourPalette;
        order.DietaryNotes = r.DietaryNotes; order.CakeMessage = r.CakeMessage;
        SetDelivery(order, r.DeliveryRecipient, r.DeliveryMobile, r.AddressLine1, r.Landmark, r.City, r.State, r.PostalCode, r.DeliveryWindow, r.Instructions);
        order.ProductId = s.DefaultProductId;
        order.Photos.AddRange((r.Attachments ?? []).Select(Photo));
        order.Commands.Add(r.SubmissionId);
        AddEvent(order, "Enquiry", "Booked online by the customer", "Customer booking page");
        return true;
    });

    public CustomOrderCustomerView CustomerOrderView(Guid token) => Write(d =>
    {
        var o = CustomOrdersOf(d).FirstOrDefault(x => x.CustomerToken == token) ?? throw NotFound("This private link is unavailable.");
        return new CustomOrderCustomerView
        {
            OrderNumber = o.OrderNumber, Status = o.Status, ProofStatus = o.ProofStatus, DesignTitle = o.DesignTitle,
            PromiseAtUtc = o.PromiseAtUtc, TotalAmount = o.TotalAmount, PaidAmount = o.PaidAmount,
            Proofs = o.Photos.Where(p => p.Kind == "Proof").ToList(),
        };
    });

    /// <summary>The customer accepts the quote, approves the proof or asks for changes; each only when the order waits for it.</summary>
    public void CustomerOrderAction(Guid token, CustomOrderCustomerAction action) => Write(d =>
    {
        var o = CustomOrdersOf(d).FirstOrDefault(x => x.CustomerToken == token) ?? throw NotFound("This private link is unavailable.");
        if (o.Commands.Contains(action.ActionId)) return true;
        var waiting = o.Status == "ProofApproval" && o.ProofStatus != "Approved";
        (string? status, string? proof, string note) change = action.Action switch
        {
            "ApproveQuote" when o.Status == "Quoted" => ("Confirmed", null, "Customer accepted the quote"),
            "ApproveProof" when waiting => (null, "Approved", "Customer approved the design proof"),
            "RequestProofChanges" when waiting => (null, "Changes requested", action.Note is { Length: > 0 } n ? n : "Customer asked for design changes"),
            _ => throw Conflict("This order is not waiting for that response."),
        };
        o.Status = change.status ?? o.Status;
        o.ProofStatus = change.proof ?? o.ProofStatus;
        o.Commands.Add(action.ActionId);
        AddEvent(o, o.Status, change.note, action.Channel is { Length: > 0 } c ? c : "Customer");
        return true;
    });

    /// <summary>The address of the customer's private page for an order the user can see.</summary>
    public string CustomerOrderLink(UserRecord user, Guid token) => Write(d =>
    {
        var outlets = OutletsOf(d, user).Select(o => o.Id).ToHashSet();
        var o = CustomOrdersOf(d).FirstOrDefault(x => x.CustomerToken == token && outlets.Contains(x.OutletId))
                ?? throw NotFound("This order was not found.");
        // The app serves the page at this path; the stand-in does not know the app's own address.
        return $"/custom-order/{o.CustomerToken:D}";
    });

    // --- Helpers -------------------------------------------------------------------------------

    private static bool IsMobile(string? value)
    {
        var digits = new string((value ?? "").Where(char.IsAsciiDigit).ToArray());
        if (digits.Length == 12 && digits.StartsWith("91")) digits = digits[2..];
        return digits.Length == 10 && digits[0] is >= '6' and <= '9';
    }

    private static void RequireOrderDetails(string name, string mobile, string flavour, decimal weightKg, string fulfilment,
        string address, string state, string city, string postalCode)
    {
        if (string.IsNullOrWhiteSpace(name)) throw BadRequest("Enter the customer's name.");
        if (!IsMobile(mobile)) throw BadRequest("Enter a valid 10-digit mobile number.");
        if (string.IsNullOrWhiteSpace(flavour) || weightKg <= 0) throw BadRequest("Choose a flavour and a cake size.");
        if (fulfilment is not ("Pickup" or "HomeDelivery")) throw BadRequest("Choose pickup or home delivery.");
        if (fulfilment == "HomeDelivery" && (string.IsNullOrWhiteSpace(address) || string.IsNullOrWhiteSpace(state)
            || string.IsNullOrWhiteSpace(city) || postalCode?.Length != 6 || !postalCode.All(char.IsAsciiDigit)))
            throw BadRequest("Home delivery needs the address, state, city and a 6-digit PIN code.");
    }

    private CustomOrderRecord NewOrder(SeedData d, OutletDto outlet, string source, string status, string name, string mobile,
        string occasion, string title, string flavour, decimal weightKg, int servings, DateTime promiseAtUtc, string fulfilment)
    {
        var order = new CustomOrderRecord
        {
            Id = Guid.NewGuid(),
            OutletId = outlet.Id,
            OrderNumber = $"{outlet.Code}-CO-{CustomOrdersOf(d).Count(o => o.OutletId == outlet.Id) + 1:000}",
            Source = source, Status = status, CustomerName = name.Trim(), Mobile = mobile.Trim(), Occasion = occasion,
            DesignTitle = title, Flavour = flavour.Trim(), WeightKg = weightKg, Servings = servings,
            PromiseAtUtc = promiseAtUtc.ToUniversalTime(), FulfilmentType = fulfilment, CustomerToken = Guid.NewGuid(),
            TimesResolved = true,
        };
        d.CustomOrders.Add(order);
        return order;
    }

    private static void SetDelivery(CustomOrderRecord o, string recipient, string mobile, string address, string landmark,
        string city, string state, string postalCode, string window, string instructions)
    {
        o.DeliveryRecipient = recipient; o.DeliveryMobile = mobile; o.AddressLine1 = address; o.Landmark = landmark;
        o.City = city; o.State = state; o.PostalCode = postalCode; o.DeliveryWindow = window; o.Instructions = instructions;
    }

    private static CustomOrderPhoto Photo(CustomOrderAttachmentInput a)
        => new() { Kind = a.Kind, FileName = a.FileName, ContentType = a.ContentType, ContentBase64 = a.ContentBase64 };

    private void AddEvent(CustomOrderRecord o, string status, string note, string actor)
    {
        o.UpdatedAtUtc = UtcNow;
        o.Timeline.Add(new CustomOrderTimelineItem { Status = status, Note = note ?? "", Actor = actor, AtUtc = o.UpdatedAtUtc });
    }

    private static CustomOrderEntity Entity(CustomOrderRecord o) => new()
    {
        Id = o.Id, OutletId = o.OutletId, OrderNumber = o.OrderNumber, Status = o.Status, ProofStatus = o.ProofStatus,
        TotalAmount = o.TotalAmount, PaidAmount = o.PaidAmount,
    };

    private static CustomOrderSummary Summary(CustomOrderRecord o) => new()
    {
        Id = o.Id, OrderNumber = o.OrderNumber, Source = o.Source, Status = o.Status, CustomerName = o.CustomerName,
        Mobile = o.Mobile, DesignTitle = o.DesignTitle, Flavour = o.Flavour, WeightKg = o.WeightKg, Servings = o.Servings,
        CakeMessage = o.CakeMessage, PromiseAtUtc = o.PromiseAtUtc, FulfilmentType = o.FulfilmentType,
        TotalAmount = o.TotalAmount, PaidAmount = o.PaidAmount, BalanceAmount = o.BalanceAmount, ProofStatus = o.ProofStatus,
        AssignedTo = o.AssignedTo,
    };
}
