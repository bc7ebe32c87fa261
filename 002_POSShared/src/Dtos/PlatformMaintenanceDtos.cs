/*
 * Carries a maintenance window in two shapes. PlatformMaintenanceUpdateDto holds only the settings
 * a caller sends. PlatformMaintenanceStatusDto repeats those settings and adds state the update
 * lacks: active and warning flags, the warning start, countdowns in seconds, and whether clients
 * should be notified.
 */
using System;

namespace POS.Shared.Dtos;

/// <summary>
/// Public, tenantless maintenance state published by the platform owner.
/// </summary>
public sealed class PlatformMaintenanceStatusDto
{
    public bool IsEnabled { get; set; }
    public bool IsScheduled { get; set; }
    public bool IsActive { get; set; }
    public bool IsWarningActive { get; set; }
    public DateTime? StartsAtUtc { get; set; }
    public DateTime? EndsAtUtc { get; set; }
    public DateTime? WarningStartsAtUtc { get; set; }
    public bool NotifyImmediately { get; set; }
    /// <summary>
    /// Both DTOs default to 60 minutes of advance notice and the IANA zone Asia/Kolkata, while the
    /// times themselves are held as UTC.
    /// </summary>
    public int AdvanceNoticeMinutes { get; set; } = 60;
    public DateTime? UpdatedAtUtc { get; set; }

    public long SecondsUntilStart { get; set; }
    public long SecondsUntilEnd { get; set; }

    public bool ShouldNotify { get; set; }

    public string ScheduleTimeZone { get; set; } = "Asia/Kolkata";
    public string Message { get; set; } =
        "GaldaNo will be temporarily unavailable while scheduled maintenance is completed.";
}

public sealed class PlatformMaintenanceUpdateDto
{
    public bool IsEnabled { get; set; }
    public DateTime? StartsAtUtc { get; set; }
    public DateTime? EndsAtUtc { get; set; }
    public bool NotifyImmediately { get; set; }
    public int AdvanceNoticeMinutes { get; set; } = 60;
    public string ScheduleTimeZone { get; set; } = "Asia/Kolkata";
    /// <summary>
    /// Starts empty here, unlike the status DTO, which supplies default message text.
    /// </summary>
    public string Message { get; set; } = string.Empty;
}
