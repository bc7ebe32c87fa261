/*
 * An audit row for a cash action on a shift. It records the system amount, the override amount,
 * their difference and a reason, along with the acting user or staff user, their name and role
 * code.
 */
namespace POS.Shared.Entities;

public class ShiftCashAuditLog
{
    /// <summary>
    /// A long key, unlike the int keys of the other entities here.
    /// </summary>
    public long Id { get; set; }
    public int? ClientTenantId { get; set; }
    public int OutletId { get; set; }
    public int ShiftSessionId { get; set; }
    public string ShiftNumber { get; set; } = string.Empty;
    public string ActionCode { get; set; } = string.Empty;
    public decimal SystemAmount { get; set; }
    public decimal OverrideAmount { get; set; }
    public decimal Difference { get; set; }
    public string Reason { get; set; } = string.Empty;
    public int? ActorUserId { get; set; }
    public int? ActorStaffUserId { get; set; }
    public string ActorName { get; set; } = string.Empty;
    public string ActorRoleCode { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
}
