// Stands in for the cloud POS API: the sales report, the profit and loss statement and the shift
// history, computed from the store's invoices (their items, payments and discounts), operating
// expenses and cashier shifts, for a period and the outlets the user may see.
using POS.Shared.Constants;
using POS.Shared.Dtos;

namespace PosApi;

public sealed partial class SeedData
{
    public List<ExpenseRecord> Expenses { get; set; } = [];
    public List<ShiftRecord> Shifts { get; set; } = [];
    /// <summary>Who earns a sales commission on the invoices they sell, and at what rate.</summary>
    public List<SalesCommissionRecord> SalesCommissions { get; set; } = [];
}

public sealed partial class InvoiceRecord
{
    public List<InvoiceItemRecord> Items { get; set; } = [];
    public List<InvoicePaymentRecord> Payments { get; set; } = [];
    /// <summary>Bill discounts, spread over the items by their value; line discounts are on the items.</summary>
    public decimal ManualDiscount { get; set; }
    public decimal CouponDiscount { get; set; }
    public string CouponCode { get; set; } = string.Empty;
    public string CouponName { get; set; } = string.Empty;
    /// <summary>Paid back for returned items.</summary>
    public decimal RefundedAmount { get; set; }
    public int? SoldByUserId { get; set; }
}

public sealed class InvoiceItemRecord
{
    public string ProductName { get; set; } = string.Empty;
    public string VariantName { get; set; } = string.Empty;
    public string HsnCode { get; set; } = string.Empty;
    public string CategoryName { get; set; } = string.Empty;
    public int Quantity { get; set; }
    public int ReturnedQuantity { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal UnitCost { get; set; }
    public decimal LineDiscount { get; set; }
    /// <summary>One of the seed's tax rules; none means no tax.</summary>
    public int? TaxRuleId { get; set; }
}

public sealed class InvoicePaymentRecord
{
    /// <summary>"Cash", "Card" or "UPI".</summary>
    public string Method { get; set; } = string.Empty;
    public decimal Amount { get; set; }
}

public sealed class ExpenseRecord
{
    public int Id { get; set; }
    public int OutletId { get; set; }
    /// <summary>Days before today (0 = today).</summary>
    public int DaysAgo { get; set; }
    /// <summary>A code of ExpensePurposeCatalog.</summary>
    public string PurposeCode { get; set; } = string.Empty;
    public decimal Amount { get; set; }
    public decimal TaxAmount { get; set; }
}

public sealed class ShiftRecord
{
    public int Id { get; set; }
    public int OutletId { get; set; }
    public string ShiftNumber { get; set; } = string.Empty;
    public string OpenedByName { get; set; } = string.Empty;
    /// <summary>Days before today the shift opened; times are local "HH:mm", no close time while open.</summary>
    public int DaysAgo { get; set; }
    public string OpenTime { get; set; } = "09:00";
    public string? CloseTime { get; set; }
    public decimal OpeningCash { get; set; }
    public decimal CountedCash { get; set; }
}

public sealed class SalesCommissionRecord
{
    public int UserId { get; set; }
    public decimal Percent { get; set; }
}

public sealed partial class Store
{
    /// <summary>The invoices, their lines and the expenses of a report's days and outlets.</summary>
    private sealed record ReportScope(string Period, DateTime From, DateTime To, string RangeLabel,
        List<OutletDto> Outlets, List<InvoiceRecord> Invoices, List<SaleLine> Lines, List<ExpenseRecord> Expenses);

    /// <summary>An invoice item with its share of the bill discounts, its tax and its returned part (before tax).</summary>
    private sealed record SaleLine(InvoiceRecord Invoice, InvoiceItemRecord Item, string GstType, decimal Rate,
        decimal Taxable, decimal Tax, decimal ReturnedTaxable, decimal ReturnedTax)
    {
        public decimal NetRevenue => Taxable - ReturnedTaxable;
        public decimal Cost => (Item.Quantity - Item.ReturnedQuantity) * Item.UnitCost;
    }

