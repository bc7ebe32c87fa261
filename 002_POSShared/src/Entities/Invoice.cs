/*
 * An invoice at an outlet; its shift link is optional, both as an id and as a navigation.
 */
namespace POS.Shared.Entities;

public class Invoice
{
    public int Id { get; set; }
    public int OutletId { get; set; }
    public int? ShiftSessionId { get; set; }
    public string InvoiceNumber { get; set; } = string.Empty;
    public DateTime InvoiceDate { get; set; }
    public decimal TotalAmount { get; set; }

    public ShiftSession? ShiftSession { get; set; }
}
