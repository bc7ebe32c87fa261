/*
 * An outlet journal command carries one main debit/credit/amount entry, optional opening-balance
 * fields, and supplier invoice details. Its lists hold supplier allocations, each an amount
 * against a receipt sync id, and further postings that each have their own account pair.
 */
using System;
using System.Collections.Generic;

namespace POS.Shared.Dtos;

/// <summary>
/// Snapshot of an outlet journal command.
/// </summary>
public sealed class OutletJournalCommandSnapshotDto
{
    public int ClientTenantId { get; set; }
    public int OutletId { get; set; }
    /// <summary>
    /// Unlike the jobsheet commands, this OperationId has no default, so it stays Guid.Empty unless
    /// the caller sets it.
    /// </summary>
    public Guid OperationId { get; set; }
    public string Kind { get; set; } = "";
    public string DebitAccountCode { get; set; } = "";
    public string CreditAccountCode { get; set; } = "";
    public decimal Amount { get; set; }
    public DateTime OccurredAt { get; set; }
    public string ReferenceNumber { get; set; } = "";
    public string Description { get; set; } = "";
    public decimal OpeningAmount { get; set; }
    public string OpeningAccountCode { get; set; } = "";
    public string InvoiceNumber { get; set; } = "";
    public Guid? SupplierSyncId { get; set; }
    public string Actor { get; set; } = "";
    public List<OutletSupplierAllocationDto> SupplierAllocations { get; set; } = [];
    /// <summary>
    /// Each posting names its own debit and credit accounts, and nothing here requires their
    /// amounts to sum to Amount.
    /// </summary>
    public List<OutletFinancialPosting> Postings { get; set; } = [];
}

public sealed class OutletSupplierAllocationDto
{
    public Guid ReceiptSyncId { get; set; }
    public decimal Amount { get; set; }
}

public sealed class OutletFinancialPosting
{
    public string DebitAccountCode { get; set; } = "";
    public string CreditAccountCode { get; set; } = "";
    public decimal Amount { get; set; }
    public string Description { get; set; } = "";
}
