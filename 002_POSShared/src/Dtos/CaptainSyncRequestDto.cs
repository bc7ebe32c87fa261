/*
 * A request body carrying a sync code, plus an optional device name and server hint.
 */
namespace POS.Shared.Dtos;

public sealed class CaptainSyncRequestDto
{
    public string SyncCode { get; set; } = string.Empty;
    public string? DeviceName { get; set; }
    public string? ServerHint { get; set; }
}
