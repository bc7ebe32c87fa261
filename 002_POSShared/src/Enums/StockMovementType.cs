/*
 * Numbering starts at 1, so the default value 0 matches no member.
 */
namespace POS.Shared.Enums;

public enum StockMovementType
{
    StockIn = 1,
    StockOut = 2,
    Adjustment = 3
}
