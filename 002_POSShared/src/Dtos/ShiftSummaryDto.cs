/*
 * A shift's display summary: outlet and opener names, window label, status, cash figures and sales
 * split by payment method.
 */
using System;

namespace POS.Shared.Dtos;

/// <summary>
/// Projection of Entities.ShiftSession plus display fields; OpenedAt is nullable here, unlike on
/// the entity.
/// </summary>
public class ShiftSummaryDto
{
    public int Id { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public string ShiftNumber { get; set; } = string.Empty;
    public string ShiftWindowLabel { get; set; } = string.Empty;
    public string OpenedByName { get; set; } = string.Empty;
    /// <summary>
    /// HasOpenShift and Status are separate fields, and the bool is not derived from the status
    /// text.
    /// </summary>
    public bool HasOpenShift { get; set; }
    public string Status { get; set; } = string.Empty;
    public DateTime? OpenedAt { get; set; }
    public DateTime? ClosedAt { get; set; }
    public decimal OpeningCash { get; set; }
    public decimal ExpectedCash { get; set; }
    public decimal CashVariance { get; set; }
    public decimal TotalSales { get; set; }
    /// <summary>
    /// Cash, card, UPI and credit sales are four stored totals beside TotalSales, with no check
    /// that they add up.
    /// </summary>
    public decimal CashSales { get; set; }
    public decimal CardSales { get; set; }
    public decimal UpiSales { get; set; }
    public decimal CreditSales { get; set; }
    public int InvoiceCount { get; set; }
}
