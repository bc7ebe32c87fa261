/*
 * Shapes for suppliers, Grn records and purchase returns. Suppliers and Grn records each have a
 * read type and an upsert type keyed by Id. Grn records also have a filter, a list row, a detail
 * view and an approval request. Returns have a filter, a row and a create request, and both return
 * types tie a return to one Grn record through GoodsReceiptNoteId.
 */
namespace POS.Shared.Dtos;

public class SupplierDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string PhoneNumber { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Gstin { get; set; } = string.Empty;
    public bool IsActive { get; set; }
}

public class SupplierUpsertDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string PhoneNumber { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Gstin { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to true here but to false on SupplierDto, so an upsert body that leaves IsActive
    /// out carries true, while a new SupplierDto reads false.
    /// </summary>
    public bool IsActive { get; set; } = true;
}

public class GrnFilterDto
{
    public int? OutletId { get; set; }
    public string Status { get; set; } = string.Empty;
    public string Search { get; set; } = string.Empty;
    /// <summary>
    /// Both dates are nullable, so either end of the date range can be left unset.
    /// </summary>
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    /// <summary>
    /// Take is a plain int, unlike the nullable filters beside it, so a filter that never sets it
    /// sends 0.
    /// </summary>
    public int Take { get; set; }
}

public class GrnListDto
{
    public int Id { get; set; }
    public string GrnNumber { get; set; } = string.Empty;
    public int OutletId { get; set; }
    public string SupplierName { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public DateTime ReceivedDate { get; set; }
    public decimal TotalAmount { get; set; }
}

public class GrnDetailDto
{
    public int Id { get; set; }
    public string GrnNumber { get; set; } = string.Empty;
    public int OutletId { get; set; }
    public int SupplierId { get; set; }
    public string SupplierName { get; set; } = string.Empty;
    public string SupplierInvoiceNumber { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public DateTime ReceivedDate { get; set; }
    public decimal TotalAmount { get; set; }
    /// <summary>
    /// Same type as GrnApprovalRequestDto.ExpectedUpdatedAt, so a client can send back the value it
    /// last read when asking for approval.
    /// </summary>
    public DateTime UpdatedAt { get; set; }
}

public class GrnUpsertDto
{
    public int Id { get; set; }
    public int OutletId { get; set; }
    public int SupplierId { get; set; }
    public string SupplierInvoiceNumber { get; set; } = string.Empty;
    public DateTime ReceivedDate { get; set; }
    public string Notes { get; set; } = string.Empty;
}

public class GrnApprovalRequestDto
{
    /// <summary>
    /// Nullable, so an approval request can omit the expected timestamp.
    /// </summary>
    public DateTime? ExpectedUpdatedAt { get; set; }
}

public class PurchaseReturnFilterDto
{
    public int? OutletId { get; set; }
    public int? SupplierId { get; set; }
    public string Search { get; set; } = string.Empty;
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    public int Take { get; set; }
}

public class PurchaseReturnDto
{
    public int Id { get; set; }
    /// <summary>
    /// Links a return to one Grn record; PurchaseReturnCreateDto names that record the same way.
    /// </summary>
    public int GoodsReceiptNoteId { get; set; }
    public int OutletId { get; set; }
    public int SupplierId { get; set; }
    public string SupplierName { get; set; } = string.Empty;
    public string ReturnNumber { get; set; } = string.Empty;
    public DateTime ReturnDate { get; set; }
    public int ItemCount { get; set; }
    public decimal TotalAmount { get; set; }
    public string Reason { get; set; } = string.Empty;
}

public class PurchaseReturnCreateDto
{
    public int GoodsReceiptNoteId { get; set; }
    public DateTime ReturnDate { get; set; }
    public string Reason { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;
}
