/*
 * Expense totals with a per-category breakdown. Count is a number of entries, and nothing here
 * makes the category figures add up to the top-level ones.
 */
using System.Collections.Generic;

namespace POS.Shared.Dtos;

public class OperatingExpenseSummaryDto
{
    public decimal Amount { get; set; }
    public decimal TaxAmount { get; set; }
    public decimal TotalAmount { get; set; }
    public int Count { get; set; }
    public List<OperatingExpenseCategorySummaryDto> Categories { get; set; } = new();
}

public class OperatingExpenseCategorySummaryDto
{
    public string Category { get; set; } = string.Empty;
    public int Count { get; set; }
    public decimal Amount { get; set; }
    public decimal TaxAmount { get; set; }
    public decimal TotalAmount { get; set; }
}
