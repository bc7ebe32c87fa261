/*
 * Carries one approval audit entry: its outlet, action code, reason and creation time.
 */
namespace POS.Shared.Dtos;

public class ApprovalAuditLogDto
{
    public int Id { get; set; }
    public int OutletId { get; set; }
    public string ActionCode { get; set; } = string.Empty;
    public string Reason { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
}
