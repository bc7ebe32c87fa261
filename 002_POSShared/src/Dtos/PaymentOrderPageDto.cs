using System.Collections.Generic;

namespace POS.Shared.Dtos;

/// <summary>
/// A page of payment orders.
/// </summary>
public sealed class PaymentOrderPageDto
{
    /// <summary>
    /// Items holds one page. TotalCount covers all matches, so the number of pages is TotalCount
    /// divided by PageSize, rounded up. For example, 45 items at a page size of 20 makes 3 pages.
    /// </summary>
    public List<PaymentOrderDto> Items { get; set; } = [];
    public int TotalCount { get; set; }
    public int PageNumber { get; set; } = 1;
    public int PageSize { get; set; } = 20;
}

public class PaymentOrderDto
{
    public int Id { get; set; }
    public decimal Amount { get; set; }
    public string Status { get; set; } = string.Empty;
    /// <summary>
    /// The full upi://pay payload; print documents encode it into the QR as is.
    /// </summary>
    public string UpiUri { get; set; } = string.Empty;
}
