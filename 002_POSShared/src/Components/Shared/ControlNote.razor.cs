/*
 * Renders a note card with a Material Icons glyph, a heading and a paragraph, styled green by
 * default or amber when Amber is true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace POS.Shared.Components.Shared;

/// <summary>
/// Communicates the business effect of a control toggle near the place staff make the decision.
/// </summary>
public class ControlNote : ComponentBase
{
    /// <summary>
    /// The value is an icon ligature name rendered as text inside a material-icons span, not an
    /// image path.
    /// </summary>
    [Parameter] public string Icon { get; set; } = "verified_user";
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string Text { get; set; } = string.Empty;
    [Parameter] public bool Amber { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "aside");
        // When Amber is false the null concatenates as an empty string, leaving only the
        // control-note class.
        __builder.AddAttribute(1, "class", "control-note " + (Amber ? "amber" : null));
        __builder.OpenElement(2, "span");
        __builder.AddAttribute(3, "class", "material-icons");
        __builder.AddContent(4, Icon);
        __builder.CloseElement();
        __builder.OpenElement(5, "h3");
        __builder.AddContent(6, Title);
        __builder.CloseElement();
        __builder.OpenElement(7, "p");
        __builder.AddContent(8, Text);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(9, "\r\n");
        // The same style block is emitted after every instance, so each note carries its own copy
        // of the card rules.
        __builder.AddMarkupContent(10, "<style>.control-note{padding:26px;border:1px solid #c8e6d6;border-radius:20px;background:linear-gradient(145deg,#effaf5,#fff);align-self:start}.control-note>span{font-size:36px;color:#087b52}.control-note h3{margin:9px 0}.control-note p{color:#687b70}.control-note.amber{border-color:#f0d9b2;background:linear-gradient(145deg,#fff8e9,#fff)}.control-note.amber>span{color:#a66600}</style>");
    }
}
