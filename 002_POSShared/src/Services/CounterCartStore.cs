/*
 * One JSON file per scope holds a cart draft under a root directory. A single semaphore serialises
 * reads, saves and clears made through the same store instance. Saves write a temporary file,
 * force it to disk and then move it over the target. A later read therefore finds either the
 * previous whole draft or the new one. Reads refuse a draft that fails its consistency checks
 * instead of returning it.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace POS.Shared.Services;

/// <summary>Exactly one retained cart is stored per scope.</summary>
public sealed class CounterCartStore(string rootDirectory, Action<string>? syncDirectory = null)
{
    public async Task<CounterCartDraft?> ReadAsync(string scope)
    {
        await gate.WaitAsync();
        try
        {
            string path = PathFor(scope);
            if (!File.Exists(path)) return null;
            var body = await File.ReadAllTextAsync(path);
            // Web serializer defaults are used, so property names are camel-cased and matched
            // case-insensitively.
            var draft = JsonSerializer.Deserialize<CounterCartDraft>(body, Json)
                ?? throw new InvalidOperationException("Saved cart is empty. Retain app data and contact support.");
            // A draft loads only with a non-empty Id, a positive outlet, lines that all have
            // positive quantity and match its outlet, and any pending submission tied to this
            // draft by CommandId and outlet; anything else throws rather than returning null.
            if (draft.Id != Guid.Empty && draft.OutletId > 0
                && draft.Lines.All(x => x.Quantity > 0 && x.Product.OutletId == draft.OutletId)
                && (draft.Submission is null
                    || draft.Submission.CommandId == draft.Id && draft.Submission.OutletId == draft.OutletId))
                return draft;
            throw new InvalidOperationException("Saved cart is invalid. Retain app data and contact support.");
        }
        finally
        {
            gate.Release();
        }
    }

    public async Task SaveAsync(string scope, CounterCartDraft draft)
    {
        await gate.WaitAsync();
        string temp = "";
        try
        {
            Directory.CreateDirectory(root);
            temp = Path.Combine(root, Guid.NewGuid().ToString("N") + ".tmp");
            await using (var file = new FileStream(temp, FileMode.CreateNew, FileAccess.Write,
                FileShare.None, 4096, FileOptions.WriteThrough | FileOptions.Asynchronous))
            {
                // FlushAsync empties the stream buffer and Flush(true) asks the OS to commit it to
                // disk before the rename, so the moved file is complete.
                await JsonSerializer.SerializeAsync(file, draft, Json);
                await file.FlushAsync();
                file.Flush(true);
            }
            File.Move(temp, PathFor(scope), overwrite: true);
            // The optional callback lets the host persist the directory entries for the rename,
            // first in root and then in its parent.
            syncDirectory?.Invoke(root);
            syncDirectory?.Invoke(Path.GetDirectoryName(root)!);
        }
        finally
        {
            gate.Release();
        }
    }

    public async Task ClearAsync(string scope)
    {
        await gate.WaitAsync();
        try
        {
            // File.Delete does nothing when the file is absent, so clearing an unsaved scope
            // succeeds.
            File.Delete(PathFor(scope));
        }
        finally
        {
            gate.Release();
        }
    }

    string PathFor(string scope)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(scope);
        // The scope is SHA-256 hashed into 64 hex characters, so any non-blank scope text yields a
        // fixed-length file name without path separators.
        return Path.Combine(root, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(scope))))
            + ".json";
    }
    static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    private readonly SemaphoreSlim gate = new(1, 1);
    private readonly string root = Path.GetFullPath(rootDirectory);
}
