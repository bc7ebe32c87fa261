/*
 * Lets staff add compressed photos to a parent-owned attachment list, using a JavaScript module
 * that reads and compresses the files picked in the input element. Read loads the module once,
 * asks it to prepare up to the remaining slots, then pulls each result over in base64 chunks,
 * checks it, hashes it and appends it to Files. Changed tells the parent after each read and each
 * removal. A stage string records the step reached, so a failure is logged and reported by step.
 */
using System.Security.Cryptography;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using POS.Shared.Dtos;
using Microsoft.Extensions.Logging;

namespace POS.Shared.Components.Shared;
public partial class CustomOrderPhotoPicker : ComponentBase, IAsyncDisposable
{
    [Parameter] public List<CustomOrderAttachmentInput> Files { get; set; } = [];
    [Parameter] public EventCallback Changed { get; set; }
    [Parameter] public int MaxFiles { get; set; } = 4;
    [Parameter] public int MaxOriginalMb { get; set; } = 3;
    [Parameter] public string Kind { get; set; } = "Reference";
    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private ILogger<CustomOrderPhotoPicker> Logger { get; set; } = null!;
    /// <summary>
    /// _processing blocks overlapping reads, and _preview holds the photo shown enlarged until
    /// Escape clears it.
    /// </summary>
    private ElementReference _input; private IJSObjectReference? _module; private bool _processing; private string _error = ""; private CustomOrderAttachmentInput? _preview;

    private static string Source(CustomOrderAttachmentInput file) => "data:" + file.ContentType + ";base64," + file.ContentBase64;
    private async Task Remove(CustomOrderAttachmentInput file) { Files.Remove(file); await Changed.InvokeAsync(); }
    private void KeyDown(KeyboardEventArgs e) { if (e.Key == "Escape") _preview = null; }

    private async Task Read()
    {
        // A second call while a read is running returns at once, so repeated clicks cannot
        // interleave chunk transfers.
        if (_processing) return; _processing = true; _error = "";
        string stage = "loading the photo processor";
        try
        {
            _module ??= await JS.InvokeAsync<IJSObjectReference>("import", new object[] { "/_content/POS.Shared/js/custom-order-photos.js?v=3" });
            stage = "reading or compressing the photo";
            // Remaining slots never go below zero: MaxFiles 4 with 5 files already held passes 0.
            var batch = await _module.InvokeAsync<Batch>("prepare", _input, Math.Max(0, MaxFiles - Files.Count), MaxOriginalMb);
            _error = string.Join(" ", batch.Errors);
            foreach (var image in batch.Results)
            {
                stage = "transferring the compressed photo";
                if (image.Size is <= 0 or > 1048576) throw new InvalidOperationException("Invalid compressed size.");
                using var memory = new MemoryStream();
                const int chunk = 12 * 1024;
                // Each chunk's length is checked against what remains, so a 30000-byte photo must
                // arrive as 12288, 12288 and 5424 bytes.
                for (long offset = 0; offset < image.Size; offset += chunk)
                {
                    byte[] part = Convert.FromBase64String(await _module.InvokeAsync<string>("getChunk", _input, image.Index, offset));
                    if (part.Length != Math.Min(chunk, image.Size - offset)) throw new InvalidOperationException("Incomplete photo transfer.");
                    memory.Write(part);
                }
                var bytes = memory.ToArray();
                // The cap covers the files already held plus this one, so an over-limit photo is
                // skipped while later, smaller ones can still be added.
                if (Files.Sum(x => x.SizeBytes) + bytes.Length > 8 * 1024 * 1024) { _error = "Photos must total at most 8 MB after compression."; continue; }
                string hash = Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
                // A photo whose lowercase hex SHA-256 matches one already held is dropped without
                // a message.
                if (Files.Any(x => x.Sha256 == hash)) continue;
                Files.Add(new(Kind, "", image.Name, "image/jpeg", hash, bytes.LongLength, Convert.ToBase64String(bytes)));
            }
        }
        catch (Exception exception)
        { Logger.LogError(exception, "Photo upload failed during {Stage}", stage); _error = "There was a problem " + stage + ". Refresh this page and try again. If it continues, contact the outlet."; }
        finally { _processing = false; await Changed.InvokeAsync(); if (_module is not null) try { await _module.InvokeVoidAsync("release", _input); } catch (JSException) { } catch (JSDisconnectedException) { } }
    }

    /// <summary>
    /// A JSDisconnectedException while disposing the module is swallowed.
    /// </summary>
    public async ValueTask DisposeAsync() { if (_module is not null) try { await _module.DisposeAsync(); } catch (JSDisconnectedException) { } }

    /// <summary>
    /// Result of the module's prepare call: photos ready to transfer, and messages that are joined
    /// into _error.
    /// </summary>
    public sealed class Batch
    {
        public List<Photo> Results { get; set; } = [];
        public List<string> Errors { get; set; } = [];
    }
    public sealed class Photo
    {
        /// <summary>
        /// Compressed byte count, which bounds the chunk loop; Index is what getChunk uses to find
        /// the photo.
        /// </summary>
        public long Size { get; set; }
        public int Index { get; set; }
        public string Name { get; set; } = "";
    }
}
