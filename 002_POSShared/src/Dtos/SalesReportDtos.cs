/*
 * Shapes of the sales report: a request naming a period or custom range and an optional outlet,
 * and a report made of one summary plus lists for the daily trend, payment methods, tax rates, top
 * items, coupons, employee commissions and daily cash reconciliation. The report echoes the period
 * and adds a range label for display. All figures are stored values filled by the sender, and none
 * is derived in these types.
 */
using System;
using System.Collections.Generic;

namespace POS.Shared.Dtos;

/// <summary>
/// Also the request of the profit and loss report. Period is "Today", "Month", "Quarter", "Year"
/// or "Custom"; only Custom uses FromDate and ToDate.
/// </summary>
public class SalesReportRequestDto
{
    public string Period { get; set; } = "Today";
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    /// <summary>
    /// Nullable, so a request need not name an outlet.
    /// </summary>
    public int? OutletId { get; set; }
}

public class SalesReportDto
{
    public string Period { get; set; } = string.Empty;
    public string RangeLabel { get; set; } = string.Empty;
    public SalesReportSummaryDto Summary { get; set; } = new();
    public List<SalesDailyTrendDto> DailyTrend { get; set; } = new();
    public List<SalesPaymentDto> Payments { get; set; } = new();
    public List<SalesTaxDto> Taxes { get; set; } = new();
    public List<SalesTopItemDto> TopItems { get; set; } = new();
    public List<SalesCouponDto> Coupons { get; set; } = new();
    public List<SalesEmployeeCommissionDto> EmployeeCommissions { get; set; } = new();
    public List<SalesDailyReconciliationDto> DailyReconciliation { get; set; } = new();
}

public class SalesReportSummaryDto
{
    public int InvoiceCount { get; set; }
    public int ReturnCount { get; set; }
    public int QuantitySold { get; set; }
    public int QuantityReturned { get; set; }
    public decimal GrossSales { get; set; }
    /// <summary>
    /// Discounts come in four separate kinds (line, manual, coupon and bill), each with its own
    /// total.
    /// </summary>
    public decimal LineDiscount { get; set; }
    public decimal ManualDiscount { get; set; }
    public decimal CouponDiscount { get; set; }
    public decimal BillDiscount { get; set; }
    public decimal NetSalesBeforeTax { get; set; }
    public decimal Tax { get; set; }
    public decimal GrandTotal { get; set; }
    public decimal AverageBill { get; set; }
    public decimal PaidAmount { get; set; }
    public decimal CreditDue { get; set; }
    public decimal ReturnAmount { get; set; }
    public decimal RefundedAmount { get; set; }
    public decimal OperatingExpenses { get; set; }
    public decimal OperatingExpenseTax { get; set; }
    /// <summary>
    /// Net sales after operating expenses sits beside the separate expense and expense-tax totals.
    /// </summary>
    public decimal NetSalesAfterOperatingExpenses { get; set; }
}

public class SalesDailyTrendDto
{
    public DateTime Date { get; set; }
    public int InvoiceCount { get; set; }
    public decimal Discount { get; set; }
    public decimal Tax { get; set; }
    public decimal GrandTotal { get; set; }
}

public class SalesPaymentDto
{
    public string MethodName { get; set; } = string.Empty;
    public int Transactions { get; set; }
    public decimal Amount { get; set; }
    /// <summary>
    /// Percentage is the method's share as sent, and nothing here checks that the shares of all
    /// methods add up.
    /// </summary>
    public decimal Percentage { get; set; }
}

public class SalesTaxDto
{
    /// <summary>
    /// Each row pairs a GST type with one tax rate and gives the line count, taxable amount and tax
    /// amount for that pair.
    /// </summary>
    public string GstType { get; set; } = string.Empty;
    public decimal TaxRate { get; set; }
    public int LineCount { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal TaxAmount { get; set; }
}

public class SalesTopItemDto
{
    public string ProductName { get; set; } = string.Empty;
    public string VariantName { get; set; } = string.Empty;
    public string HsnCode { get; set; } = string.Empty;
    public int SoldQuantity { get; set; }
    public int ReturnedQuantity { get; set; }
    /// <summary>
    /// NetQuantity is stored next to SoldQuantity and ReturnedQuantity rather than computed from
    /// them.
    /// </summary>
    public int NetQuantity { get; set; }
    public decimal GrossSales { get; set; }
    public decimal TaxAmount { get; set; }
    public decimal NetSales { get; set; }
}

public class SalesCouponDto
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public int Redemptions { get; set; }
    public decimal DiscountAmount { get; set; }
    public decimal SalesAfterDiscount { get; set; }
}

public class SalesEmployeeCommissionDto
{
    public string EmployeeName { get; set; } = string.Empty;
    public string EmployeeRole { get; set; } = string.Empty;
    public int InvoiceCount { get; set; }
    public int UnitsSold { get; set; }
    public decimal EligibleSales { get; set; }
    public decimal GrossCommission { get; set; }
    /// <summary>
    /// ReturnReversal is held beside GrossCommission and NetCommission, and each is a separate
    /// value.
    /// </summary>
    public decimal ReturnReversal { get; set; }
    public decimal NetCommission { get; set; }
}

public class SalesDailyReconciliationDto
{
    public DateTime BusinessDate { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public int InvoiceCount { get; set; }
    public int ReturnCount { get; set; }
    public decimal NetSales { get; set; }
    public decimal GrossProfit { get; set; }
    public decimal OperatingExpenses { get; set; }
    public decimal NetProfit { get; set; }
    public decimal ExpectedCash { get; set; }
    public decimal CountedCash { get; set; }
    /// <summary>
    /// CashVariance is stored alongside ExpectedCash and CountedCash, and ShiftSalesVariance is a
    /// separate figure.
    /// </summary>
    public decimal CashVariance { get; set; }
    public decimal ShiftSalesVariance { get; set; }
    /// <summary>
    /// A free-text string rather than an enum, so any status value the sender chooses passes
    /// through.
    /// </summary>
    public string ReconciliationStatus { get; set; } = string.Empty;
}
