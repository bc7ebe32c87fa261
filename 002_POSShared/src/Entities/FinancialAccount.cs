/*
 * A coded account holding a stored Balance; tenant and outlet are both optional, and a new account
 * starts active.
 */
namespace POS.Shared.Entities;

public class FinancialAccount
{
    public int Id { get; set; }
    public int? ClientTenantId { get; set; }
    public int? OutletId { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public decimal Balance { get; set; }
    public bool IsActive { get; set; } = true;
}
