/*
 * Holds the visibility flag and message text that this busy indicator's markup shows while changes
 * are saved.
 */
using Microsoft.AspNetCore.Components;

namespace POS.Shared.Components.Shared;

public partial class CustomOrderBusy : ComponentBase
{
    [Parameter] public bool Visible { get; set; }
    [Parameter] public string Message { get; set; } = "Saving changes…";
}
