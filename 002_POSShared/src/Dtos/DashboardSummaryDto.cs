/*
 * Carries four dashboard figures: today's sales amount, today's invoice count, open orders and
 * active outlets.
 */
namespace POS.Shared.Dtos;

public class DashboardSummaryDto
{
    public decimal TodaySales { get; set; }
    public int TodayInvoices { get; set; }
    public int OpenOrders { get; set; }
    public int ActiveOutlets { get; set; }
}
