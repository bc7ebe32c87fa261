/*
 * Keeps pending billing commands on disk until RemoveAsync clears them, with one hashed
 * subdirectory per scope and one JSON file per command, named by the command ID. SaveAsync writes
 * a file once and afterwards accepts only identical resaves. ReadAsync returns the oldest saved
 * command. A single semaphore serializes these operations within one instance, and storage errors
 * are rethrown as InvalidOperationException with a user-facing message.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace POS.Shared.Services;

public sealed class FileBillingCommandStore : IBillingCommandStore
{
    private readonly string root;
    private readonly Action<string>? syncDirectory;
    private readonly SemaphoreSlim gate = new(1, 1);
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    public FileBillingCommandStore(string rootDirectory, Action<string>? syncDirectory = null)
    {
        this.syncDirectory = syncDirectory;
        root = Path.GetFullPath(rootDirectory);
    }
    private string DirectoryFor(string scope)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(scope);
        // Hashing the scope gives a fixed 64-character uppercase hex folder name whatever
        // characters the scope holds. A null or whitespace scope throws ArgumentException, which
        // the callers' catch filters let through.
        return Path.Combine(root, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(scope))));
    }
    public async Task<PendingBillingCommand?> ReadAsync(string scope)
    {
        await gate.WaitAsync();
        try
        {
            var directory = DirectoryFor(scope);
            if (!Directory.Exists(directory)) return null;
            var commands = new List<PendingBillingCommand>();
            foreach (var file in Directory.EnumerateFiles(directory, "*.json"))
            {
                var command = JsonSerializer.Deserialize<PendingBillingCommand>(await File.ReadAllTextAsync(file), Json)
                    ?? throw new InvalidOperationException("A saved billing request is empty. Retain device data and contact support.");
                // The file name must match the ID in 32-digit N format, so a renamed or malformed
                // file fails the whole read instead of being skipped.
                if (!Valid(command) || Path.GetFileNameWithoutExtension(file) != command.Id.ToString("N")) throw new InvalidOperationException("A saved billing request is invalid. Retain device data and contact support.");
                commands.Add(command);
            }
            // The oldest SavedAt wins, and the ID breaks ties so equal timestamps still give a
            // stable order. A directory with no JSON files yields null.
            return commands.OrderBy(command => command.SavedAt).ThenBy(command => command.Id).FirstOrDefault();
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or JsonException)
        { throw new InvalidOperationException("Native billing recovery cannot be read. Retain app data and restore storage access before billing.", exception); }
        finally { gate.Release(); }
    }
    public async Task SaveAsync(string scope, PendingBillingCommand command)
    {
        if (!Valid(command)) throw new InvalidOperationException("A billing request must have a stable ID and exactly one operation.");
        await gate.WaitAsync(); string? temporary = null;
        try
        {
            var directory = DirectoryFor(scope); Directory.CreateDirectory(directory);
            syncDirectory?.Invoke(root); syncDirectory?.Invoke(Path.GetDirectoryName(root)!);
            var path = Path.Combine(directory, command.Id.ToString("N") + ".json");
            var body = JsonSerializer.SerializeToUtf8Bytes(command, Json);
            if (File.Exists(path))
            {
                // A resave of the same command is allowed only if its bytes are identical. An
                // identical resave just resyncs the directory and returns.
                if (!(await File.ReadAllBytesAsync(path)).AsSpan().SequenceEqual(body)) throw new InvalidOperationException("The saved billing command cannot be overwritten with different contents. Recover the original request.");
                syncDirectory?.Invoke(directory); return;
            }
            // The data is written under a .tmp name, flushed to disk and then moved. A
            // half-written .json file therefore never exists, and ReadAsync's *.json filter
            // ignores leftover temp files.
            temporary = Path.Combine(directory, Guid.NewGuid().ToString("N") + ".tmp");
            await using (var file = new FileStream(temporary, FileMode.CreateNew, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough | FileOptions.Asynchronous))
            { await file.WriteAsync(body); await file.FlushAsync(); file.Flush(true); }
            File.Move(temporary, path); syncDirectory?.Invoke(directory);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        { throw new InvalidOperationException("Native billing recovery could not be saved. No new request should be sent until storage is available.", exception); }
        finally
        {
            // This removes the temp file only when the move did not happen. Delete errors are
            // ignored so that the original exception is the one that surfaces.
            if (temporary is not null && File.Exists(temporary))
                try { File.Delete(temporary); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            gate.Release();
        }
    }
    public async Task RemoveAsync(string scope, Guid commandId)
    {
        await gate.WaitAsync();
        // File.Delete does not throw for an absent file, and a missing scope directory is caught
        // below, so removing an unknown command does nothing.
        try { File.Delete(Path.Combine(DirectoryFor(scope), commandId.ToString("N") + ".json")); }
        catch (DirectoryNotFoundException) { }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException) { throw new InvalidOperationException("The confirmed request could not be cleared. Recover its result before another bill.", exception); }
        finally { gate.Release(); }
    }
    /// <summary>
    /// Requires a non-empty ID and exactly one of Invoice or Payment, whose CommandId must equal
    /// the ID. For example, Invoice set and Payment null gives true != false, which passes.
    /// </summary>
    private static bool Valid(PendingBillingCommand command)
        => command.Id != Guid.Empty && (command.Invoice is null) != (command.Payment is null) && (command.Invoice?.CommandId ?? command.Payment?.CommandId) == command.Id;
}
