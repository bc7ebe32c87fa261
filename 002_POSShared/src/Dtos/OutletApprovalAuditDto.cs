using System;

namespace POS.Shared.Dtos;

/// <summary>Approval audit payload with a sync identity.</summary>
public sealed class OutletApprovalAuditDto : ApprovalAuditLogDto
{
    /// <summary>
    /// Identity the record keeps across sync, alongside the fields inherited from the base audit
    /// payload.
    /// </summary>
    public Guid SyncId { get; set; }
    public int ClientTenantId { get; set; }
    public int? ApprovalRuleId { get; set; }
}