    public bool CanSeeOutlet(UserRecord user, int outletId) => Read(d => OutletsOf(d, user).Any(o => o.Id == outletId));

    /// <summary>Null for a period other than Today, Month, Quarter, Year or Custom.</summary>
    public SalesReportDto? SalesReport(UserRecord user, string? period, DateTime? from, DateTime? to, int? outletId) => Read(d =>
    {
        if (Scope(d, user, period, from, to, outletId) is not { } s) return null;
        var returnedTaxable = s.Lines.Sum(l => l.ReturnedTaxable);
        var summary = new SalesReportSummaryDto
        {
            InvoiceCount = s.Invoices.Count,
            ReturnCount = s.Invoices.Count(HasReturns),
            QuantitySold = s.Lines.Sum(l => l.Item.Quantity),
            QuantityReturned = s.Lines.Sum(l => l.Item.ReturnedQuantity),
            LineDiscount = s.Lines.Sum(l => l.Item.LineDiscount),
            ManualDiscount = s.Invoices.Sum(i => i.ManualDiscount),
            CouponDiscount = s.Invoices.Sum(i => i.CouponDiscount),
            BillDiscount = s.Invoices.Sum(Discounts),
            NetSalesBeforeTax = s.Invoices.Sum(i => i.SubTotal),
            GrossSales = s.Invoices.Sum(i => i.SubTotal + Discounts(i)),
            Tax = s.Invoices.Sum(i => i.Tax),
            GrandTotal = s.Invoices.Sum(i => i.GrandTotal),
            AverageBill = s.Invoices.Count == 0 ? 0 : R(s.Invoices.Average(i => i.GrandTotal)),
            PaidAmount = s.Invoices.Sum(i => i.PaidAmount),
            CreditDue = s.Invoices.Sum(i => i.BalanceDue),
            ReturnAmount = R(returnedTaxable + s.Lines.Sum(l => l.ReturnedTax)),
            RefundedAmount = s.Invoices.Sum(i => i.RefundedAmount),
            OperatingExpenses = s.Expenses.Sum(e => e.Amount),
            OperatingExpenseTax = s.Expenses.Sum(e => e.TaxAmount),
            NetSalesAfterOperatingExpenses = R(s.Invoices.Sum(i => i.SubTotal) - returnedTaxable - s.Expenses.Sum(e => e.Amount)),
        };
        var payments = s.Invoices.SelectMany(i => i.Payments).GroupBy(p => p.Method).ToList();
        return new SalesReportDto
        {
            Period = s.Period,
            RangeLabel = s.RangeLabel,
            Summary = summary,
            DailyTrend = Enumerable.Range(0, (s.To - s.From).Days + 1).Select(day => s.From.AddDays(day)).Select(date =>
            {
                var invoices = s.Invoices.Where(i => i.InvoiceDate.Date == date).ToList();
                return new SalesDailyTrendDto
                {
                    Date = date,
                    InvoiceCount = invoices.Count,
                    Discount = invoices.Sum(i => Discounts(i)),
                    Tax = invoices.Sum(i => i.Tax),
                    GrandTotal = invoices.Sum(i => i.GrandTotal),
                };
            }).ToList(),
            Payments = payments.Select(g => new SalesPaymentDto
            {
                MethodName = g.Key,
                Transactions = g.Count(),
                Amount = g.Sum(p => p.Amount),
                Percentage = summary.PaidAmount == 0 ? 0 : R(g.Sum(p => p.Amount) * 100 / summary.PaidAmount),
            }).OrderByDescending(p => p.Amount).ToList(),
            Taxes = s.Lines.GroupBy(l => (l.GstType, l.Rate)).Select(g => new SalesTaxDto
            {
                GstType = g.Key.GstType,
                TaxRate = g.Key.Rate,
                LineCount = g.Count(),
                TaxableAmount = R(g.Sum(l => l.Taxable)),
                TaxAmount = R(g.Sum(l => l.Tax)),
            }).OrderBy(t => t.TaxRate).ToList(),
            TopItems = s.Lines.GroupBy(l => (l.Item.ProductName, l.Item.VariantName, l.Item.HsnCode)).Select(g => new SalesTopItemDto
            {
                ProductName = g.Key.ProductName,
                VariantName = g.Key.VariantName,
                HsnCode = g.Key.HsnCode,
                SoldQuantity = g.Sum(l => l.Item.Quantity),
                ReturnedQuantity = g.Sum(l => l.Item.ReturnedQuantity),
                NetQuantity = g.Sum(l => l.Item.Quantity - l.Item.ReturnedQuantity),
                GrossSales = g.Sum(l => l.Item.Quantity * l.Item.UnitPrice),
                NetSales = R(g.Sum(l => l.NetRevenue)),
                TaxAmount = R(g.Sum(l => l.Tax - l.ReturnedTax)),
            }).OrderByDescending(t => t.NetSales).ToList(),
            Coupons = s.Invoices.Where(i => i.CouponCode.Length > 0).GroupBy(i => i.CouponCode).Select(g => new SalesCouponDto
            {
                Code = g.Key,
                Name = g.First().CouponName,
                Redemptions = g.Count(),
                DiscountAmount = g.Sum(i => i.CouponDiscount),
                SalesAfterDiscount = g.Sum(i => i.GrandTotal),
            }).ToList(),
            EmployeeCommissions = d.SalesCommissions.Select(c => (Rate: c, User: d.Users.FirstOrDefault(u => u.Id == c.UserId),
                    Lines: s.Lines.Where(l => l.Invoice.SoldByUserId == c.UserId).ToList(),
                    Invoices: s.Invoices.Where(i => i.SoldByUserId == c.UserId).ToList()))
                .Where(x => x.User is not null && x.Invoices.Count > 0)
                .Select(x => new SalesEmployeeCommissionDto
                {
                    EmployeeName = x.User!.DisplayName,
                    EmployeeRole = x.User.RoleName,
                    InvoiceCount = x.Invoices.Count,
                    UnitsSold = x.Lines.Sum(l => l.Item.Quantity),
                    EligibleSales = x.Invoices.Sum(i => i.SubTotal),
                    GrossCommission = R(x.Invoices.Sum(i => i.SubTotal) * x.Rate.Percent / 100),
                    ReturnReversal = R(x.Lines.Sum(l => l.ReturnedTaxable) * x.Rate.Percent / 100),
                    NetCommission = R((x.Invoices.Sum(i => i.SubTotal) - x.Lines.Sum(l => l.ReturnedTaxable)) * x.Rate.Percent / 100),
                }).ToList(),
            DailyReconciliation = DailyReconciliation(d, s),
        };
    });

