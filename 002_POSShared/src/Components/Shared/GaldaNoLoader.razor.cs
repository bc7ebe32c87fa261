/*
 * Renders a loading status block made of a decorative mark, a wordmark image, a caller-supplied
 * message, an optional detail line and a progress bar. The outer element is a polite live region
 * marked busy, so screen readers announce message changes without interrupting. The decorative
 * mark and bar are hidden from assistive technology.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
namespace POS.Shared.Components.Shared
{
    public class GaldaNoLoader : ComponentBase
    {
        /// <summary>
        /// Adds the compact class when true. When false, the class value keeps a trailing space
        /// after the base class.
        /// </summary>
        [Parameter]
        public bool Compact { get; set; }

        [Parameter]
        public string Message { get; set; } = "Preparing your workspace...";

        /// <summary>
        /// Defaults to empty, and the detail line renders only when the value is non-blank, so null
        /// or whitespace-only text is treated as absent.
        /// </summary>
        [Parameter]
        public string Detail { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "zippi-loader " + (Compact ? "compact" : string.Empty));
            __builder.AddAttribute(2, "role", "status");
            __builder.AddAttribute(3, "aria-live", "polite");
            __builder.AddAttribute(4, "aria-busy", "true");
            __builder.AddAttribute(5, "b-tye4f2lvik");
            // The mark's image has an empty alt so screen readers skip it, while the wordmark
            // image that follows carries the name as its alt text.
            __builder.AddMarkupContent(6, "<div class=\"zippi-loader-mark\" aria-hidden=\"true\" b-tye4f2lvik><span class=\"zippi-loader-orbit orbit-one\" b-tye4f2lvik></span>\r\n        <span class=\"zippi-loader-orbit orbit-two\" b-tye4f2lvik></span>\r\n        <span class=\"zippi-loader-glow\" b-tye4f2lvik></span>\r\n        <img src=\"/_content/POS.Shared/branding/galdano-icon.svg?v=hybrid-loader-20260725\" alt b-tye4f2lvik></div>\r\n    ");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "zippi-loader-copy");
            __builder.AddAttribute(9, "b-tye4f2lvik");
            __builder.AddMarkupContent(10, "<img src=\"/_content/POS.Shared/branding/galdano-wordmark-dark.svg?v=hybrid-loader-20260725\" alt=\"GaldaNo\" b-tye4f2lvik>\r\n        ");
            __builder.OpenElement(11, "span");
            __builder.AddAttribute(12, "b-tye4f2lvik");
            __builder.AddContent(13, Message);
            __builder.CloseElement();
            if (!string.IsNullOrWhiteSpace(Detail))
            {
                __builder.OpenElement(14, "small");
                __builder.AddAttribute(15, "b-tye4f2lvik");
                __builder.AddContent(16, Detail);
                __builder.CloseElement();
            }
            __builder.AddMarkupContent(17, "<div class=\"zippi-loader-progress\" aria-hidden=\"true\" b-tye4f2lvik><i b-tye4f2lvik></i></div>");
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
#pragma warning restore 1591
