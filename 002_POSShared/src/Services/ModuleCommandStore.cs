/*
 * Persists at most one pending module command per scope as a JSON file named by a hash of the
 * scope. One semaphore serializes reads, saves and removals on an instance. A save writes a
 * write-through temporary file, then moves it over the target and flushes directories through the
 * optional callback. A different command for an occupied scope is refused until the stored one is
 * removed by its Id.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace POS.Shared.Services;

public sealed record PendingModuleCommand(Guid Id, int OutletId, string Authority, string Path, JsonElement Payload, string HubId = "");

public sealed class ModuleCommandStore
{
    private string directory;
    /// <summary>
    /// Invoked with directory paths after a replace or delete; when null, no directory flush
    /// happens.
    /// </summary>
    private Action<string>? flushDirectory;
    private readonly SemaphoreSlim gate = new(1, 1);

    public ModuleCommandStore(string directory, Action<string>? flushDirectory = null)
    {
        this.directory = directory;
        this.flushDirectory = flushDirectory;
    }

    /// <summary>
    /// Hashing keeps arbitrary scope text out of the file name and gives a fixed 64-character hex
    /// name.
    /// </summary>
    private string FileFor(string scope)
        => Path.Combine(directory, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(scope))) + ".json");

    public async Task<PendingModuleCommand?> ReadAsync(string scope)
    {
        await gate.WaitAsync();
        try
        {
            var path = FileFor(scope);
            if (!File.Exists(path)) return null;

            await using var file = File.OpenRead(path);
            return await JsonSerializer.DeserializeAsync<PendingModuleCommand>(file)
                   ?? throw new IOException("Recovery data is incomplete. Keep app data and contact support.");
        }
        finally { gate.Release(); }
    }

    public async Task SaveAsync(string scope, PendingModuleCommand command)
    {
        await gate.WaitAsync();
        try
        {
            if (command.Id == Guid.Empty || command.OutletId <= 0 || !Uri.TryCreate(command.Authority, UriKind.Absolute, out _))
                throw new InvalidOperationException("Invalid module recovery identity.");

            Directory.CreateDirectory(directory);
            var path = FileFor(scope);
            if (File.Exists(path))
            {
                var existing = JsonSerializer.Deserialize<PendingModuleCommand>(await File.ReadAllTextAsync(path));
                // Resaving an identical command is allowed, so a retry can rewrite it. Any
                // differing field blocks the save, including the raw payload JSON.
                if (existing is not null && (
                        existing.Id != command.Id || existing.Path != command.Path || existing.Authority != command.Authority ||
                        existing.HubId != command.HubId || existing.OutletId != command.OutletId ||
                        existing.Payload.GetRawText() != command.Payload.GetRawText()))
                    throw new InvalidOperationException("Recover the previous module request before submitting another.");
            }
            // A unique temporary name means a partial write leaves the existing file untouched.
            var temporary = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            await using (var file = new FileStream(temporary, FileMode.CreateNew, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
            {
                await JsonSerializer.SerializeAsync(file, command);
                await file.FlushAsync();
                // Flush(true) asks the operating system to push the data to disk before the move.
                file.Flush(true);
            }
            File.Move(temporary, path, true);
            flushDirectory?.Invoke(directory);
            // The parent of the store directory is flushed too, because CreateDirectory may have
            // just added an entry there.
            flushDirectory?.Invoke(Path.GetDirectoryName(directory)!);
        }
        finally { gate.Release(); }
    }

    public async Task RemoveAsync(string scope, Guid identity)
    {
        await gate.WaitAsync();
        try
        {
            var path = FileFor(scope);
            if (!File.Exists(path)) return;
            var stored = JsonSerializer.Deserialize<PendingModuleCommand>(await File.ReadAllTextAsync(path));
            // Removal succeeds only for the Id the caller holds; a null document or a different Id
            // throws instead of deleting.
            if (stored?.Id != identity) throw new InvalidOperationException("The saved module request changed.");
            File.Delete(path);
            flushDirectory?.Invoke(directory);
        }
        finally { gate.Release(); }
    }
}
