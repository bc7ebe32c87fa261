/*
 * Defines the data shapes for the repair jobsheet workflow: intake and edit, status changes,
 * repair parts, finalizing, delivery with its payment split, and later receivable payments. It
 * also holds the read models that come back (single jobsheet, page, public status, full workflow)
 * and the per-outlet numbering, print template and fault-list settings. Each class marked
 * IJobsheetCommand carries an OperationId that gets a fresh Guid whenever an instance is
 * constructed. Status values are plain strings with defaults; no type here checks them against a
 * fixed list. None of these classes compute or check anything.
 */
using System;
using System.Collections.Generic;

namespace POS.Shared.Dtos;

public class JobsheetStatusUpdateDto : IJobsheetCommand
{
    public int JobsheetId { get; set; }
    /// <summary>
    /// Guid.NewGuid() runs once per construction, so two objects built from the same input get
    /// different ids unless the value is set or copied. A JSON deserializer that finds the field in
    /// the payload overwrites this default.
    /// </summary>
    public Guid OperationId { get; set; } = Guid.NewGuid();
    /// <summary>
    /// Free text defaulting to "Received"; no allowed set of values is enforced here.
    /// </summary>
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
    /// <summary>
    /// UnitPrice comes in with the request and Quantity defaults to 1; nothing in this type links
    /// the price to ProductId.
    /// </summary>
    public int Quantity { get; set; } = 1;
}

public class JobsheetRepairFinalizeDto : IJobsheetCommand
{
    public int JobsheetId { get; set; }
    public Guid OperationId { get; set; } = Guid.NewGuid();
    public string Status { get; set; } = "Ready for Delivery";
    public string Comment { get; set; } = "";
    /// <summary>
    /// Each nested item is a full add command, so it has its own JobsheetId and its own freshly
    /// generated OperationId, separate from the finalize's.
    /// </summary>
    public List<JobsheetRepairItemAddDto> Items { get; set; } = new();
}

/// <summary>
/// Read model of a recorded delivery. The amounts are stored figures, and no relation between them
/// such as a balance formula is worked out in this class.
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

public class JobsheetDeliveryRequestDto : IJobsheetCommand
{
    public int JobsheetId { get; set; }
    public Guid OperationId { get; set; } = Guid.NewGuid();
    public decimal CashAmount { get; set; }
    public decimal OnlineAmount { get; set; }
    public decimal ReturnAmount { get; set; }
    public decimal BargainAmount { get; set; }
    public bool IsOutstanding { get; set; }
    /// <summary>
    /// IsBargain and BargainAmount are set independently; this type does not tie one to the other.
    /// </summary>
    public bool IsBargain { get; set; }
    public string Comment { get; set; } = "";
}

public class JobsheetReceivablePaymentDto
{
    public int JobsheetId { get; set; }
    public Guid OperationId { get; set; } = Guid.NewGuid();
    public decimal Amount { get; set; }
    /// <summary>
    /// Defaults to "Cash" when the caller does not choose a method.
    /// </summary>
    public string Method { get; set; } = "Cash";
    public string ReferenceNumber { get; set; } = "";
}

