/*
 * Shapes for outlet Hubs: status and discovery views, a pairing session with the device pair
 * request and result, Hub pairing to an outlet, data mode changes, fleet health and per-Hub
 * diagnostics, backups, sync control, promotion, and the authority state with its cloud takeover
 * and restore requests. The takeover and restore requests both carry ExpectedAuthorityEpoch, which
 * has the same long type as the AuthorityEpoch reported by the status and state types.
 */
namespace POS.Shared.Dtos;

public class OutletHubStatusDto
{
    public string HubId { get; set; } = string.Empty;
    public int? OutletId { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public string Mode { get; set; } = string.Empty;
    public string HubRole { get; set; } = string.Empty;
    public string LocalApiBaseUrl { get; set; } = string.Empty;
    public bool LocalOperationsReady { get; set; }
    public long AuthorityEpoch { get; set; }
    public DateTime? LastSyncAtUtc { get; set; }
}

public class OutletHubDiscoveryDto
{
    public string HubId { get; set; } = string.Empty;
    public int? OutletId { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public string LocalApiBaseUrl { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
}

public class OutletHubPairingSessionDto
{
    public string HubId { get; set; } = string.Empty;
    public string LocalApiBaseUrl { get; set; } = string.Empty;
    public string SessionId { get; set; } = string.Empty;
    public string PairingCode { get; set; } = string.Empty;
    public string AppCode { get; set; } = string.Empty;
    public DateTime ExpiresAtUtc { get; set; }
}

public class OutletHubDevicePairRequestDto
{
    public string SessionId { get; set; } = string.Empty;
    /// <summary>
    /// SessionId, PairingCode and AppCode have the same names and types as in
    /// OutletHubPairingSessionDto, so a device can send back the values a session provided.
    /// </summary>
    public string PairingCode { get; set; } = string.Empty;
    public string DeviceId { get; set; } = string.Empty;
    public string DeviceName { get; set; } = string.Empty;
    public string AppCode { get; set; } = string.Empty;
}

public class OutletHubDevicePairResultDto
{
    public string HubId { get; set; } = string.Empty;
    /// <summary>
    /// A plain int here but nullable in the status and discovery types, so a pair result has no
    /// null case; an unset value reads 0.
    /// </summary>
    public int OutletId { get; set; }
}

public class OutletHubPairRequestDto
{
    public int OutletId { get; set; }
    public string PairingCode { get; set; } = string.Empty;
    public string HubRole { get; set; } = string.Empty;
}

public class OutletDataModeChangeRequestDto
{
    public string Mode { get; set; } = string.Empty;
    public string Reason { get; set; } = string.Empty;
}

public class OutletHubFleetHealthDto
{
    public DateTime GeneratedAtUtc { get; set; }
    /// <summary>
    /// Counts are long, matching OutletHubDiagnosticsDto, so large backlogs do not overflow an int.
    /// </summary>
    public long PendingUploadCount { get; set; }
    public long FailedOperationCount { get; set; }
}

public class OutletHubBackupItemDto
{
    public string FileName { get; set; } = string.Empty;
    public long SizeBytes { get; set; }
    public DateTime CreatedAtUtc { get; set; }
}

public class OutletHubBackupResultDto
{
    public string FileName { get; set; } = string.Empty;
    public long SizeBytes { get; set; }
    public DateTime CreatedAtUtc { get; set; }
    /// <summary>
    /// Unlike OutletHubBackupItemDto, a backup result adds IsValid and Message beside the file
    /// fields.
    /// </summary>
    public bool IsValid { get; set; }
    public string Message { get; set; } = string.Empty;
}

public class ManagedOutletHubDto
{
    public int Id { get; set; }
    public string HubId { get; set; } = string.Empty;
    public int OutletId { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public string HubRole { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public bool IsOnline { get; set; }
    public bool AutoSyncEnabled { get; set; }
    public DateTime? LastSeenAtUtc { get; set; }
}

public class OutletHubDiagnosticsDto
{
    public int Id { get; set; }
    public string HubId { get; set; } = string.Empty;
    public long PendingUploadCount { get; set; }
    public long FailedOperationCount { get; set; }
    public DateTime? LastSyncAtUtc { get; set; }
    public string LastError { get; set; } = string.Empty;
}

public class OutletHubSyncControlRequestDto
{
    public bool AutoSyncEnabled { get; set; }
}

public class PromoteOutletHubRequestDto
{
    /// <summary>
    /// Both confirmations are plain bools defaulting to false, so a request that omits them carries
    /// false.
    /// </summary>
    public bool ConfirmNoActiveWorkOnPreviousPrimary { get; set; }
    public bool ConfirmOriginalWriterIsolated { get; set; }
}

/// <summary>
/// Mode holds one of the OutletAuthorityModes values.
/// </summary>
public class OutletAuthorityStateDto
{
    public int OutletId { get; set; }
    public string Mode { get; set; } = string.Empty;
    /// <summary>
    /// The takeover and restore requests carry ExpectedAuthorityEpoch of the same long type, so a
    /// state read at epoch 7, for example, can be answered with a request expecting 7.
    /// </summary>
    public long AuthorityEpoch { get; set; }
    public bool TransitionActive { get; set; }
}

public class EmergencyCloudTakeoverRequestDto
{
    /// <summary>
    /// Defaults to 0, so a request built without reading the current state carries 0.
    /// </summary>
    public long ExpectedAuthorityEpoch { get; set; }
    public bool ConfirmOriginalWriterIsolated { get; set; }
    public string Reason { get; set; } = string.Empty;
}

public class RestoreHubAuthorityRequestDto
{
    public long ExpectedAuthorityEpoch { get; set; }
    /// <summary>
    /// Names the target Hub by an int, not by the text HubId used in the status types.
    /// </summary>
    public int TargetHubRegistrationId { get; set; }
}
