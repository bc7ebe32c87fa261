/*
 * Numbering starts at 1, so the default value 0 matches no member.
 */
namespace POS.Shared.Enums;

public enum PaymentStatus
{
    Pending = 1,
    PartiallyPaid = 2,
    Paid = 3,
    Cancelled = 4
}
