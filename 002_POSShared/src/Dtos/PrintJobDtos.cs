/*
 * Defines the messages around print jobs. A PrintJobRequestDto asks for a receipt or other
 * document to be printed. A PrintJobResultDto reports whether it was accepted, how it will run and
 * on which route, and a bridge names itself with PrintJobClaimRequestDto. Retention settings,
 * purge results and bridge status DTOs support cleanup of the queue and monitoring of each bridge.
 */
using System;
using System.Collections.Generic;

namespace POS.Shared.Dtos;

public class PrintJobRequestDto
{
    /// <summary>
    /// OutletId may be null on requests, retention settings and bridge status alike.
    /// </summary>
    public int? OutletId { get; set; }
    public string PrintType { get; set; } = "Receipt";
    public string Title { get; set; } = string.Empty;
    public string HtmlContent { get; set; } = string.Empty;
    public string TextContent { get; set; } = string.Empty;
    public string ReferenceNumber { get; set; } = string.Empty;
    public string TableCode { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
    public string ServiceMode { get; set; } = string.Empty;
    public string CounterName { get; set; } = string.Empty;
    /// <summary>
    /// Stable request key for retries.
    /// </summary>
    public string IdempotencyKey { get; set; } = string.Empty;
    /// <summary>
    /// For kitchen tickets, the category slips to print.
    /// </summary>
    public List<int> CategoryIds { get; set; } = [];
}

public class PrintJobResultDto
{
    public int PrintJobId { get; set; }
    public bool IsAccepted { get; set; }
    /// <summary>
    /// The defaults describe a queued job on an online bridge: mode PrintBridge, status Pending,
    /// one copy and no browser print needed.
    /// </summary>
    public string ExecutionMode { get; set; } = "PrintBridge";
    public bool IsBridgeOnline { get; set; } = true;
    public bool RequiresBrowserPrint { get; set; }
    public string Status { get; set; } = "Pending";
    public string Message { get; set; } = string.Empty;
    public string BridgeStatusMessage { get; set; } = string.Empty;
    public string DispatchTarget { get; set; } = string.Empty;
    /// <summary>
    /// Physical copy count.
    /// </summary>
    public int Copies { get; set; } = 1;
    public DateTime QueuedAt { get; set; }
    /// <summary>
    /// Null when the result carries no route overrides.
    /// </summary>
    public PrintRouteDto? Route { get; set; }
}

public class PrintJobClaimRequestDto
{
    public string BridgeName { get; set; } = string.Empty;
}

public class PrintJobPurgeResultDto
{
    public int Deleted { get; set; }
}

public class PrintJobRetentionSettingsDto
{
    public int Id { get; set; }
    public int? OutletId { get; set; }
    public string OutletName { get; set; } = string.Empty;
    /// <summary>
    /// New settings keep printed jobs 24 hours and failed jobs 7 days, cap the rows at 5000 and
    /// leave automatic cleanup on.
    /// </summary>
    public int PrintedRetentionHours { get; set; } = 24;
    public int FailedRetentionDays { get; set; } = 7;
    public int MaxRows { get; set; } = 5000;
    public bool AutoCleanupEnabled { get; set; } = true;
    public DateTime UpdatedAt { get; set; }
}

public class PrintBridgeStatusDto
{
    public int Id { get; set; }
    public int? OutletId { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public string BridgeName { get; set; } = string.Empty;
    public string MachineName { get; set; } = string.Empty;
    public string ApiBaseUrl { get; set; } = string.Empty;
    public string Mode { get; set; } = string.Empty;
    public List<string> LocalPrinters { get; set; } = [];
    public List<string> AllowedTargets { get; set; } = [];
    public string DefaultPrinterName { get; set; } = string.Empty;
    public int PollSeconds { get; set; }
    public string Status { get; set; } = string.Empty;
    public bool IsOnline { get; set; }
    public string AppVersion { get; set; } = string.Empty;
    public string LastError { get; set; } = string.Empty;
    public string CurrentTarget { get; set; } = string.Empty;
    public int? CurrentJobId { get; set; }
    public DateTime StartedAt { get; set; }
    public DateTime LastSeenAt { get; set; }
    public DateTime? StoppedAt { get; set; }
    /// <summary>
    /// Held as whole seconds in an int, next to the LastSeenAt timestamp.
    /// </summary>
    public int LastSeenAgeSeconds { get; set; }
    public string LoggedInUserName { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
}

/// <summary>
/// Per-route overrides of the receipt template; a null or blank value keeps the template's.
/// </summary>
public class PrintRouteDto
{
    /// <summary>
    /// The only override that is never null; it starts empty, which the summary above counts as
    /// keeping the template's value.
    /// </summary>
    public string PaperProfile { get; set; } = string.Empty;
    public string? PrintTemplate { get; set; }
    public int? FontScale { get; set; }
    public int? PrintDensity { get; set; }
    /// <summary>
    /// Width can be given in millimetres or in characters per line, and both are optional.
    /// </summary>
    public int? SafeWidthMm { get; set; }
    public int? LineWidthChars { get; set; }
}
