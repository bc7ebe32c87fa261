using System;
using System.Collections.Generic;

namespace POS.Shared.Dtos;

public class JobsheetStatusUpdateDto : IJobsheetCommand
{
    public int JobsheetId { get; set; }
    /// <summary>
    /// A fresh identity is drawn per instance, so a retried send must reuse the same object or the
    /// copy counts as a new operation.
    /// </summary>
    public Guid OperationId { get; set; } = Guid.NewGuid();
    public string Status { get; set; } = "Received";
    public string Comment { get; set; } = "";
    public DateTime? ExpectedDeliveryAt { get; set; }
    public string ObservedFaults { get; set; } = "";
}

public class JobsheetRepairItemAddDto : IJobsheetCommand
{
    public int JobsheetId { get; set; }
    public Guid OperationId { get; set; } = Guid.NewGuid();
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public decimal UnitPrice { get; set; }
    public int Quantity { get; set; } = 1;
}

public class JobsheetRepairFinalizeDto : IJobsheetCommand
{
    public int JobsheetId { get; set; }
    public Guid OperationId { get; set; } = Guid.NewGuid();
    public string Status { get; set; } = "Ready for Delivery";
    public string Comment { get; set; } = "";
    /// <summary>
    /// Each item carries its own JobsheetId and OperationId, set independently of the parent's.
    /// </summary>
    public List<JobsheetRepairItemAddDto> Items { get; set; } = new();
}

/// <summary>
/// Money breakdown recorded when a repaired device is handed back to the customer.
/// </summary>
public class JobsheetDeliveryDto
{
    public int Id { get; set; }
    public int JobsheetId { get; set; }
    public decimal RepairAmount { get; set; }
    public decimal PartsAmount { get; set; }
    public decimal AdvanceAdjusted { get; set; }
    public decimal CashAmount { get; set; }
    public decimal OnlineAmount { get; set; }
    public decimal ReturnAmount { get; set; }
    public decimal BargainAmount { get; set; }
    public decimal BalanceAmount { get; set; }
    public bool IsOutstanding { get; set; }
    public DateTime DeliveredAt { get; set; }
    public string Comment { get; set; } = "";
    public string DeliveredBy { get; set; } = "";
}

/// <summary>
/// Only the amounts the customer settles are sent; the repair and parts totals are not part of the
/// request.
/// </summary>
public class JobsheetDeliveryRequestDto : IJobsheetCommand
{
    public int JobsheetId { get; set; }
    public Guid OperationId { get; set; } = Guid.NewGuid();
    public decimal CashAmount { get; set; }
    public decimal OnlineAmount { get; set; }
    public decimal ReturnAmount { get; set; }
    public decimal BargainAmount { get; set; }
    public bool IsOutstanding { get; set; }
    public bool IsBargain { get; set; }
    public string Comment { get; set; } = "";
}

public class JobsheetReceivablePaymentDto
{
    public int JobsheetId { get; set; }
    /// <summary>
    /// A new identity per instance; resend the same object when retrying one payment.
    /// </summary>
    public Guid OperationId { get; set; } = Guid.NewGuid();
    public decimal Amount { get; set; }
    public string Method { get; set; } = "Cash";
    public string ReferenceNumber { get; set; } = "";
}

/// <summary>
/// Numbering settings for job sheet identifiers, kept per outlet.
/// </summary>
public class JobsheetSeriesSettingsDto
{
    public int Id { get; set; }
    public int ClientTenantId { get; set; }
    public int OutletId { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public string Prefix { get; set; } = "JOB";
    public string DateToken { get; set; } = string.Empty;
    public int NextNumber { get; set; } = 1;
    /// <summary>
    /// Minimum digit count for the running number.
    /// </summary>
    public int NumberPadding { get; set; } = 4;
    public bool IsActive { get; set; } = true;
}
