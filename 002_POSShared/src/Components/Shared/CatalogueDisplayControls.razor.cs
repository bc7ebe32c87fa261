/*
 * Renders a collapsible Display panel with three checkboxes, for category images, product images
 * and category initials. The chosen options are kept in browser localStorage per tenant, user
 * type, user and outlet. OnParametersSetAsync builds the storage key and flags a load when the key
 * changes; OnAfterRenderAsync then reads the saved JSON through JS interop and hands it to the
 * parent through ValueChanged. Each checkbox change passes the parent a copy of Value with one
 * flag changed, then writes it to storage. Value is never assigned here, so the parent must bind
 * it for the boxes to reflect changes.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components.Shared;

/// <summary>
/// Presents locally saved display switches for catalogue images and category initials.
/// </summary>
public class CatalogueDisplayControls : ComponentBase
{
    [Inject] private IClientAuthService Auth { get; set; } = default!;
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Parameter] public CatalogueDisplayOptions Value { get; set; } = new();
    [Parameter] public int OutletId { get; set; }
    [Parameter] public EventCallback<CatalogueDisplayOptions> ValueChanged { get; set; }

    /// <summary>
    /// The storage key last computed; it is compared on each parameter set so that a reload happens
    /// only when the tenant, user or outlet changes.
    /// </summary>
    private string? _key;
    /// <summary>
    /// Set when the key changes and cleared by the first render that acts on it, so saved options
    /// are read once per key.
    /// </summary>
    private bool _load;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "details");
        __builder.AddAttribute(1, "style", "position:relative");
        __builder.AddMarkupContent(2, "<summary style=\"cursor:pointer;color:var(--mud-palette-primary);font-size:12px;padding:8px\">Display</summary>\r\n    ");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "style", "position:absolute;z-index:20;min-width:220px;padding:14px;display:grid;gap:12px;background:var(--mud-palette-surface);border:1px solid var(--mud-palette-divider);border-radius:14px;box-shadow:0 8px 24px #0002");
        __builder.OpenElement(5, "label");
        __builder.OpenElement(6, "input");
        __builder.AddAttribute(7, "type", "checkbox");
        __builder.AddAttribute(8, "checked", Value.CategoryImages);
        // The with expression copies Value and changes only CategoryImages; the cast relies on the
        // checkbox change event carrying a bool.
        __builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => Change(Value with { CategoryImages = (bool)e.Value! })));
        __builder.CloseElement();
        __builder.AddContent(10, " Category images");
        __builder.CloseElement();
        __builder.AddMarkupContent(11, "\r\n        ");
        __builder.OpenElement(12, "label");
        __builder.OpenElement(13, "input");
        __builder.AddAttribute(14, "type", "checkbox");
        __builder.AddAttribute(15, "checked", Value.ProductImages);
        __builder.AddAttribute(16, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => Change(Value with { ProductImages = (bool)e.Value! })));
        __builder.CloseElement();
        __builder.AddContent(17, " Product images");
        __builder.CloseElement();
        __builder.AddMarkupContent(18, "\r\n        ");
        __builder.OpenElement(19, "label");
        __builder.OpenElement(20, "input");
        __builder.AddAttribute(21, "type", "checkbox");
        __builder.AddAttribute(22, "checked", Value.Initials);
        __builder.AddAttribute(23, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => Change(Value with { Initials = (bool)e.Value! })));
        __builder.CloseElement();
        __builder.AddContent(24, " Category initials");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    protected override async Task OnParametersSetAsync()
    {
        AuthUserDto? user = await Auth.GetCurrentUserAsync();
        // Example: tenant 7, user type Staff, user 12, outlet 3 gives
        // "galdano.catalogue-display:7:Staff:12:3", so each user and outlet keeps separate
        // choices.
        string key = $"galdano.catalogue-display:{user?.ClientTenantId}:{user?.UserType}:{user?.UserId}:{OutletId}";
        // With no current user the three user segments are empty, but the outlet id still keeps
        // keys apart.
        if (_key != key) { _key = key; _load = true; }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Loading waits until after render because localStorage is reached through JS interop,
        // which cannot be used before the component has rendered.
        if (!_load || _key is null) return;
        _load = false;
        try
        {
            string? value = await JS.InvokeAsync<string?>("localStorage.getItem", _key);
            // A missing entry and JSON that deserializes to null both fall back to default
            // options, so the parent always receives a value.
            await ValueChanged.InvokeAsync(value is null ? new() : JsonSerializer.Deserialize<CatalogueDisplayOptions>(value) ?? new());
        }
        catch (Exception ex) when (ex is JSException or InvalidOperationException or JsonException)
        {
            // A restricted UI runtime still shows the useful defaults; loading preferences should not block checkout.
        }
    }

    private async Task Change(CatalogueDisplayOptions next)
    {
        // The parent is updated before storage is written, so the screen reflects the choice even
        // when the write fails.
        await ValueChanged.InvokeAsync(next);
        try { await JS.InvokeVoidAsync("localStorage.setItem", _key, JsonSerializer.Serialize(next)); }
        catch (JSException) { /* The setting still applies to this screen if persistence is unavailable. */ }
    }
}