    /// <summary>Null for a period other than Today, Month, Quarter, Year or Custom.</summary>
    public ProfitLossReportDto? ProfitLossReport(UserRecord user, string? period, DateTime? from, DateTime? to, int? outletId) => Read(d =>
    {
        if (Scope(d, user, period, from, to, outletId) is not { } s) return null;
        var discounts = s.Invoices.Sum(Discounts);
        var grossSales = s.Invoices.Sum(i => i.SubTotal) + discounts;
        var returns = R(s.Lines.Sum(l => l.ReturnedTaxable));
        var netRevenue = grossSales - returns - discounts;
        // The stand-in keeps no repair jobs, so there is no repair revenue to add.
        const decimal repairRevenue = 0;
        var cost = s.Lines.Sum(l => l.Cost);
        var expenses = s.Expenses.Sum(e => e.Amount);
        return new ProfitLossReportDto
        {
            RangeLabel = s.RangeLabel,
            Summary = new ProfitLossSummaryDto
            {
                InvoiceCount = s.Invoices.Count,
                ReturnCount = s.Invoices.Count(HasReturns),
                GrossSales = grossSales,
                SalesReturns = returns,
                Discounts = discounts,
                NetRevenue = netRevenue,
                RepairRevenue = repairRevenue,
                CostOfGoodsSold = cost,
                GrossProfit = netRevenue + repairRevenue - cost,
                GrossMarginPercent = Percent(netRevenue + repairRevenue - cost, netRevenue + repairRevenue),
                OperatingExpenses = expenses,
                OperatingExpenseTax = s.Expenses.Sum(e => e.TaxAmount),
                NetProfit = netRevenue + repairRevenue - cost - expenses,
                NetMarginPercent = Percent(netRevenue + repairRevenue - cost - expenses, netRevenue + repairRevenue),
                TaxCollected = R(s.Invoices.Sum(i => i.Tax) - s.Lines.Sum(l => l.ReturnedTax)),
                RefundedAmount = s.Invoices.Sum(i => i.RefundedAmount),
            },
            Lines = s.Lines.GroupBy(l => (l.Item.ProductName, l.Item.VariantName, l.Item.HsnCode)).Select(g => new ProfitLossLineDto
            {
                ProductName = g.Key.ProductName,
                VariantName = g.Key.VariantName,
                HsnCode = g.Key.HsnCode,
                SoldQuantity = g.Sum(l => l.Item.Quantity),
                ReturnedQuantity = g.Sum(l => l.Item.ReturnedQuantity),
                NetRevenue = R(g.Sum(l => l.NetRevenue)),
                CostOfGoodsSold = g.Sum(l => l.Cost),
                GrossProfit = R(g.Sum(l => l.NetRevenue - l.Cost)),
                MarginPercent = Percent(g.Sum(l => l.NetRevenue - l.Cost), g.Sum(l => l.NetRevenue)),
            }).OrderByDescending(l => l.GrossProfit).ToList(),
            Categories = s.Lines.GroupBy(l => l.Item.CategoryName).Select(g => new ProfitLossCategoryDto
            {
                CategoryName = g.Key,
                NetRevenue = R(g.Sum(l => l.NetRevenue)),
                CostOfGoodsSold = g.Sum(l => l.Cost),
                GrossProfit = R(g.Sum(l => l.NetRevenue - l.Cost)),
                MarginPercent = Percent(g.Sum(l => l.NetRevenue - l.Cost), g.Sum(l => l.NetRevenue)),
            }).OrderByDescending(c => c.GrossProfit).ToList(),
            OperatingExpenses = s.Expenses
                .GroupBy(e => ExpensePurposeCatalog.FindByCode(e.PurposeCode)?.ReportCategory ?? "Other")
                .Select(g => new ProfitLossExpenseCategoryDto
                {
                    Category = g.Key,
                    Count = g.Count(),
                    Amount = g.Sum(e => e.Amount),
                    TaxAmount = g.Sum(e => e.TaxAmount),
                    TotalAmount = g.Sum(e => e.Amount + e.TaxAmount),
                }).OrderByDescending(e => e.TotalAmount).ToList(),
        };
    });

