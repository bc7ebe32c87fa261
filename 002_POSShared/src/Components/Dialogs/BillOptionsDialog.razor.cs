/*
 * Builds a MudBlazor dialog by writing its render tree directly rather than through Razor markup.
 * The content shows three on/off switches and a grid of action buttons. Clicking a switch flips
 * one of the component's own parameter properties and re-renders the dialog. The footer Apply
 * button, or any action button, closes the dialog with a BillOptionsResult that carries the
 * current switch values. Cancel closes it with no result. Closing only works when a dialog
 * instance has cascaded in; without one, the buttons do nothing.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace POS.Shared.Components.Dialogs
{
    public class BillOptionsDialog : ComponentBase
    {
        /// <summary>
        /// Added with no value to every plain HTML element this component emits, but not to the
        /// MudBlazor components it opens. Any element added here needs it as well to be marked the
        /// same way.
        /// </summary>
        private const string ScopeAttribute = "b-9chzh1ffr6";

        private const string TuneIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17v2h6v-2H3zM3 5v2h10V5H3zm10 16v-2h8v-2h-8v-2h-2v6h2zM7 9v2H3v2h4v2h2V9H7zm14 4v-2H11v2h10zm-6-4h2V7h4V5h-4V3h-2v6z\"/>";
        private const string BoltIcon = "<path d=\"M11 21h-1l1-7H7.5c-.58 0-.57-.32-.38-.66.19-.34.05-.08.07-.12C8.48 10.94 10.42 7.54 13 3h1l-1 7h3.5c.49 0 .56.33.47.51l-.07.15C12.96 17.55 11 21 11 21z\"/>";
        private const string CheckCircleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>";
        private const string PrintDisabledIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19.1 17H22v-6c0-1.7-1.3-3-3-3h-9l9.1 9zm-.1-7c.55 0 1 .45 1 1s-.45 1-1 1-1-.45-1-1 .45-1 1-1zm-1-3V3H6v1.1L9 7zM1.2 1.8L0 3l4.9 5C3.3 8.1 2 9.4 2 11v6h4v4h11.9l3 3 1.3-1.3-21-20.9zM8 19v-5h2.9l5 5H8z\"/>";
        private const string StarsIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11.99 2C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zm4.24 16L12 15.45 7.77 18l1.12-4.81-3.73-3.23 4.92-.42L12 5l1.92 4.53 4.92.42-3.73 3.23L16.23 18z\"/>";
        private const string OfferIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"m21.41 11.58-9-9C12.05 2.22 11.55 2 11 2H4c-1.1 0-2 .9-2 2v7c0 .55.22 1.05.59 1.42l9 9c.36.36.86.58 1.41.58.55 0 1.05-.22 1.41-.59l7-7c.37-.36.59-.86.59-1.41 0-.55-.23-1.06-.59-1.42zM5.5 7C4.67 7 4 6.33 4 5.5S4.67 4 5.5 4 7 4.67 7 5.5 6.33 7 5.5 7z\"/>";
        private const string PauseIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M12,2C6.48,2,2,6.48,2,12s4.48,10,10,10s10-4.48,10-10S17.52,2,12,2z M11,16H9V8h2V16z M15,16h-2V8h2V16z\"/></g></g>";
        private const string ReturnIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3h-4.18C14.4 1.84 13.3 1 12 1c-1.3 0-2.4.84-2.82 2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-7 0c.55 0 1 .45 1 1s-.45 1-1 1-1-.45-1-1 .45-1 1-1zm4 12h-4v3l-5-5 5-5v3h4v4z\"/>";
        private const string CancelIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm5 13.59L15.59 17 12 13.41 8.41 17 7 15.59 10.59 12 7 8.41 8.41 7 12 10.59 15.59 7 17 8.41 13.41 12 17 15.59z\"/>";
        private const string HistoryIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M13 3c-4.97 0-9 4.03-9 9H1l3.89 3.89.07.14L9 12H6c0-3.87 3.13-7 7-7s7 3.13 7 7-3.13 7-7 7c-1.93 0-3.68-.79-4.94-2.06l-1.42 1.42C8.27 19.99 10.51 21 13 21c4.97 0 9-4.03 9-9s-4.03-9-9-9zm-1 5v5l4.28 2.54.72-1.21-3.5-2.08V8H12z\"/>";

        /// <summary>
        /// Supplied by the surrounding MudBlazor dialog host. Apply, ApplyAction and Cancel all
        /// skip their call silently when it is null.
        /// </summary>
        [CascadingParameter] private IMudDialogInstance? MudDialog { get; set; }

        /// <summary>
        /// The three switch parameters are also assigned by the toggle lambdas in RenderContent, so
        /// they act as local state once the dialog is open. Blazor can overwrite them with the
        /// caller's values if it sets parameters again.
        /// </summary>
        [Parameter] public bool PrintLater { get; set; }
        [Parameter] public bool Loyalty { get; set; }
        [Parameter] public bool HasItems { get; set; }
        [Parameter] public bool IsSalesReturn { get; set; }
        [Parameter] public int ParkedCount { get; set; }
        [Parameter] public bool CanUseOffers { get; set; }
        /// <summary>
        /// Starts on when the caller does not pass a value, unlike the other two switches.
        /// </summary>
        [Parameter] public bool QuickBill { get; set; } = true;

        /// <summary>
        /// Counts how many of the three switches are true, so it ranges from 0 to 3. For example,
        /// QuickBill on, PrintLater off and Loyalty on gives 2, shown as "2 active".
        /// </summary>
        private int ActiveCount => new[] { QuickBill, PrintLater, Loyalty }.Count(active => active);

        /// <summary>
        /// Hands MudDialog two fragments, so the body and the footer buttons are built by separate
        /// methods.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderContent);
            builder.AddAttribute(2, "DialogActions", (RenderFragment)RenderActions);
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "bill-options-dialog");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "bill-options-hero");
            builder.AddAttribute(5, ScopeAttribute);
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "bill-options-hero-icon");
            builder.AddAttribute(8, ScopeAttribute);
            RenderIcon(builder, 9, TuneIcon);
            builder.CloseElement();
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, ScopeAttribute);
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, ScopeAttribute);
            builder.AddContent(14, "Bill controls");
            builder.CloseElement();
            builder.OpenElement(15, "strong");
            builder.AddAttribute(16, ScopeAttribute);
            // Adds the number and the word as two pieces of content, producing text such as "1
            // active".
            builder.AddContent(17, ActiveCount);
            builder.AddContent(18, " active");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "section");
            builder.AddAttribute(20, "class", "bill-options-section");
            builder.AddAttribute(21, ScopeAttribute);
            RenderSectionTitle(builder, 22, "Billing mode");
            // Each lambda flips its property. The event callback then re-renders this component,
            // which redraws the row state and the hero count.
            RenderToggleRow(builder, 23, QuickBill, () => QuickBill = !QuickBill, "quick", BoltIcon, "Quick bill", "Faster counter sale flow");
            builder.CloseElement();

            builder.OpenElement(24, "section");
            builder.AddAttribute(25, "class", "bill-options-section");
            builder.AddAttribute(26, ScopeAttribute);
            RenderSectionTitle(builder, 27, "Receipt and customer");
            RenderToggleRow(builder, 28, PrintLater, () => PrintLater = !PrintLater, "print", PrintDisabledIcon, "Print later", "Save receipt without instant print");
            RenderToggleRow(builder, 29, Loyalty, () => Loyalty = !Loyalty, "loyalty", StarsIcon, "Loyalty", "Mark sale for customer rewards");
            builder.CloseElement();

            builder.OpenElement(30, "section");
            builder.AddAttribute(31, "class", "bill-options-section");
            builder.AddAttribute(32, ScopeAttribute);
            RenderSectionTitle(builder, 33, "Common actions");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "bill-option-grid");
            builder.AddAttribute(36, ScopeAttribute);
            // Offer needs both items and offer permission. Hold and Cancel need only items, Recall
            // needs at least one parked bill, and Return is always enabled.
            RenderActionButton(builder, 37, !HasItems || !CanUseOffers, null, BillOptionAction.Offer, OfferIcon, "Offer / Coupon");
            RenderActionButton(builder, 38, !HasItems, null, BillOptionAction.Hold, PauseIcon, "Hold");
            // Return only shows whether return mode is on. Clicking it closes the dialog with the
            // SalesReturn action and does not flip IsSalesReturn here.
            RenderActionButton(builder, 39, false, IsSalesReturn ? "active" : string.Empty, BillOptionAction.SalesReturn, ReturnIcon, IsSalesReturn ? "Return on" : "Return");
            RenderActionButton(builder, 40, !HasItems, null, BillOptionAction.Clear, CancelIcon, "Cancel");
            // The label embeds the count, for example "Recall 3". When the count is zero or
            // negative it reads "Recall 0" (or lower) and the button is disabled.
            RenderActionButton(builder, 41, ParkedCount <= 0, null, BillOptionAction.Recall, HistoryIcon, "Recall " + ParkedCount);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Text);
            // Cancel and Apply are wrapped as MouseEventArgs callbacks bound to this component,
            // even though neither method uses the event arguments.
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(4);
            builder.AddComponentParameter(5, "Variant", Variant.Filled);
            builder.AddComponentParameter(6, "Color", Color.Primary);
            builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Apply));
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Apply")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each helper opens a region at the caller's sequence number, so its own numbering can
        /// restart at 0. This keeps sequence numbers fixed per call site even when a helper is used
        /// many times, which Blazor's diffing relies on.
        /// </summary>
        private static void RenderIcon(RenderTreeBuilder builder, int sequence, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudIcon>(0);
            builder.AddComponentParameter(1, "Icon", icon);
            builder.AddComponentParameter(2, "Size", Size.Small);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void RenderSectionTitle(RenderTreeBuilder builder, int sequence, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "bill-options-section-title");
            builder.AddAttribute(2, ScopeAttribute);
            builder.AddContent(3, title);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one switch as a clickable button: an icon, a title with a description, an
        /// "On"/"Off" label, and a check icon only when isOn is true. The isOn value passed in is a
        /// snapshot taken at render time. The toggle action, not this method, changes the
        /// underlying property.
        /// </summary>
        private void RenderToggleRow(RenderTreeBuilder builder, int sequence, bool isOn, Action toggle, string iconClass, string icon, string title, string description)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            // When off, the class keeps a trailing space ("bill-option-row "). When on, it becomes
            // "bill-option-row active".
            builder.AddAttribute(2, "class", "bill-option-row " + (isOn ? "active" : string.Empty));
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, toggle));
            builder.AddAttribute(4, ScopeAttribute);

            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "bill-option-icon " + iconClass);
            builder.AddAttribute(7, ScopeAttribute);
            RenderIcon(builder, 8, icon);
            builder.CloseElement();

            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "bill-option-copy");
            builder.AddAttribute(11, ScopeAttribute);
            builder.OpenElement(12, "strong");
            builder.AddAttribute(13, ScopeAttribute);
            builder.AddContent(14, title);
            builder.CloseElement();
            builder.OpenElement(15, "small");
            builder.AddAttribute(16, ScopeAttribute);
            builder.AddContent(17, description);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "span");
            builder.AddAttribute(19, "class", "bill-option-state");
            builder.AddAttribute(20, ScopeAttribute);
            builder.AddContent(21, isOn ? "On" : "Off");
            builder.CloseElement();

            // The check icon is conditional, but it keeps its own fixed sequence 22. Blazor can
            // therefore add or remove it without disturbing the sibling elements' positions.
            if (isOn)
            {
                RenderIcon(builder, 22, CheckCircleIcon);
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one grid button that closes the dialog with its action when clicked. A null
        /// cssClass or a false disabled value makes Blazor leave that attribute out of the HTML.
        /// </summary>
        private void RenderActionButton(RenderTreeBuilder builder, int sequence, bool disabled, string? cssClass, BillOptionAction action, string icon, string label)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", cssClass);
            builder.AddAttribute(3, "disabled", disabled);
            // The lambda captures this call's action, so each button reports its own enum value.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ApplyAction(action)));
            builder.AddAttribute(5, ScopeAttribute);
            RenderIcon(builder, 6, icon);
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, ScopeAttribute);
            builder.AddContent(9, label);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Closes with the current switch values and Action None, meaning only the settings
        /// changed.
        /// </summary>
        private void Apply()
        {
            MudDialog?.Close(DialogResult.Ok(new BillOptionsResult(
                QuickBill,
                PrintLater,
                Loyalty,
                BillOptionAction.None)));
        }

        /// <summary>
        /// Closes immediately with the clicked action, together with whatever switch values are set
        /// at that moment. Switch changes made before pressing an action button are therefore
        /// returned too, with no need to press Apply.
        /// </summary>
        private void ApplyAction(BillOptionAction action)
        {
            MudDialog?.Close(DialogResult.Ok(new BillOptionsResult(
                QuickBill,
                PrintLater,
                Loyalty,
                action)));
        }

        /// <summary>
        /// Cancels the dialog, so the caller receives a canceled result and no BillOptionsResult.
        /// </summary>
        private void Cancel() => MudDialog?.Cancel();

        /// <summary>
        /// The result returned to the dialog's opener. The three flags mirror the switches when the
        /// dialog closed, and Action says which grid button closed it.
        /// </summary>
        public sealed record BillOptionsResult(bool QuickBill, bool PrintLater, bool Loyalty, BillOptionAction Action);

        public enum BillOptionAction
        {
            /// <summary>
            /// Used only by Apply, for a close that requests no action.
            /// </summary>
            None,
            Offer,
            Hold,
            SalesReturn,
            Clear,
            Recall
        }
    }
}
