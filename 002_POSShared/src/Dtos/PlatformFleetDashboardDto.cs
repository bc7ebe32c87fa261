/*
 * Describes a fleet dashboard in three levels. PlatformFleetDashboardDto holds fleet-wide counts
 * and a generation time. Each PlatformFleetTenantDto holds the same kinds of hub counts for one
 * client tenant, along with its subscription and app entitlements. Each PlatformFleetHubDto
 * describes one outlet hub's version, online state, last contact and backlog.
 */
using System;
using System.Collections.Generic;

namespace POS.Shared.Dtos;

public sealed class PlatformFleetDashboardDto
{
    public DateTime GeneratedAtUtc { get; set; }
    public int TenantCount { get; set; }
    public int ActiveTenantCount { get; set; }
    public int HubCount { get; set; }
    public int OnlineHubCount { get; set; }
    public int AttentionHubCount { get; set; }
    public int OutdatedHubCount { get; set; }
    /// <summary>
    /// Upload and failure counts are long here and on each hub, while the tenant and hub counts are
    /// int.
    /// </summary>
    public long PendingUploadCount { get; set; }
    public long FailedOperationCount { get; set; }
    public int RegisteredAppCount { get; set; }
    public int OnlineAppCount { get; set; }
    /// <summary>
    /// Held next to OutdatedHubCount, in the same string form as each hub's Version.
    /// </summary>
    public string CurrentHubVersion { get; set; } = string.Empty;
    public List<PlatformFleetTenantDto> Tenants { get; set; } = [];
}

public sealed class PlatformFleetTenantDto
{
    public int ClientTenantId { get; set; }
    public string ClientName { get; set; } = string.Empty;
    public string ClientCode { get; set; } = string.Empty;
    public bool IsActive { get; set; }
    public string BusinessProfileCode { get; set; } = string.Empty;
    public int OutletCount { get; set; }
    public int HubCount { get; set; }
    public int OnlineHubCount { get; set; }
    public int AttentionHubCount { get; set; }
    public int OutdatedHubCount { get; set; }
    public string SubscriptionStatus { get; set; } = string.Empty;
    public string SubscriptionPlanName { get; set; } = string.Empty;
    public List<PlatformFleetHubDto> Hubs { get; set; } = [];
    public List<SubscriptionAppEntitlementDto> AppEntitlements { get; set; } = [];
}

public sealed class PlatformFleetHubDto
{
    public string HubId { get; set; } = string.Empty;
    public int OutletId { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public bool IsOnline { get; set; }
    public DateTime? LastSeenAtUtc { get; set; }
    public long PendingUploadCount { get; set; }
    public long FailedOperationCount { get; set; }
}
