/*
 * A customer with contact details; ClientTenantId is nullable, so the tenant may be left unset.
 */
namespace POS.Shared.Entities;

public class Customer
{
    public int Id { get; set; }
    public int? ClientTenantId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string PhoneNumber { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
}