    /// <summary>The shifts of one outlet, or of all the user's outlets, newest first.</summary>
    public List<ShiftSummaryDto> ShiftHistory(UserRecord user, int? outletId, int take) => Read(d =>
    {
        var outletIds = OutletsOf(d, user).Where(o => outletId is null || o.Id == outletId).Select(o => o.Id).ToHashSet();
        return d.Shifts.Where(s => outletIds.Contains(s.OutletId))
            .Select(s => ShiftSummary(d, s))
            .OrderByDescending(s => s.OpenedAt)
            .Take(take)
            .ToList();
    });

    private ShiftSummaryDto ShiftSummary(SeedData d, ShiftRecord shift)
    {
        var day = LocalNow.Date.AddDays(-shift.DaysAgo);
        var opened = day + TimeSpan.Parse(shift.OpenTime);
        DateTime? closed = shift.CloseTime is { } close ? day + TimeSpan.Parse(close) : null;
        var invoices = d.Invoices.Where(i => i.OutletId == shift.OutletId && i.InvoiceDate >= opened && (closed is null || i.InvoiceDate < closed)).ToList();
        decimal Paid(string method) => invoices.SelectMany(i => i.Payments)
            .Where(p => p.Method.Equals(method, StringComparison.OrdinalIgnoreCase)).Sum(p => p.Amount);
        var expected = shift.OpeningCash + Paid("Cash");
        return new ShiftSummaryDto
        {
            Id = shift.Id,
            OutletName = d.Outlets.FirstOrDefault(o => o.Id == shift.OutletId)?.Name ?? string.Empty,
            ShiftNumber = shift.ShiftNumber,
            ShiftWindowLabel = $"{opened:HH:mm} - {(closed is { } c ? c.ToString("HH:mm") : "open")}",
            OpenedByName = shift.OpenedByName,
            HasOpenShift = closed is null,
            Status = closed is null ? "Open" : "Closed",
            OpenedAt = opened.ToUniversalTime(),
            ClosedAt = closed?.ToUniversalTime(),
            OpeningCash = shift.OpeningCash,
            ExpectedCash = expected,
            CashVariance = closed is null ? 0 : shift.CountedCash - expected,
            TotalSales = invoices.Sum(i => i.GrandTotal),
            CashSales = Paid("Cash"),
            CardSales = Paid("Card"),
            UpiSales = Paid("UPI"),
            CreditSales = invoices.Sum(i => i.BalanceDue),
            InvoiceCount = invoices.Count,
        };
    }

