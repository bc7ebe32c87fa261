/*
 * A bank statement import for one tenant and outlet, identified by ImportBatchId and carrying a
 * RequestHash. Each row splits money into debit and credit, keeps a free-text MatchStatus, and has
 * an optional JournalKey that is null when no journal is linked.
 */
using System;
using System.Collections.Generic;

namespace POS.Shared.Dtos;

public sealed class OutletBankStatementSnapshotDto
{
    public int ClientTenantId { get; set; }
    public int OutletId { get; set; }
    public Guid ImportBatchId { get; set; }
    public string RequestHash { get; set; } = "";
    public string AccountCode { get; set; } = "";
    public List<OutletBankStatementRow> Lines { get; set; } = [];
}

public sealed class OutletBankStatementRow
{
    public DateTime StatementDate { get; set; }
    public DateTime TransactionDate { get; set; }
    public string Description { get; set; } = "";
    public string ReferenceNumber { get; set; } = "";
    public decimal DebitAmount { get; set; }
    public decimal CreditAmount { get; set; }
    public string MatchStatus { get; set; } = "";
    public string? JournalKey { get; set; }
    public DateTime CreatedAt { get; set; }
}
