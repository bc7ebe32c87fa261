/*
 * Holds mutable form state for a custom cake order and turns it into one of two requests: a priced
 * staff create request with one order line, or a public customer request. Both paths first run
 * shared validation of the name, mobile, future promise time, outlet-enabled fulfilment and
 * delivery address. They then normalise mobiles to ten digits and convert the local promise time
 * to UTC.
 */
using POS.Shared.Dtos;
using System.Text.RegularExpressions;

namespace POS.Shared.Services;

public sealed class NativeCustomOrderDraft
{
    public string CustomerName = "", Mobile = "", Email = "", Occasion = "Birthday", Celebrant = "", DesignTitle = "", Flavour = "", Shape = "Round", Finish = "To confirm", ColourPalette = "To confirm", DietaryNotes = "", CakeMessage = "", InternalNotes = "";
    public decimal WeightKg = 1M, Price, Advance, DeliveryFee, DistanceKm, Discount, EstimatedCost;
    public int Servings = 8;
    public DateTime PromiseLocal = DateTime.Now.AddDays(1);
    public string Fulfilment = "Pickup", Recipient = "", DeliveryMobile = "", Address1 = "", Address2 = "", Landmark = "", City = "", State = "", PostalCode = "", Window = "", Instructions = "";
    public string Partner = "", AssignedTo = "", Source = "Counter";
    public bool Consent;
    public List<CustomOrderAttachmentInput> Attachments { get; } = [];

    /// <summary>
    /// Example: '+91 98765-43210' passes the character check, strips to 919876543210, drops the 91
    /// prefix and returns 9876543210. Letters throw before any stripping.
    /// </summary>
    public static string MobileDigits(string value)
    {
        if (value.Any(c => !char.IsAsciiDigit(c) && c is not ' ' and not '(' and not ')' and not '+' and not '-')) throw new InvalidOperationException("Enter a valid Indian mobile number.");
        var digits = new string(value.Where(char.IsAsciiDigit).ToArray());
        if (digits.Length == 12 && digits.StartsWith("91")) digits = digits[2..];
        if (!Regex.IsMatch(digits, "^[6-9][0-9]{9}$")) throw new InvalidOperationException("Enter a valid 10-digit Indian mobile starting with 6-9.");
        return digits;
    }

    private void Validate(DateTime utcNow, bool pickup, bool delivery)
    {
        if (string.IsNullOrWhiteSpace(CustomerName) || string.IsNullOrWhiteSpace(Flavour)
            || WeightKg <= 0 || Servings <= 0)
            throw new InvalidOperationException("Complete the customer name, flavour, cake weight and servings.");
        MobileDigits(Mobile);
        // Kind is forced to Local, so ToUniversalTime converts from the machine's zone even for
        // Unspecified values.
        if (DateTime.SpecifyKind(PromiseLocal, DateTimeKind.Local).ToUniversalTime() <= utcNow)
            throw new InvalidOperationException("Choose a future required date and time.");
        // Only Pickup and HomeDelivery are recognised, and each must be enabled by its matching
        // flag.
        if ((Fulfilment != "Pickup" && Fulfilment != "HomeDelivery") || (Fulfilment == "Pickup" && !pickup) || (Fulfilment == "HomeDelivery" && !delivery))
            throw new InvalidOperationException("Choose a fulfilment method enabled by this outlet.");
        if (Fulfilment == "HomeDelivery")
        {
            if (string.IsNullOrWhiteSpace(Address1) || string.IsNullOrWhiteSpace(City) || string.IsNullOrWhiteSpace(State)
                || !Regex.IsMatch(PostalCode.Trim(), "^[1-9][0-9]{5}$"))
                throw new InvalidOperationException("Complete the delivery address, state, city and valid 6-digit PIN.");
            // A blank delivery mobile falls back to the customer mobile; the returned digits are
            // discarded and only the check matters.
            MobileDigits(string.IsNullOrWhiteSpace(DeliveryMobile) ? Mobile : DeliveryMobile);
        }
    }

