namespace POS.Shared.Dtos;

/// <summary>
/// The billing cycles offered for sale, in display order (SubscriptionPlanDto has a price for each).
/// </summary>
public static class SubscriptionBillingCycles
{
    public static readonly IReadOnlyList<string> Commercial = ["Monthly", "Quarterly", "Annual"];
}
