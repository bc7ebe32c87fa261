namespace POS.Shared.Services;

/// <summary>
/// A saved billing request: exactly one of Invoice or Payment is set, and its CommandId equals
/// Id. InvoiceId is the invoice a Payment is collected on.
/// </summary>
public class PendingBillingCommand
{
    public Guid Id { get; set; }
    public int InvoiceId { get; set; }
    public POS.Shared.Dtos.CreateInvoiceDto? Invoice { get; set; }
    public POS.Shared.Dtos.CollectInvoicePaymentDto? Payment { get; set; }
    public string Authority { get; set; } = string.Empty;
    public DateTime SavedAt { get; set; } = DateTime.UtcNow;
}
