using System.Text.Json;

namespace POS.Shared.Services;

/// <summary>
/// A saved jobsheet request. Request is the serialized body, whose OperationId equals Id; Path is
/// relative to api/jobsheets (api/customer-links for estimates).
/// </summary>
public class PendingJobsheetCommand
{
    public Guid Id { get; set; }
    public string Method { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public JsonElement Request { get; set; }
    public string Authority { get; set; } = string.Empty;
    public string AuthorityKey { get; set; } = string.Empty;
    public DateTime SavedAt { get; set; } = DateTime.UtcNow;
}
