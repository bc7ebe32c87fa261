/*
 * Shows a dense, filled MudBlazor warning alert carrying the Message text, and renders nothing at
 * all when Message is null, empty or whitespace.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace POS.Shared.Components.Shared;

/// <summary>
/// Displays a themed warning when API-backed workspace sections cannot load.
/// </summary>
public class ApiUnavailableAlert : ComponentBase
{
    /// <summary>Gets or sets the unavailable API message.</summary>
    [Parameter] public string? Message { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Whitespace-only text counts as no message, so a parent can clear the alert by passing an
        // empty string.
        if (!string.IsNullOrWhiteSpace(Message))
        {
            __builder.OpenComponent<MudAlert>(0);
            __builder.AddComponentParameter(1, "Severity", Severity.Warning);
            __builder.AddComponentParameter(2, "Variant", Variant.Filled);
            __builder.AddComponentParameter(3, "Dense", true);
            // The mb-4 utility class adds bottom margin so the content that follows does not touch
            // the alert.
            __builder.AddComponentParameter(4, "Class", "mb-4");
            __builder.AddAttribute(5, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                __builder2.AddContent(6, Message);
            }
            ));
            __builder.CloseComponent();
        }
    }
}
