/*
 * Gives pages a bare shell of MudBlazor's theme provider and dialog, snackbar and popover hosts,
 * followed by the page body. It has no banners, notices or custom palette.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
namespace POS.Shared.Components.Layout
{
    public class EmptyLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // No Theme parameter is passed here, so MudBlazor's default theme applies instead of
            // the custom palette AuthLayout uses.
            __builder.OpenComponent<MudBlazor.MudThemeProvider>(0);
            __builder.CloseComponent();
            __builder.AddMarkupContent(1, "\r\n");
            __builder.OpenComponent<MudBlazor.MudDialogProvider>(2);
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\r\n");
            __builder.OpenComponent<MudBlazor.MudSnackbarProvider>(4);
            __builder.CloseComponent();
            __builder.AddMarkupContent(5, "\r\n");
            __builder.OpenComponent<MudBlazor.MudPopoverProvider>(6);
            __builder.CloseComponent();
            __builder.AddMarkupContent(7, "\r\n\r\n");
            __builder.AddContent(8, Body);
        }
    }
}
#pragma warning restore 1591