public class JobsheetSeriesSettingsDto
{
    public int Id { get; set; }
    public int ClientTenantId { get; set; }
    public int OutletId { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public string Prefix { get; set; } = "JOB";
    public string DateToken { get; set; } = string.Empty;
    /// <summary>
    /// Numbering starts at NextNumber 1 with a padding width of 4, behind the default prefix "JOB"
    /// and an empty DateToken.
    /// </summary>
    public int NextNumber { get; set; } = 1;
    public int NumberPadding { get; set; } = 4;
    public bool IsActive { get; set; } = true;
}

public class JobsheetDto
{
    public int Id { get; set; }
    public int OutletId { get; set; }
    public string JobsheetNumber { get; set; } = string.Empty;
    public DateTime ReceivedAt { get; set; }
    public string ReceivedBy { get; set; } = string.Empty;
    public string CustomerName { get; set; } = string.Empty;
    public string Mobile { get; set; } = string.Empty;
    public string DeviceType { get; set; } = string.Empty;
    public string Brand { get; set; } = string.Empty;
    public string ModelName { get; set; } = string.Empty;
    public string SerialOrImei { get; set; } = string.Empty;
    public string Accessories { get; set; } = string.Empty;
    public string ReportedFault { get; set; } = string.Empty;
    public string OtherFault { get; set; } = string.Empty;
    public decimal EstimatedAmount { get; set; }
    public decimal AdvanceAmount { get; set; }
    public string Status { get; set; } = "Received";
    public DateTime? ExpectedDeliveryAt { get; set; }
    public string StatusUrl { get; set; } = string.Empty;
    /// <summary>
    /// Both start empty and are filled only when the producer supplies a status link or an encoded
    /// QR image.
    /// </summary>
    public string QrCodeDataUri { get; set; } = string.Empty;
}

/// <summary>
/// The body of POST api/jobsheets; Id 0 creates. Id and OutletId are read back from the saved
/// request during recovery.
/// </summary>
public class JobsheetUpsertDto : IJobsheetCommand
{
    public int Id { get; set; }
    public Guid OperationId { get; set; } = Guid.NewGuid();
    public int OutletId { get; set; }
    public string CustomerName { get; set; } = string.Empty;
    public string Mobile { get; set; } = string.Empty;
    public string DeviceType { get; set; } = string.Empty;
    public string Brand { get; set; } = string.Empty;
    public string ModelName { get; set; } = string.Empty;
    public string SerialOrImei { get; set; } = string.Empty;
    public string Accessories { get; set; } = string.Empty;
    public string ReportedFault { get; set; } = string.Empty;
    public string OtherFault { get; set; } = string.Empty;
    public decimal EstimatedAmount { get; set; }
    public decimal AdvanceAmount { get; set; }
    public DateTime? ExpectedDeliveryAt { get; set; }
}

/// <summary>
/// UnlockType "None" means the device has no lock; for "Pattern" the value lists nodes 1-9.
/// </summary>
public class JobsheetStickerUnlockDto : IJobsheetCommand
{
    public Guid OperationId { get; set; } = Guid.NewGuid();
    public string UnlockType { get; set; } = "None";
    public string UnlockValue { get; set; } = string.Empty;
}

public class JobsheetPageDto
{
    /// <summary>
    /// The collection expression gives an empty list, so Items is never null on a new page. Paging
    /// defaults to page 1 of size 20.
    /// </summary>
    public List<JobsheetDto> Items { get; set; } = [];
    public int TotalCount { get; set; }
    public int PageNumber { get; set; } = 1;
    public int PageSize { get; set; } = 20;
}

/// <summary>
/// Carries only the number, status, device and expected date. It has no customer name, mobile or
/// amounts, unlike JobsheetDto.
/// </summary>
public class JobsheetPublicStatusDto
{
    public string JobsheetNumber { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public string DeviceType { get; set; } = string.Empty;
    public string Brand { get; set; } = string.Empty;
    public string ModelName { get; set; } = string.Empty;
    public DateTime? ExpectedDeliveryAt { get; set; }
}

public class JobsheetWorkflowDto
{
    public JobsheetDto Jobsheet { get; set; } = new();
    public List<JobsheetRepairItemDto> RepairItems { get; set; } = new();
    /// <summary>
    /// Nullable; a null value means the workflow view has no delivery record attached.
    /// </summary>
    public JobsheetDeliveryDto? Delivery { get; set; }
    public decimal PartsTotal { get; set; }
    public decimal VerifiedGatewayPayments { get; set; }
    /// <summary>
    /// TotalDue, PartsTotal and VerifiedGatewayPayments are stored values that the producer fills
    /// in; nothing derives them here.
    /// </summary>
    public decimal TotalDue { get; set; }
}

public class JobsheetRepairItemDto
{
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public int Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    /// <summary>
    /// LineTotal is kept as its own field, and nothing here keeps it equal to Quantity times
    /// UnitPrice.
    /// </summary>
    public decimal LineTotal { get; set; }
}

public class JobsheetRepairProductDto
{
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public string VariantName { get; set; } = string.Empty;
    public decimal UnitPrice { get; set; }
}

public class JobsheetTemplateSettingsDto
{
    public int Id { get; set; }
    public int ClientTenantId { get; set; }
    /// <summary>
    /// Nullable, unlike the series settings' OutletId, so a template row can exist without an
    /// outlet.
    /// </summary>
    public int? OutletId { get; set; }
    public string Theme { get; set; } = string.Empty;
    public string ContentLayout { get; set; } = string.Empty;
    public string HeaderTitle { get; set; } = "Jobsheet";
    public string HeaderText { get; set; } = string.Empty;
    public string BusinessName { get; set; } = string.Empty;
    public string Address { get; set; } = string.Empty;
    public string PhoneNumber { get; set; } = string.Empty;
    public string WhatsAppNumber { get; set; } = string.Empty;
    public bool ShowQrCode { get; set; }
    /// <summary>
    /// The intake sheet prints the Terms list (falling back to TermsAndConditions); the delivery
    /// sheet splits TermsAndConditions into lines.
    /// </summary>
    public List<string> Terms { get; set; } = new();
    public string TermsAndConditions { get; set; } = string.Empty;
    public string FooterText { get; set; } = string.Empty;
}

public class RepairFaultDefinitionDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
}

public class RepairFaultDefinitionCreateDto
{
    public string Name { get; set; } = string.Empty;
}
