/*
 * Renders the routed page body alone, with no theme, providers, styling or other surrounding
 * layout content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
namespace POS.Shared.Components.Layout
{
    public class CustomerDocumentLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.AddContent(0, Body);
        }
    }
}
#pragma warning restore 1591
