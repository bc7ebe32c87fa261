/*
 * A counter cart is kept as an immutable-style draft. ChangeQuantity checks the draft, copies its
 * lines, applies a single-step change and returns the copy. The Id doubles as the submission
 * identity. Once Submission is set, quantities are frozen until the checkout is recovered. Each
 * line pairs a product with an optional variant and a positive quantity, and at most one line may
 * exist per product/variant pair.
 */
using POS.Shared.Dtos;

namespace POS.Shared.Services;

/// <summary>One scoped local cart retains its submission identity across recovery.</summary>
public sealed class CounterCartDraft
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public int OutletId { get; set; }
    public List<CounterCartLine> Lines { get; set; } = [];
    public CreateInvoiceDto? Submission { get; set; }

    /// <summary>
    /// Only steps of +1 or -1 are accepted, and the caller must keep the returned draft because
    /// this instance is left unchanged.
    /// </summary>
    public CounterCartDraft ChangeQuantity(ProductDto product, ProductVariantDto? variant, int delta)
    {
        if (delta is not -1 and not 1) throw new ArgumentOutOfRangeException(nameof(delta));
        if (Submission is not null) throw new InvalidOperationException("Recover the submitted checkout before changing quantities.");
        if (Id == Guid.Empty || OutletId <= 0 || product.Id <= 0 || product.OutletId != OutletId
            || (variant is not null && (variant.Id <= 0 || variant.ProductId != product.Id)))
            throw new InvalidOperationException("This cart item belongs to another product or outlet.");
        // The counter must not add or increase stale catalog items; an existing line may still be
        // reduced or removed here.
        if (delta > 0 && (!product.IsActive || (variant is not null && !variant.IsActive)))
            throw new InvalidOperationException("This product option is no longer active.");
        // A saved draft that already breaks the outlet or one-line-per-item rule is refused, which
        // also means the SingleOrDefault lookup below cannot meet duplicates.
        if (Lines.Any(x => x.Quantity > 0 && x.Product.OutletId != OutletId)
            || Lines.GroupBy(x => (x.Product.Id, variantId: x.Variant?.Id)).Any(x => x.Count() > 1))
            throw new InvalidOperationException("The saved cart needs recovery before changing quantities.");
        var next = new CounterCartDraft
        {
            Id = Id,
            OutletId = OutletId,
            Lines = [.. Lines.Select(x => new CounterCartLine
            {
                Product = x.Product,
                Variant = x.Variant,
                Quantity = x.Quantity
            })]
        };
        var existing = next.Lines.SingleOrDefault(x => x.Product.Id == product.Id && x.Variant?.Id == variant?.Id);
        if (existing is null)
        {
            // Reducing an item that has no line is a no-op that still returns a fresh copy.
            if (delta < 0) return next;
            next.Lines.Add(new CounterCartLine { Product = product, Variant = variant, Quantity = 1 });
        }
        else
        {
            // checked turns a single line going past int.MaxValue into an OverflowException; a
            // line reaching 0 (1 + -1) is dropped rather than kept empty.
            existing.Quantity = checked(existing.Quantity + delta);
            if (existing.Quantity == 0) next.Lines.Remove(existing);
        }
        // The sum is taken as long so a cart total above int.MaxValue is caught even when each
        // line fits, for example two lines of 2,000,000,000.
        if (next.Lines.Sum(x => (long)x.Quantity) > int.MaxValue)
            throw new OverflowException("The cart quantity limit has been reached.");
        return next;
    }
}

public sealed class CounterCartLine
{
    public ProductDto Product { get; set; } = new();
    public ProductVariantDto? Variant { get; set; }
    public int Quantity { get; set; }
}
