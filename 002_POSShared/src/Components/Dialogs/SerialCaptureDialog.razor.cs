/*
 * Shows a dialog that collects exactly Quantity distinct serial or IMEI values for one item, one
 * per line. The text field writes every keystroke into _value, and each render re-parses it
 * through ParsedValues to drive the counter, its colour and the enabled state of the save button.
 * Values passed in through Existing pre-fill the field. Save closes the dialog with the parsed
 * list, and Cancel closes it with no data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace POS.Shared.Components.Dialogs
{
    public class SerialCaptureDialog : ComponentBase
    {
        [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
        [Parameter] public string ItemName { get; set; } = string.Empty;
        [Parameter] public int Quantity { get; set; } = 1;
        /// <summary>
        /// Values already captured for this item; OnInitialized joins them one per line so that
        /// reopening the dialog shows them for editing.
        /// </summary>
        [Parameter] public List<string> Existing { get; set; } = new();
        /// <summary>
        /// Raw, unparsed text of the field. It is updated through ValueChanged, and ParsedValues is
        /// the only reader that interprets it.
        /// </summary>
        private string _value = string.Empty;

        /// <summary>
        /// Recomputed on every access, so the count always matches the current text. Example: "A1,
        /// a1\nB2;" splits into "A1", "a1", "B2", and the case-insensitive Distinct keeps the first
        /// of each, giving ["A1","B2"] with a count of 2. Repeated scans are therefore merged, and
        /// the count can stay below Quantity. The ?? keeps a null _value from throwing.
        /// </summary>
        private List<string> ParsedValues => (_value ?? string.Empty)
            .Split(new[] { '\r', '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Distinct(StringComparer.OrdinalIgnoreCase).ToList();

        protected override void OnInitialized() => _value = string.Join(Environment.NewLine, Existing);
        /// <summary>
        /// Repeats the button's Disabled check, so a click can only close the dialog with exactly
        /// Quantity unique values. If Quantity is 0, an empty field already matches, and the result
        /// is an empty list.
        /// </summary>
        private void Save() { if (ParsedValues.Count == Quantity) MudDialog.Close(DialogResult.Ok(ParsedValues)); }
        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// The body and footer are passed to MudDialog as separate RenderFragments, so each
        /// delegate numbers its own sequence from 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddComponentParameter(1, "DialogContent", (RenderFragment)BuildContent);
            builder.AddComponentParameter(2, "DialogActions", (RenderFragment)BuildActions);
            builder.CloseComponent();
        }

        private void BuildContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "padding:4px 2px 10px");
            builder.OpenComponent<MudText>(2);
            builder.AddComponentParameter(3, "Typo", Typo.h6);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Scan serial / IMEI")));
            builder.CloseComponent();
            builder.OpenComponent<MudText>(5);
            builder.AddComponentParameter(6, "Typo", Typo.body2);
            builder.AddComponentParameter(7, "Color", Color.Secondary);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(b =>
            {
                b.AddContent(0, ItemName);
                b.AddContent(1, " · ");
                b.AddContent(2, Quantity);
                b.AddContent(3, " unit(s). Scan or enter one value per line.");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MudTextField<string>>(9);
            builder.AddComponentParameter(10, "Label", "Serial / IMEI numbers");
            builder.AddComponentParameter(11, "Lines", 8);
            // Immediate makes the field raise ValueChanged while typing rather than on blur, so
            // the counter and save button react to every scanned line.
            builder.AddComponentParameter(12, "Immediate", true);
            builder.AddComponentParameter(13, "Variant", Variant.Outlined);
            builder.AddComponentParameter(14, "Placeholder", "Scan first IMEI\nScan second IMEI");
            builder.AddComponentParameter(15, "Value", _value);
            // Stores the text only; parsing is left to ParsedValues on the next render.
            builder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _value = value));
            builder.CloseComponent();

            // Evaluated during rendering, so the caption turns green only when the unique count
            // equals Quantity.
            var complete = ParsedValues.Count == Quantity;
            builder.OpenComponent<MudText>(17);
            builder.AddComponentParameter(18, "Typo", Typo.caption);
            builder.AddComponentParameter(19, "Color", complete ? Color.Success : Color.Warning);
            builder.AddComponentParameter(20, "ChildContent", (RenderFragment)(b =>
            {
                b.AddContent(0, ParsedValues.Count);
                b.AddContent(1, " of ");
                b.AddContent(2, Quantity);
                b.AddContent(3, " unique values captured");
            }));
            builder.CloseComponent();
        }

        private void BuildActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Cancel")));
            builder.CloseComponent();
            builder.OpenComponent<MudButton>(3);
            builder.AddComponentParameter(4, "Variant", Variant.Filled);
            builder.AddComponentParameter(5, "Color", Color.Primary);
            builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            // Keeps the confirm button unusable until the unique count matches Quantity exactly;
            // both too few and too many values disable it.
            builder.AddComponentParameter(7, "Disabled", ParsedValues.Count != Quantity);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Use serials")));
            builder.CloseComponent();
        }
    }
}
