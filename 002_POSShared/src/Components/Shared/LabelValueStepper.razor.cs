/*
 * Steps an integer up or down within bounds and shows it scaled by a divisor.
 */
using Microsoft.AspNetCore.Components;
namespace POS.Shared.Components.Shared;
public partial class LabelValueStepper : ComponentBase
{
    [Parameter] public int Value { get; set; }
    [Parameter] public EventCallback<int> ValueChanged { get; set; }
    [Parameter] public int Min { get; set; } = 5;
    [Parameter] public int Max { get; set; } = 18;
    [Parameter] public int Step { get; set; } = 1;
    [Parameter] public int Divisor { get; set; } = 1;
    [Parameter] public string Suffix { get; set; } = "pt";
    [Parameter] public string Title { get; set; } = "value";
    /// <summary>
    /// With Divisor 10, Value 15 shows as 1.5pt and Value 20 as 2pt, because the format drops a
    /// zero decimal.
    /// </summary>
    private string DisplayValue => Divisor == 1 ? $"{Value}{Suffix}" : $"{(double)Value / Divisor:0.#}{Suffix}";
    /// <summary>
    /// The clamp keeps results within Min..Max, and Value changes only when the parent passes the
    /// new value back.
    /// </summary>
    private Task Change(int delta) => ValueChanged.InvokeAsync(Math.Clamp(Value + delta, Min, Max));
}
