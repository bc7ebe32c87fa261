/*
 * Describes where a browser reaches an outlet: the tenant and outlet ids, a hub id, a display name
 * and a base URL.
 */
namespace POS.Shared.Dtos;

public sealed class OutletBrowserTargetDto
{
    public int ClientTenantId { get; set; }
    public int OutletId { get; set; }
    public string HubId { get; set; } = "";
    public string OutletName { get; set; } = "";
    public string BrowserBaseUrl { get; set; } = "";
}
