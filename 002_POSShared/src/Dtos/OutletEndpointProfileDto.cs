/*
 * Describes how a client reaches its outlet: the cloud and local API addresses with their health
 * flags, the selected Mode, the Hub and its role, pairing, replica and local-only flags, and the
 * authority epoch with emergency and transition flags.
 */
namespace POS.Shared.Dtos;

public class OutletEndpointProfileDto
{
    // Cloud by default: an empty mode would route requests to a Hub that was never selected.
    public string Mode { get; set; } = OutletHubModes.Cloud;
    public string CloudApiBaseUrl { get; set; } = string.Empty;
    public bool CloudApiHealthy { get; set; }
    public string LocalApiBaseUrl { get; set; } = string.Empty;
    public bool LocalApiHealthy { get; set; }
    public bool LocalOperationsReady { get; set; }
    public int? OutletId { get; set; }
    public string HubId { get; set; } = string.Empty;
    public string HubRole { get; set; } = string.Empty;
    public bool IsDevicePaired { get; set; }
    public bool IsReadOnlyReplica { get; set; }
    public bool IsPermanentLocalOnly { get; set; }
    public long AuthorityEpoch { get; set; }
    public bool EmergencyCloudActive { get; set; }
    public bool AuthorityTransitionActive { get; set; }
}