    /// <summary>
    /// Today, the month, quarter or year to date, or the Custom days (a missing From starts at the
    /// first invoice, a missing To ends today), in the asked outlet or all the user's outlets.
    /// </summary>
    private ReportScope? Scope(SeedData d, UserRecord user, string? period, DateTime? from, DateTime? to, int? outletId)
    {
        var today = LocalNow.Date;
        var outlets = OutletsOf(d, user).Where(o => outletId is null || o.Id == outletId).ToList();
        var outletIds = outlets.Select(o => o.Id).ToHashSet();
        var invoices = d.Invoices.Where(i => outletIds.Contains(i.OutletId)).ToList();
        var (name, start) = period?.ToLowerInvariant() switch
        {
            "today" => ("Today", today),
            "month" => ("Month", new DateTime(today.Year, today.Month, 1)),
            "quarter" => ("Quarter", new DateTime(today.Year, (today.Month - 1) / 3 * 3 + 1, 1)),
            "year" => ("Year", new DateTime(today.Year, 1, 1)),
            "custom" => ("Custom", from?.Date ?? (invoices.Count == 0 ? today : invoices.Min(i => i.InvoiceDate.Date))),
            _ => (null, default(DateTime)),
        };
        if (name is null) return null;
        var end = name == "Custom" && to is { } until ? until.Date : today;
        invoices = invoices.Where(i => i.InvoiceDate.Date >= start && i.InvoiceDate.Date <= end).ToList();
        return new ReportScope(name, start, end,
            start == end ? start.ToString("dd MMM yyyy") : $"{start:dd MMM yyyy} - {end:dd MMM yyyy}",
            outlets,
            invoices,
            invoices.SelectMany(i => LinesOf(d, i)).ToList(),
            d.Expenses.Where(e => outletIds.Contains(e.OutletId) && today.AddDays(-e.DaysAgo) >= start && today.AddDays(-e.DaysAgo) <= end).ToList());
    }

    private static IEnumerable<SaleLine> LinesOf(SeedData d, InvoiceRecord invoice)
    {
        var itemsNet = invoice.Items.Sum(i => i.Quantity * i.UnitPrice - i.LineDiscount);
        foreach (var item in invoice.Items)
        {
            var net = item.Quantity * item.UnitPrice - item.LineDiscount;
            var taxable = itemsNet == 0 ? 0 : net - (invoice.ManualDiscount + invoice.CouponDiscount) * net / itemsNet;
            var rule = d.TaxRules.FirstOrDefault(r => r.Id == item.TaxRuleId);
            var rate = rule?.GstPercent ?? 0;
            var returned = item.Quantity == 0 ? 0 : taxable * item.ReturnedQuantity / item.Quantity;
            yield return new SaleLine(invoice, item, rule?.GstType ?? string.Empty, rate, taxable, taxable * rate / 100, returned, returned * rate / 100);
        }
    }

