/*
 * Holds the billing report's query and result. PlatformBillingFilter carries the query.
 * PlatformBillingOverview returns totals and counts, the matching PlatformBillingPayment rows, and
 * the same data grouped into PlatformBillingGroup entries by plan and by month.
 * PaymentNotificationReadiness separately reports whether email and SMS sending are ready.
 */
using System;
using System.Collections.Generic;

namespace POS.Shared.Dtos;

public sealed class PlatformBillingFilter
{
    /// <summary>
    /// Starts true, unlike every other flag in these DTOs, so a filter built with defaults asks for
    /// test mode until a caller clears it.
    /// </summary>
    public bool TestMode { get; set; } = true;
    public DateOnly? From { get; set; }
    public DateOnly? To { get; set; }
    public int? ClientTenantId { get; set; }
    /// <summary>
    /// Text filters start empty, and the date, tenant and amount bounds start null, so a new filter
    /// holds no restriction values.
    /// </summary>
    public string Search { get; set; } = "";
    public string Status { get; set; } = "";
    public string PlanCode { get; set; } = "";
    public string BillingCycle { get; set; } = "";
    public string Currency { get; set; } = "INR";
    public decimal? MinAmount { get; set; }
    public decimal? MaxAmount { get; set; }
    /// <summary>
    /// Paging starts at page 1 with 25 rows per page.
    /// </summary>
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 25;
}

public sealed class PlatformBillingOverview
{
    public bool TestMode { get; set; }
    public string Currency { get; set; } = "INR";
    public decimal GrossCaptured { get; set; }
    public decimal RecordedRefunds { get; set; }
    public decimal NetCollected { get; set; }
    public decimal InvoicedSubtotal { get; set; }
    public decimal InvoicedTax { get; set; }
    public int PaidClients { get; set; }
    public int CapturedPayments { get; set; }
    public int ReviewPayments { get; set; }
    /// <summary>
    /// Pairs with PlatformBillingPayment.Refunded, which stays null while a refunded amount awaits
    /// reconciliation.
    /// </summary>
    public int UnknownRefunds { get; set; }
    public int Total { get; set; }
    public List<PlatformBillingPayment> Payments { get; set; } = [];
    public List<PlatformBillingGroup> Plans { get; set; } = [];
    public List<PlatformBillingGroup> Months { get; set; } = [];
}

public sealed class PlatformBillingGroup
{
    /// <summary>
    /// One bucket of a grouping: its label, a payment count and an amount.
    /// </summary>
    public string Name { get; set; } = "";
    public int Payments { get; set; }
    public decimal Amount { get; set; }
}

public sealed class PaymentNotificationReadiness
{
    /// <summary>
    /// Mode starts as Disabled and neither channel starts ready; each channel has its own detail
    /// text.
    /// </summary>
    public string Mode { get; set; } = "Disabled";
    public bool EmailReady { get; set; }
    public bool SmsReady { get; set; }
    public string EmailDetail { get; set; } = "";
    public string SmsDetail { get; set; } = "";
}

public sealed class PlatformBillingPayment
{
    public Guid Id { get; set; }
    public int? ClientTenantId { get; set; }
    public string ClientCode { get; set; } = "";
    public string ClientName { get; set; } = "";
    public string PlanName { get; set; } = "";
    public string BillingCycle { get; set; } = "";
    public DateTime RecordedAt { get; set; }
    public string Status { get; set; } = "";
    public string InvoiceNumber { get; set; } = "";
    public string PaymentId { get; set; } = "";
    public decimal Total { get; set; }
    public decimal Captured { get; set; }
    /// <summary>
    /// Null when the refunded amount is not known yet and needs reconciliation.
    /// </summary>
    public decimal? Refunded { get; set; }
    public string EmailStatus { get; set; } = "";
    public string SmsStatus { get; set; } = "";
}

