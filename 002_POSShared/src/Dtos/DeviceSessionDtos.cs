/*
 * Describes a device session, keyed by a long Id, with device identity, platform, app version and
 * last-seen time, plus a reason text sent when revoking one.
 */
namespace POS.Shared.Dtos;

public class DeviceSessionDto
{
    public long Id { get; set; }
    public string DeviceId { get; set; } = string.Empty;
    public string DeviceName { get; set; } = string.Empty;
    public string Platform { get; set; } = string.Empty;
    public string AppVersion { get; set; } = string.Empty;
    public DateTime LastSeenAt { get; set; }
}

public class RevokeDeviceSessionRequestDto
{
    public string Reason { get; set; } = string.Empty;
}
