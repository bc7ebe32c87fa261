using System.Text.Json;

namespace POS.Shared.Services;

/// <summary>
/// A saved inventory request; Path names the operation ("dispatch", "receive", ...).
/// </summary>
public class PendingInventoryCommand
{
    public Guid Id { get; set; }
    public string Method { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public JsonElement Request { get; set; }
    public DateTime SavedAt { get; set; } = DateTime.UtcNow;
}
