/*
 * Declares the private view models behind the custom cake orders page: cake orders, production
 * tasks and capacity items that each point at an order, and capacity days holding scheduled items
 * with a load tone.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Logging;
using MudBlazor;
using POS.Shared.Components.Common;
using POS.Shared.Components.Layout;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components.Pages;

public partial class CustomCakeOrdersPage : ComponentBase
{
    private sealed partial record CakeOrder
    {
        /// <summary>
        /// Each initializer reads the same-named constructor parameter, so values are fixed at
        /// construction and change only through init or with-expressions.
        /// </summary>
        public string Fulfilment { get; init; } = Fulfilment;
        public decimal Total { get; init; } = Total;
        public decimal Balance { get; init; } = Balance;
        public int Completion { get; init; } = Completion;
        public string NextStep { get; init; } = NextStep;
        public int Progress { get; init; } = Progress;
        public string AssignedTo { get; init; } = AssignedTo;
    }

    private sealed record ProductionTask(string Lane, CakeOrder Order, string Due, string Owner, string Note, string Risk);
    private sealed record CapacityItem(string Time, CakeOrder Order, string Icon);
    /// <summary>
    /// LoadTone buckets Load: below 70 is good, 70 to 84 busy, 85 and above danger, so 84 gives
    /// busy.
    /// </summary>
    private sealed record CapacityDay(string Day, string Date, int Load, bool Today, CapacityItem[] Items)
    { public string LoadTone => Load < 70 ? "good" : Load < 85 ? "busy" : "danger"; }
}
