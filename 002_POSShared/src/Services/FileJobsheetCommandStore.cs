/*
 * Keeps pending jobsheet commands on disk, one hashed directory per scope and one JSON file per
 * command ID. It uses the same semaphore, temp-file write and error wrapping as the billing store,
 * and ReadAsync likewise returns the oldest command. It differs in validation, which ties the ID
 * to an OperationId inside the raw request, and in resaves. An existing file is kept, not
 * rewritten, when JobsheetsApiClient.SameCommand matches and the authority rules allow it.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace POS.Shared.Services;

public sealed class FileJobsheetCommandStore : IJobsheetCommandStore
{
    private readonly string root;
    private readonly Action<string>? syncDirectory;
    private readonly SemaphoreSlim gate = new(1, 1);
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    public FileJobsheetCommandStore(string rootDirectory, Action<string>? syncDirectory = null)
    {
        this.syncDirectory = syncDirectory;
        root = Path.GetFullPath(rootDirectory);
    }

    private string DirectoryFor(string scope)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(scope);
        return Path.Combine(root, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(scope))));
    }

    public async Task<PendingJobsheetCommand?> ReadAsync(string scope)
    {
        await gate.WaitAsync();
        try
        {
            var directory = DirectoryFor(scope);
            if (!Directory.Exists(directory)) return null;
            var commands = new List<PendingJobsheetCommand>();
            foreach (var file in Directory.EnumerateFiles(directory, "*.json"))
            {
                var command = JsonSerializer.Deserialize<PendingJobsheetCommand>(await File.ReadAllTextAsync(file), Json)
                    ?? throw new InvalidOperationException("A saved jobsheet request is empty. Retain device data and contact support.");
                // A request that fails Valid, or a file name that does not match the ID, stops the
                // whole read instead of skipping that file.
                if (!Valid(command) || Path.GetFileNameWithoutExtension(file) != command.Id.ToString("N"))
                    throw new InvalidOperationException("A saved jobsheet request is invalid. Retain device data and contact support.");
                commands.Add(command);
            }
            return commands.OrderBy(command => command.SavedAt).ThenBy(command => command.Id).FirstOrDefault();
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or JsonException)
        { throw new InvalidOperationException("Native jobsheet recovery cannot be read. Retain app data and restore storage access before jobsheet.", exception); }
        finally { gate.Release(); }
    }

    public async Task SaveAsync(string scope, PendingJobsheetCommand command)
    {
        // Validation runs before the gate is taken, so invalid input fails without touching the
        // disk.
        if (!Valid(command)) throw new InvalidOperationException("A jobsheet request must have a stable ID and exactly one operation.");
        await gate.WaitAsync();
        string? temporary = null;
        try
        {
            var directory = DirectoryFor(scope);
            Directory.CreateDirectory(directory);
            syncDirectory?.Invoke(root);
            syncDirectory?.Invoke(Path.GetDirectoryName(root)!);
            var path = Path.Combine(directory, command.Id.ToString("N") + ".json");
            var body = JsonSerializer.SerializeToUtf8Bytes(command, Json);
            if (File.Exists(path))
            {
                // The existing file is compared field by field, not byte by byte as in the billing
                // store.
                var existing = JsonSerializer.Deserialize<PendingJobsheetCommand>(await File.ReadAllBytesAsync(path), Json);
                var sameAuthority = existing is not null
                                    && string.Equals(existing.Authority.TrimEnd('/'), command.Authority.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
                var sameKey = existing is not null
                              && string.Equals(existing.AuthorityKey, command.AuthorityKey, StringComparison.OrdinalIgnoreCase);
                // This lets keys differ under the same authority when both start with cloud:, for
                // example cloud:x and cloud:y.
                var crossHostCloud = sameAuthority
                                     && existing!.AuthorityKey.StartsWith("cloud:", StringComparison.OrdinalIgnoreCase)
                                     && command.AuthorityKey.StartsWith("cloud:", StringComparison.OrdinalIgnoreCase);
                // The resave passes only when ID, SavedAt and SameCommand all agree and one of two
                // cases holds. Either the authority matches and the keys are equal or both cloud,
                // or the authority differs but the keys are equal and not blank. Any other case
                // throws.
                if (existing is null || existing.Id != command.Id || existing.SavedAt != command.SavedAt ||
                    !JobsheetsApiClient.SameCommand(existing, command)
                    || (!sameAuthority && (string.IsNullOrWhiteSpace(existing.AuthorityKey) || !sameKey))
                    || (!sameKey && !crossHostCloud))
                    throw new InvalidOperationException("The saved jobsheet command cannot be overwritten with different contents. Recover the original request.");
                // An accepted resave leaves the existing file untouched, and the new body is never
                // written.
                syncDirectory?.Invoke(directory);
                return;
            }
            // Writing to a temp file, flushing to disk and then moving it means no partial .json
            // file is ever read.
            temporary = Path.Combine(directory, Guid.NewGuid().ToString("N") + ".tmp");
            await using (var file = new FileStream(temporary, FileMode.CreateNew, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough | FileOptions.Asynchronous))
            { await file.WriteAsync(body); await file.FlushAsync(); file.Flush(true); }
            File.Move(temporary, path);
            syncDirectory?.Invoke(directory);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        { throw new InvalidOperationException("Native jobsheet recovery could not be saved. No new request should be sent until storage is available.", exception); }
        finally
        {
            // This cleans up a temp file left by a failed write. Delete errors are swallowed so
            // that the original error is not masked.
            if (temporary is not null && File.Exists(temporary))
                try { File.Delete(temporary); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            gate.Release();
        }
    }

    public async Task RemoveAsync(string scope, Guid commandId)
    {
        await gate.WaitAsync();
        // File.Delete ignores a missing file and a missing directory is caught, so clearing the
        // same command twice is harmless.
        try { File.Delete(Path.Combine(DirectoryFor(scope), commandId.ToString("N") + ".json")); }
        catch (DirectoryNotFoundException) { }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        { throw new InvalidOperationException("The confirmed request could not be cleared. Recover its result before another jobsheet.", exception); }
        finally { gate.Release(); }
    }

    /// <summary>
    /// The Request must be a JSON object with an OperationId property, and the lookup is
    /// case-sensitive. That property must be a string that parses as a GUID equal to the ID, so a
    /// request with no such property is invalid.
    /// </summary>
    private static bool Valid(PendingJobsheetCommand command)
        => command.Id != Guid.Empty && command.Request.ValueKind == JsonValueKind.Object && command.Request.TryGetProperty("OperationId", out var value) && value.ValueKind == JsonValueKind.String && value.TryGetGuid(out var id) && id == command.Id;
}
