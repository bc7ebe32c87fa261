/*
 * Wraps child content in an error boundary. While no exception is caught, it renders the children
 * unchanged. Once one is caught, it logs the exception and swaps the children for a card with an
 * error icon, a reassurance message and a Try again button. The button calls the base boundary's
 * Recover, which clears the caught exception so the children render again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using MudBlazor;

namespace POS.Shared.Components.Shared;

/// <summary>
/// Contains UI failures within the authenticated POS workspace and offers a safe reset.
/// </summary>
public class AppErrorBoundary : ErrorBoundary
{
    [Inject] private ILogger<AppErrorBoundary> Logger { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // CurrentException is set by the base ErrorBoundary when a child throws; null means normal
        // rendering of ChildContent.
        if (CurrentException == null)
        {
            __builder.AddContent(0, ChildContent);
            
        } else {
        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "class", "app-route-loader");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "app-route-loader-card hybrid-error-card");
        __builder.OpenComponent<MudIcon>(5);
        __builder.AddComponentParameter(6, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 15h2v2h-2zm0-8h2v6h-2zm.99-5C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>");
        __builder.AddComponentParameter(7, "Color", Color.Error);
        __builder.CloseComponent();
        __builder.AddMarkupContent(8, "\r\n            ");
        __builder.AddMarkupContent(9, "<div class=\"hybrid-loader-copy\"><strong>Something went wrong</strong>\r\n                <span>We could not complete that action. Your saved records are safe. Select Try again to continue.</span></div>\r\n            ");
        __builder.OpenComponent<MudButton>(10);
        __builder.AddComponentParameter(11, "Variant", Variant.Filled);
        __builder.AddComponentParameter(12, "Color", Color.Primary);
        // Recover clears the caught exception and re-renders, so ChildContent is built again; if
        // it throws again the fallback card returns.
        __builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Recover));
        __builder.AddAttribute(14, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.AddMarkupContent(15, "\r\n                Try again\r\n            ");
        }));
        __builder.CloseComponent();
__builder.CloseElement();
__builder.CloseElement();
        }
    }

    /// <summary>
    /// Runs for each caught exception and only logs it with its stack trace; returning a completed
    /// task lets the fallback render straight away.
    /// </summary>
    protected override Task OnErrorAsync(Exception exception)
    {
        Logger.LogError(exception, "The POS workspace renderer recovered from an unhandled UI error.");
        return Task.CompletedTask;
    }
}
