/*
 * Numbering starts at 1, so the default value 0 matches no member.
 */
namespace POS.Shared.Enums;

public enum ReferenceType
{
    ManualAdjustment = 1,
    Invoice = 2,
    Purchase = 3,
    Return = 4,
    Transfer = 5
}
