/*
 * Edits one catalogue photo. It previews the current photo and, once the server reports photo
 * support, offers a file picker and a Remove button. Each change goes either straight to the
 * server or, for an item with Id 0, back to the parent through ChangeChanged. Upload and Remove
 * share the _busy flag, so only one operation runs at a time, and both go through Save, which
 * raises errors as exceptions that they show in a snackbar. OnParametersSet resets the local hash
 * and bumps a generation counter whenever the item Id changes, which lets an upload that finishes
 * late be discarded.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components.Shared;

/// <summary>
/// Lets staff attach or remove one catalogue photo, saved at once for existing items or with a new item.
/// </summary>
public class CataloguePhotoEditor : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private CataloguePhotosApiClient Photos { get; set; } = default!;
    [Parameter] public string Kind { get; set; } = "products";
    [Parameter] public int Id { get; set; }
    [Parameter] public string? Hash { get; set; }
    [Parameter] public CataloguePhotoChangeDto? Change { get; set; }
    [Parameter] public EventCallback<CataloguePhotoChangeDto?> ChangeChanged { get; set; }

    /// <summary>
    /// Starts at -1 so that the first parameter set always differs from any Id and copies Hash in.
    /// </summary>
    private int _id = -1;
    /// <summary>
    /// Local copy of the photo hash, replaced by the hash the server returns after each save; this
    /// is the value passed to the preview and sent as ExpectedSha256.
    /// </summary>
    private string? _hash;
    private bool _busy;
    /// <summary>
    /// Incremented on each Id change; an upload captures it before reading the file and stops if it
    /// changed in the meantime.
    /// </summary>
    private int _generation;
    private bool _available;
    private string _availabilityMessage = "Checking photo support…";

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "style", "display:flex;align-items:center;gap:12px;flex-wrap:wrap;padding:12px;border:1px solid #e2ebe7;border-radius:14px");
        __builder.OpenComponent<CataloguePhoto>(2);
        __builder.AddComponentParameter(3, "Kind", Kind);
        __builder.AddComponentParameter(4, "Id", Id);
        __builder.AddComponentParameter(5, "Hash", _hash);
        __builder.AddComponentParameter(6, "Name", "Catalogue photo");
        __builder.AddComponentParameter(7, "Size", 56);
        __builder.AddComponentParameter(8, "ShowPlaceholder", true);
        __builder.CloseComponent();
        __builder.AddMarkupContent(9, "\r\n    ");
        __builder.OpenElement(10, "div");
        __builder.AddAttribute(11, "style", "display:grid;gap:6px");
        __builder.AddMarkupContent(12, "<strong>Catalogue photo</strong>");
        if (_available)
        {
            __builder.OpenElement(13, "label");
            __builder.AddAttribute(14, "style", "color:#0f766e;cursor:pointer");
            __builder.AddContent(15, "Choose photo ");
            __builder.OpenComponent<InputFile>(16);
            __builder.AddComponentParameter(17, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, Upload));
            __builder.AddComponentParameter(18, "accept", "image/jpeg,image/png,image/webp");
            __builder.AddComponentParameter(19, "disabled", _busy);
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(20, "small");
            __builder.AddContent(21, _availabilityMessage);
            __builder.CloseElement();
        }
        __builder.OpenElement(22, "small");
        __builder.AddMarkupContent(23, "JPG, PNG or WebP · up to 3 MB. Optimized for POS cards. ");
        __builder.AddContent(24, Id > 0 ? "Photo changes save immediately." : "Saved with this item.");
        __builder.CloseElement();
        if (_available)
        {
            // Remove is offered when a saved photo exists or when a pending change for a new item
            // holds uploaded content.
            if (_hash != null || Change?.ContentBase64 != null)
            {
                __builder.OpenComponent<MudButton>(25);
                __builder.AddComponentParameter(26, "Size", Size.Small);
                __builder.AddComponentParameter(27, "Disabled", _busy);
                __builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Remove));
                __builder.AddAttribute(29, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
                {
                    __builder2.AddContent(30, "Remove photo");
                }));
                __builder.CloseComponent();
            }
        }
        if (_busy)
        {
            __builder.OpenComponent<MudProgressLinear>(31);
            __builder.AddComponentParameter(32, "Indeterminate", true);
            __builder.AddComponentParameter(33, "Color", Color.Primary);
            __builder.CloseComponent();
        }
        __builder.CloseElement();
        __builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // If the support check throws, _available stays false and the exception message
            // replaces the checking text.
            _available = await Photos.IsSupportedAsync();
            _availabilityMessage = _available ? "" : "Shared photos require the catalogue server update.";
        }
        catch (Exception ex) { _availabilityMessage = ex.Message; }
    }

    protected override void OnParametersSet()
    {
        // Hash changes for the same Id are ignored, so after a save _hash keeps the value the
        // server returned.
        if (_id == Id) return;
        _generation++;
        _id = Id;
        _hash = Hash;
    }

    private async Task Upload(InputFileChangeEventArgs args)
    {
        if (_busy) return;
        _busy = true;
        int generation = _generation;
        try
        {
            using MemoryStream memory = new();
            // OpenReadStream throws once the file exceeds 3 MB (3 × 1024 × 1024 = 3,145,728
            // bytes), and the catch below reports it in the snackbar.
            await using Stream stream = args.File.OpenReadStream(3 * 1024 * 1024);
            await stream.CopyToAsync(memory);
            if (generation != _generation) return;
            // ExpectedSha256 carries the hash the editor last knew, and the file bytes are sent
            // Base64-encoded.
            await Save(new() { ExpectedSha256 = _hash, ContentBase64 = Convert.ToBase64String(memory.ToArray()) });
        }
        catch (Exception ex) { Snackbar.Add(ex.Message, Severity.Error); }
        finally { _busy = false; }
    }

    private async Task Remove()
    {
        if (_busy) return;
        _busy = true;
        try { await Save(new() { ExpectedSha256 = _hash, Remove = true }); }
        catch (Exception ex) { Snackbar.Add(ex.Message, Severity.Error); }
        finally { _busy = false; }
    }

    private async Task Save(CataloguePhotoChangeDto change)
    {
        // An item with Id 0 is not saved yet, so the change is kept in Change and handed to the
        // parent to send with the new item.
        if (Id == 0)
        {
            Change = change;
            await ChangeChanged.InvokeAsync(change);
            return;
        }
        ApiResult<string?> result = await Photos.SaveAsync(Kind, Id, change);
        // Throwing here lets Upload and Remove show the server's error message through their
        // shared catch.
        if (!result.IsSuccess) throw new InvalidOperationException(result.ErrorMessage);
        // The returned hash becomes the new local hash and is passed to the preview, which
        // refetches the photo because its key changed.
        _hash = result.Data;
        Snackbar.Add(change.Remove ? "Photo removed" : "Photo saved", Severity.Success);
    }
}
