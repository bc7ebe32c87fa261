/*
 * A custom order record keyed by a Guid rather than an int, with its outlet, two status strings
 * and its amounts.
 */
namespace POS.Shared.Entities;

public class CustomOrder
{
    public Guid Id { get; set; }
    public int OutletId { get; set; }
    public string OrderNumber { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public string ProofStatus { get; set; } = string.Empty;
    public decimal TotalAmount { get; set; }
    public decimal PaidAmount { get; set; }
}