    public CustomOrderCreateRequest Staff(Guid command, int? product, decimal taxRate, DateTime utcNow, bool pickup, bool delivery)
    {
        Validate(utcNow, pickup, delivery);
        // The delivery fee counts only for home delivery; for pickup a stored fee is ignored.
        var fee = Fulfilment == "HomeDelivery" ? DeliveryFee : 0M;
        // The advance may not exceed the taxed price plus fee minus discount. Example: Price 1000,
        // tax 18, fee 50 and discount 100 give 1180 + 50 - 100 = 1130, so an advance of 1131
        // throws.
        if (Price < 0 || Advance < 0 || fee < 0 || DistanceKm < 0 || Discount < 0 || EstimatedCost < 0 || taxRate < 0 || taxRate > 100
            || Advance > decimal.Round(Price * (1 + taxRate / 100M), 2, MidpointRounding.AwayFromZero) + fee - Discount)
            throw new InvalidOperationException("Check the order price, required advance and delivery charge.");
        // A blank design title becomes 'Custom <Occasion> cake'.
        var title = string.IsNullOrWhiteSpace(DesignTitle) ? $"Custom {Occasion} cake" : DesignTitle.Trim();
        // The whole price becomes one line of quantity 1, carrying the tax rate and the product
        // argument. Recipient defaults to the trimmed customer name.
        return new(command, CustomerName.Trim(), MobileDigits(Mobile), Email.Trim(), Occasion, title, Flavour, Shape, Finish, ColourPalette, DietaryNotes, CakeMessage, InternalNotes, WeightKg,
            Servings, DateTime.SpecifyKind(PromiseLocal, DateTimeKind.Local).ToUniversalTime(), Fulfilment, string.IsNullOrWhiteSpace(Recipient) ? CustomerName.Trim() : Recipient.Trim(),
            Fulfilment == "HomeDelivery" ? MobileDigits(string.IsNullOrWhiteSpace(DeliveryMobile) ? Mobile : DeliveryMobile) : "", Address1, Address2, Landmark, City, State, PostalCode.Trim(),
            DistanceKm, fee, Window, Instructions, Partner, Discount, Advance, EstimatedCost, AssignedTo,
            [new(title, 1, Price, taxRate, product)], Attachments.ToArray(), null, Source);
    }

    public CustomOrderPublicRequest Customer(Guid submission, DateTime utcNow, bool pickup, bool delivery, int minimumLeadHours = 0)
    {
        Validate(utcNow, pickup, delivery);
        // Adds a lead-time rule to Validate's future check; a negative minimumLeadHours is clamped
        // to zero.
        if (DateTime.SpecifyKind(PromiseLocal, DateTimeKind.Local).ToUniversalTime() < utcNow.AddHours(Math.Max(0, minimumLeadHours)))
            throw new InvalidOperationException($"Choose a required time at least {minimumLeadHours} hours from now.");
        if (string.IsNullOrWhiteSpace(Celebrant))
            throw new InvalidOperationException("Enter the celebrant or recipient name for this occasion.");
        // Consent is required only on this customer path; Staff does not check it.
        if (!Consent) throw new InvalidOperationException("Agree to receive this order's quote, proof and status updates before submitting.");
        // The title is built from occasion and celebrant, so 'Anniversary' and 'Parents' give
        // 'Anniversary cake for Parents'. DesignTitle, internal notes and pricing fields are not
        // sent.
        return new(submission, CustomerName.Trim(), MobileDigits(Mobile), Email.Trim(), Occasion, $"{Occasion} cake for {Celebrant.Trim()}", Flavour, Shape,
            Finish, ColourPalette, DietaryNotes, CakeMessage, WeightKg, Servings, DateTime.SpecifyKind(PromiseLocal, DateTimeKind.Local).ToUniversalTime(),
            Fulfilment, string.IsNullOrWhiteSpace(Recipient) ? CustomerName.Trim() : Recipient.Trim(),
            Fulfilment == "HomeDelivery" ? MobileDigits(string.IsNullOrWhiteSpace(DeliveryMobile) ? Mobile : DeliveryMobile) : "",
            Address1, Address2, Landmark, City, State, PostalCode.Trim(), Window, Instructions, Attachments.ToArray());
    }
}
