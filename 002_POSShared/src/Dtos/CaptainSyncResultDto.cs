/*
 * The result of a captain sync: the outlet's id, code and name, its optional tenant, the sync code
 * and a server hint.
 */
namespace POS.Shared.Dtos;

public sealed class CaptainSyncResultDto
{
    public int OutletId { get; set; }
    public int? ClientTenantId { get; set; }
    public string OutletCode { get; set; } = string.Empty;
    public string SyncCode { get; set; } = string.Empty;
    public string OutletName { get; set; } = string.Empty;
    public string ServerHint { get; set; } = string.Empty;
}