    /// <summary>
    /// One row per outlet and business day with sales, expenses or a shift: profit from the day's
    /// invoices and expenses, cash from the shifts opened that day.
    /// </summary>
    private List<SalesDailyReconciliationDto> DailyReconciliation(SeedData d, ReportScope s)
    {
        var today = LocalNow.Date;
        var shifts = d.Shifts
            .Where(sh => s.Outlets.Any(o => o.Id == sh.OutletId) && today.AddDays(-sh.DaysAgo) >= s.From && today.AddDays(-sh.DaysAgo) <= s.To)
            .Select(sh => (sh.OutletId, Date: today.AddDays(-sh.DaysAgo), Summary: ShiftSummary(d, sh)))
            .ToList();
        return s.Invoices.Select(i => (i.OutletId, Date: i.InvoiceDate.Date))
            .Concat(s.Expenses.Select(e => (e.OutletId, Date: today.AddDays(-e.DaysAgo))))
            .Concat(shifts.Select(sh => (sh.OutletId, sh.Date)))
            .Distinct()
            .OrderByDescending(k => k.Date).ThenBy(k => k.OutletId)
            .Select(k =>
            {
                var invoices = s.Invoices.Where(i => i.OutletId == k.OutletId && i.InvoiceDate.Date == k.Date).ToList();
                var lines = s.Lines.Where(l => invoices.Contains(l.Invoice)).ToList();
                var expenses = s.Expenses.Where(e => e.OutletId == k.OutletId && today.AddDays(-e.DaysAgo) == k.Date).Sum(e => e.Amount);
                var dayShifts = shifts.Where(sh => sh.OutletId == k.OutletId && sh.Date == k.Date).Select(sh => sh.Summary).ToList();
                var netSales = R(invoices.Sum(i => i.SubTotal) - lines.Sum(l => l.ReturnedTaxable));
                var grossProfit = netSales - lines.Sum(l => l.Cost);
                var variance = dayShifts.Sum(sh => sh.CashVariance);
                return new SalesDailyReconciliationDto
                {
                    BusinessDate = k.Date,
                    OutletName = s.Outlets.First(o => o.Id == k.OutletId).Name,
                    InvoiceCount = invoices.Count,
                    ReturnCount = invoices.Count(HasReturns),
                    NetSales = netSales,
                    GrossProfit = grossProfit,
                    OperatingExpenses = expenses,
                    NetProfit = grossProfit - expenses,
                    ExpectedCash = dayShifts.Sum(sh => sh.ExpectedCash),
                    CountedCash = dayShifts.Where(sh => !sh.HasOpenShift).Sum(sh => sh.ExpectedCash + sh.CashVariance),
                    CashVariance = variance,
                    ShiftSalesVariance = dayShifts.Sum(sh => sh.TotalSales) - invoices.Sum(i => i.GrandTotal),
                    ReconciliationStatus = dayShifts.Count == 0 ? "No shift"
                        : dayShifts.Any(sh => sh.HasOpenShift) ? "Shift open"
                        : Math.Abs(variance) >= 0.01m ? "Review variance"
                        : "Matched",
                };
            }).ToList();
    }

    private static decimal Discounts(InvoiceRecord invoice)
        => invoice.ManualDiscount + invoice.CouponDiscount + invoice.Items.Sum(i => i.LineDiscount);

    private static bool HasReturns(InvoiceRecord invoice) => invoice.Items.Any(i => i.ReturnedQuantity > 0);

    private static decimal Percent(decimal part, decimal whole) => whole == 0 ? 0 : R(part * 100 / whole);

    private static decimal R(decimal value) => Math.Round(value, 2);
}
