/*
 * An outlet with a code, name, city and active flag; its tenant is optional.
 */
namespace POS.Shared.Entities;

public class Outlet
{
    public int Id { get; set; }
    public int? ClientTenantId { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public bool IsActive { get; set; }
}
