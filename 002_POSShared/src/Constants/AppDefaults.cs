/*
 * Holds the shared default tax percentage, 5, as a compile-time decimal constant.
 */
namespace POS.Shared.Constants;

public static class AppDefaults
{
    public const decimal DefaultTaxPercentage = 5m;
}
