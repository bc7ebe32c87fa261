/*
 * Shapes of the profit and loss report: one summary of totals, then breakdowns by product line, by
 * category and by operating-expense category, with a range label for display. Every amount and
 * percentage is a stored value, and no type here computes profit or margin from the others.
 */
using System.Collections.Generic;

namespace POS.Shared.Dtos;

public class ProfitLossReportDto
{
    public string RangeLabel { get; set; } = string.Empty;
    public ProfitLossSummaryDto Summary { get; set; } = new();
    public List<ProfitLossLineDto> Lines { get; set; } = new();
    public List<ProfitLossCategoryDto> Categories { get; set; } = new();
    public List<ProfitLossExpenseCategoryDto> OperatingExpenses { get; set; } = new();
}

public class ProfitLossSummaryDto
{
    public int InvoiceCount { get; set; }
    public int ReturnCount { get; set; }
    public decimal GrossSales { get; set; }
    public decimal SalesReturns { get; set; }
    public decimal Discounts { get; set; }
    public decimal NetRevenue { get; set; }
    /// <summary>
    /// RepairRevenue is its own figure beside NetRevenue.
    /// </summary>
    public decimal RepairRevenue { get; set; }
    public decimal CostOfGoodsSold { get; set; }
    public decimal GrossProfit { get; set; }
    public decimal GrossMarginPercent { get; set; }
    public decimal OperatingExpenses { get; set; }
    /// <summary>
    /// Tax on operating expenses is kept apart from OperatingExpenses rather than folded into it.
    /// </summary>
    public decimal OperatingExpenseTax { get; set; }
    public decimal NetProfit { get; set; }
    public decimal NetMarginPercent { get; set; }
    public decimal TaxCollected { get; set; }
    public decimal RefundedAmount { get; set; }
}

public class ProfitLossLineDto
{
    public string ProductName { get; set; } = string.Empty;
    public string VariantName { get; set; } = string.Empty;
    public string HsnCode { get; set; } = string.Empty;
    /// <summary>
    /// Quantities are whole units, while revenue and cost are decimal.
    /// </summary>
    public int SoldQuantity { get; set; }
    public int ReturnedQuantity { get; set; }
    public decimal NetRevenue { get; set; }
    public decimal CostOfGoodsSold { get; set; }
    public decimal GrossProfit { get; set; }
    public decimal MarginPercent { get; set; }
}

public class ProfitLossCategoryDto
{
    public string CategoryName { get; set; } = string.Empty;
    public decimal NetRevenue { get; set; }
    public decimal CostOfGoodsSold { get; set; }
    public decimal GrossProfit { get; set; }
    public decimal MarginPercent { get; set; }
}

public class ProfitLossExpenseCategoryDto
{
    public string Category { get; set; } = string.Empty;
    public int Count { get; set; }
    /// <summary>
    /// Amount, TaxAmount and TotalAmount are three separate fields, and the type does not enforce
    /// that the total is their sum.
    /// </summary>
    public decimal Amount { get; set; }
    public decimal TaxAmount { get; set; }
    public decimal TotalAmount { get; set; }
}
