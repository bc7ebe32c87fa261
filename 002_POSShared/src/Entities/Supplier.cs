/*
 * A supplier with contact details and a GSTIN; the tenant is optional, and a new supplier starts
 * active.
 */
namespace POS.Shared.Entities;

public class Supplier
{
    public int Id { get; set; }
    public int? ClientTenantId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string PhoneNumber { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Gstin { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
}
