// Stands in for the cloud POS API: subscription checkouts of the client workspaces, the platform's
// collections computed from them, and their receipt notices. It answers unpaid: the shipped
// seed's checkouts are unpaid and no payment reference is ever verified (the stand-in has no
// payment gateway to ask); only a seed that a test writes holds a paid checkout.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace PosApi;

public sealed partial class SeedData
{
    public SubscriptionBillingRecord SubscriptionBilling { get; set; } = new();
    public List<CheckoutRecord> SubscriptionCheckouts { get; set; } = [];
    /// <summary>Receipt notices of paid checkouts.</summary>
    public List<PaymentNotificationDto> PaymentNotifications { get; set; } = [];
}

public sealed class SubscriptionBillingRecord
{
    public string PortalUrl { get; set; } = string.Empty;
    /// <summary>The checkout key in use; checkouts are possible only with one.</summary>
    public string KeyId { get; set; } = string.Empty;
    public bool IsTestMode { get; set; } = true;
    /// <summary>The seller's state: a buyer there pays CGST and SGST, anyone else IGST.</summary>
    public string SellerStateCode { get; set; } = string.Empty;
    /// <summary>The address receipts are emailed from; blank means email is not set up.</summary>
    public string EmailSender { get; set; } = string.Empty;
    public SubscriptionBillingProfile Profile { get; set; } = new();
}

/// <summary>A checkout; its amounts are worked out from its plan, cycle and the seller's GST.</summary>
public sealed class CheckoutRecord
{
    public Guid Id { get; set; }
    public Guid OperationId { get; set; }
    public int ClientTenantId { get; set; }
    public string PlanCode { get; set; } = string.Empty;
    public string BillingCycle { get; set; } = "Annual";
    public string Status { get; set; } = "Ready";
    public bool IsTestMode { get; set; } = true;
    /// <summary>Seed only: days before the first read.</summary>
    public int DaysAgo { get; set; }
    public string BillingName { get; set; } = string.Empty;
    public string BillingEmail { get; set; } = string.Empty;
    public string BillingMobile { get; set; } = string.Empty;
    public string BillingStateCode { get; set; } = string.Empty;
    public string ProviderOrderId { get; set; } = string.Empty;
    public string PaymentId { get; set; } = string.Empty;
    public string InvoiceNumber { get; set; } = string.Empty;

    [JsonIgnore] public DateTime? CreatedAtUtc { get; set; }
    [JsonIgnore] public DateTime? PaidAtUtc { get; set; }
}

public sealed partial class Store
{
    private static readonly TimeSpan IndiaOffset = TimeSpan.FromMinutes(330);
    private static readonly string[] CapturedStatuses = ["Activated", "ReviewRequired", "Refunded"];

    // --- A workspace's own billing -------------------------------------------------------------

    public string PortalUrl() => Read(d => d.SubscriptionBilling.PortalUrl);

    public bool HasClient(int clientId) => Read(d => d.Clients.Any(c => c.Id == clientId));

    public List<LocationCountryDto> Countries() => Read(d => d.Countries
        .Select(c => new LocationCountryDto { Code = c.Code, Name = c.Name })
        .OrderBy(c => c.Name)
        .ToList());

    public SubscriptionBillingStatus BillingStatus(int tenant) => Read(d =>
    {
        var billing = d.SubscriptionBilling;
        var checkouts = CheckoutsOf(d, tenant).OrderByDescending(c => c.CreatedAtUtc).ToList();
        var paid = checkouts.Select(c => ToCheckout(d, c)).Where(c => c.Status == "Activated" && c.ServiceEndsAt > UtcNow)
            .MaxBy(c => c.ServiceEndsAt);
        return new SubscriptionBillingStatus
        {
            Profile = billing.Profile,
            Payments = checkouts.Select(c => ToCheckout(d, c)).ToList(),
            Notifications = d.PaymentNotifications.Where(n => checkouts.Any(c => c.Id == n.CheckoutId)).ToList(),
            CanCheckout = billing.KeyId.Length > 0 && billing.Profile.Confirmed,
            ActiveKeyId = billing.KeyId,
            IsTestMode = billing.IsTestMode,
            PortalUrl = billing.PortalUrl,
            Message = paid is null
                ? "No paid subscription is active for this workspace."
                : $"The {paid.PlanName} plan is paid until {SubscriptionBillingDate.Format(paid.ServiceEndsAt)}.",
        };
    });

    public SubscriptionCheckoutDto? Checkout(int tenant, Guid id)
        => Read(d => CheckoutsOf(d, tenant).FirstOrDefault(c => c.Id == id) is { } c ? ToCheckout(d, c) : null);

    /// <summary>A new unpaid checkout, or the one already made for this operation id; else why it is refused.</summary>
    public (SubscriptionCheckoutDto? Checkout, string Error) CreateCheckout(int tenant, SubscriptionCheckoutRequest request) => Write(d =>
    {
        if (CheckoutsOf(d, tenant).FirstOrDefault(c => c.OperationId == request.OperationId && request.OperationId != Guid.Empty) is { } existing)
            return (ToCheckout(d, existing), "");
        var plan = d.SubscriptionPlans.FirstOrDefault(p => p.IsActive && p.Code.Equals(request.PlanCode, StringComparison.OrdinalIgnoreCase));
        if (plan is null || PlanPrice(plan, request.BillingCycle) is null)
            return (null, $"The plan '{request.PlanCode}' is not offered on the {request.BillingCycle} cycle.");
        if (!SubscriptionBillingContact.IsValid(request.BillingEmail, request.BillingMobile))
            return (null, "Enter a valid billing email and mobile number with country code.");
        if (d.SubscriptionBilling.KeyId.Length == 0 || !d.SubscriptionBilling.Profile.Confirmed)
            return (null, "Online checkout is not set up yet.");
        var record = new CheckoutRecord
        {
            Id = Guid.NewGuid(),
            OperationId = request.OperationId,
            ClientTenantId = tenant,
            PlanCode = plan.Code,
            BillingCycle = request.BillingCycle,
            IsTestMode = d.SubscriptionBilling.IsTestMode,
            BillingName = request.BillingName.Trim(),
            BillingEmail = request.BillingEmail,
            BillingMobile = request.BillingMobile,
            BillingStateCode = request.BillingStateCode,
            ProviderOrderId = "order_" + Guid.NewGuid().ToString("N")[..14],
            CreatedAtUtc = UtcNow,
        };
        d.SubscriptionCheckouts.Add(record);
        return (ToCheckout(d, record), "");
    });

    /// <summary>
    /// The stand-in has no payment gateway to ask, so no payment reference is ever verified: the
    /// checkout stays unpaid and the answer says so.
    /// </summary>
    public (int Status, string Error) VerifyPayment(int tenant, SubscriptionPaymentConfirmation confirmation) => Read(d =>
        CheckoutsOf(d, tenant).Any(c => c.Id == confirmation.CheckoutId)
            ? (StatusCodes.Status422UnprocessableEntity, "The payment could not be verified. The checkout stays unpaid.")
            : (StatusCodes.Status404NotFound, "The checkout was not found in this workspace."));

    /// <summary>The invoice of a checkout as a one-page PDF; null when none was issued.</summary>
    public (byte[] Pdf, string Number)? InvoicePdf(int tenant, Guid id) => Read<(byte[], string)?>(d =>
    {
        var record = CheckoutsOf(d, tenant).FirstOrDefault(c => c.Id == id && c.InvoiceNumber.Length > 0);
        if (record is null) return null;
        var checkout = ToCheckout(d, record);
        var seller = d.SubscriptionBilling.Profile;
        var client = d.Clients.FirstOrDefault(c => c.Id == tenant);
        string Amount(decimal value) => checkout.Currency + " " + value.ToString("N2", CultureInfo.InvariantCulture);
        List<string> lines =
        [
            "Tax invoice " + checkout.InvoiceNumber,
            $"Seller: {seller.LegalName}, GSTIN {seller.Gstin}",
            seller.Address,
            $"Billed to: {(checkout.BillingName.Length > 0 ? checkout.BillingName : client?.Name)} ({client?.Code})",
            $"Plan: {checkout.PlanName}, {checkout.BillingCycle}, SAC {seller.ServiceAccountingCode}",
            "Paid: " + SubscriptionBillingDate.Format(checkout.PaidAt) + ", payment " + checkout.PaymentId,
            "Valid until: " + SubscriptionBillingDate.Format(checkout.ServiceEndsAt),
            "Plan amount: " + Amount(checkout.Subtotal),
            checkout.Igst > 0 ? "IGST: " + Amount(checkout.Igst) : $"CGST: {Amount(checkout.Cgst)}, SGST: {Amount(checkout.Sgst)}",
            "Total: " + Amount(checkout.Total),
            checkout.IsTestMode ? "Test payment: no money was collected." : "",
        ];
        return (SimplePdf.Write(lines), checkout.InvoiceNumber);
    });

    private static IEnumerable<CheckoutRecord> CheckoutsOf(SeedData d, int tenant)
        => d.SubscriptionCheckouts.Where(c => c.ClientTenantId == tenant);

    private SubscriptionCheckoutDto ToCheckout(SeedData d, CheckoutRecord c)
    {
        c.CreatedAtUtc ??= UtcNow.AddDays(-c.DaysAgo);
        // Only a seed written by a test holds a paid checkout: it was paid when it was made.
        c.PaidAtUtc ??= CapturedStatuses.Contains(c.Status) ? c.CreatedAtUtc : null;
        var plan = d.SubscriptionPlans.FirstOrDefault(p => p.Code == c.PlanCode);
        var subtotal = plan is null ? 0 : PlanPrice(plan, c.BillingCycle) ?? 0;
        var tax = Math.Round(subtotal * d.SubscriptionBilling.Profile.GstPercent / 100, 2);
        var sameState = c.BillingStateCode.Equals(d.SubscriptionBilling.SellerStateCode, StringComparison.OrdinalIgnoreCase);
        var total = subtotal + tax;
        return new SubscriptionCheckoutDto
        {
            Id = c.Id,
            PlanName = plan?.Name ?? c.PlanCode,
            BillingCycle = c.BillingCycle,
            Currency = plan?.Currency ?? "INR",
            Subtotal = subtotal,
            Tax = tax,
            Cgst = sameState ? tax / 2 : 0,
            Sgst = sameState ? tax - tax / 2 : 0,
            Igst = sameState ? 0 : tax,
            Total = total,
            AmountSubunits = (long)(total * 100),
            KeyId = d.SubscriptionBilling.KeyId,
            ProviderOrderId = c.ProviderOrderId,
            PaymentId = c.PaymentId,
            Status = c.Status,
            InvoiceNumber = c.InvoiceNumber,
            BillingName = c.BillingName,
            BillingEmail = c.BillingEmail,
            BillingMobile = c.BillingMobile,
            IsTestMode = c.IsTestMode,
            CreatedAt = c.CreatedAtUtc.Value,
            ExpiresAt = c.CreatedAtUtc.Value.AddDays(1),
            PaidAt = c.PaidAtUtc,
            ServiceEndsAt = c.PaidAtUtc?.AddMonths(c.BillingCycle switch { "Monthly" => 1, "Quarterly" => 3, _ => 12 }),
        };
    }

    private static decimal? PlanPrice(SubscriptionPlanDto plan, string cycle) => cycle switch
    {
        "Monthly" => plan.MonthlyPrice,
        "Quarterly" => plan.QuarterlyPrice,
        "Annual" => plan.AnnualPrice,
        _ => null,
    };

    // --- Platform collections (SuperAdmin) -----------------------------------------------------

    public PlatformBillingOverview PlatformOverview(PlatformBillingFilter filter) => Read(d =>
    {
        var matching = PlatformRows(d, filter);
        var rows = matching.Select(m => m.Row).ToList();
        var captured = rows.Where(r => CapturedStatuses.Contains(r.Status)).ToList();
        var invoiced = matching.Where(m => m.Row.InvoiceNumber.Length > 0).Select(m => m.Checkout).ToList();
        var refunds = captured.Where(r => r.Status == "Refunded").ToList();
        var gross = captured.Sum(r => r.Captured);
        var refunded = refunds.Sum(r => r.Refunded ?? 0);
        return new PlatformBillingOverview
        {
            TestMode = filter.TestMode,
            Currency = filter.Currency,
            GrossCaptured = gross,
            RecordedRefunds = refunded,
            NetCollected = gross - refunded,
            InvoicedSubtotal = invoiced.Sum(c => c.Subtotal),
            InvoicedTax = invoiced.Sum(c => c.Tax),
            PaidClients = captured.Select(r => r.ClientTenantId).Distinct().Count(),
            CapturedPayments = captured.Count,
            ReviewPayments = captured.Count(r => r.Status == "ReviewRequired"),
            UnknownRefunds = refunds.Count(r => r.Refunded is null),
            Total = rows.Count,
            Payments = rows.Skip((Math.Max(1, filter.Page) - 1) * filter.PageSize).Take(filter.PageSize).ToList(),
            Plans = Groups(captured, r => r.PlanName),
            Months = Groups(captured.OrderBy(r => r.RecordedAt), r => (r.RecordedAt + IndiaOffset).ToString("MMM yyyy", CultureInfo.InvariantCulture)),
        };
    });

    /// <summary>Every payment row matching the filter as CSV, newest first.</summary>
    public byte[] PlatformExport(PlatformBillingFilter filter) => Read(d =>
    {
        var csv = new StringBuilder("Client,Client code,Plan,Cycle,Recorded (India time),Status,Invoice,Payment,Currency,Order total,Captured,Refunded,Email,SMS\n");
        foreach (var (r, _) in PlatformRows(d, filter))
        {
            string[] cells =
            [
                r.ClientName, r.ClientCode, r.PlanName, r.BillingCycle,
                (r.RecordedAt + IndiaOffset).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture), r.Status,
                r.InvoiceNumber, r.PaymentId, filter.Currency, Number(r.Total), Number(r.Captured),
                r.Refunded is { } refund ? Number(refund) : "", r.EmailStatus, r.SmsStatus,
            ];
            csv.AppendJoin(',', cells.Select(Csv)).Append('\n');
        }
        return Encoding.UTF8.GetBytes(csv.ToString());
    });

    public PaymentNotificationReadiness NotificationReadiness() => Read(d =>
    {
        var channels = NoticeChannels(d).ToDictionary(c => c.Channel, c => c.Ready);
        return new PaymentNotificationReadiness
        {
            Mode = channels.Values.Any(ready => ready) ? "Automatic" : "Queued until set up",
            EmailReady = channels["Email"],
            SmsReady = channels["SMS"],
            EmailDetail = channels["Email"] ? $"Receipts are sent from {d.SubscriptionBilling.EmailSender}." : "Set the sender address to email receipts.",
            SmsDetail = channels["SMS"] ? "Receipts are sent through the SMS provider." : "Connect the SMS provider and make the 'Payment received' mapping ready.",
        };
    });

    public List<PaymentNotificationDto> PaymentNotifications(Guid checkoutId)
        => Read(d => d.PaymentNotifications.Where(n => n.CheckoutId == checkoutId).OrderBy(n => n.Channel).ToList());

    /// <summary>Sends a failed or waiting notice again (up to five attempts); else the status and reason.</summary>
    public (PaymentNotificationDto? Notice, int Status, string Error) RetryNotice(Guid id) => Write(d =>
    {
        var notice = d.PaymentNotifications.FirstOrDefault(n => n.Id == id);
        if (notice is null) return (null, StatusCodes.Status404NotFound, "The notice was not found.");
        if (notice.Status is not ("Failed" or "WaitingConfiguration") || notice.Attempts >= 5)
            return (null, StatusCodes.Status409Conflict, "Only a failed or waiting notice can be retried, up to five attempts.");
        var ready = NoticeChannels(d).First(c => c.Channel == notice.Channel).Ready;
        notice.Attempts++;
        notice.UpdatedAt = UtcNow;
        notice.Status = ready ? "Accepted" : "WaitingConfiguration";
        notice.Detail = ready ? "Receipt handed to the provider." : $"{notice.Channel} receipts are not set up yet.";
        // Retrying only updates the notice's status, attempt count, detail and history here; no
        // email or SMS goes to any provider, and this reference is a random value made on the
        // spot.
        if (ready) notice.ProviderReference = "ref-" + Guid.NewGuid().ToString("N")[..12];
        notice.HistoryJson = History(notice.HistoryJson, notice.UpdatedAt, notice.Status);
        return (notice, 0, "");
    });

    private IEnumerable<(string Channel, bool Ready)> NoticeChannels(SeedData d)
    {
        yield return ("Email", d.SubscriptionBilling.EmailSender.Length > 0);
        yield return ("SMS", SmsReady(d, "ZB_PAYMENT_RECEIVED"));
    }

    private static string History(string json, DateTime at, string status)
    {
        var entries = json.Length > 0 ? JsonSerializer.Deserialize<List<Dictionary<string, string>>>(json)! : [];
        entries.Add(new() { ["at"] = at.ToString("O"), ["status"] = status });
        return JsonSerializer.Serialize(entries);
    }

    /// <summary>The payment rows of every workspace that match the filter, newest first, with their checkouts.</summary>
    private List<(PlatformBillingPayment Row, SubscriptionCheckoutDto Checkout)> PlatformRows(SeedData d, PlatformBillingFilter f)
    {
        var search = f.Search.Trim();
        return d.SubscriptionCheckouts
            .Select(c => (Record: c, Checkout: ToCheckout(d, c), Client: d.Clients.FirstOrDefault(x => x.Id == c.ClientTenantId)))
            .Where(x => x.Record.IsTestMode == f.TestMode && x.Checkout.Currency.Equals(f.Currency, StringComparison.OrdinalIgnoreCase))
            .Where(x => f.ClientTenantId is null || x.Record.ClientTenantId == f.ClientTenantId)
            .Where(x => f.Status.Length == 0 || x.Record.Status.Equals(f.Status, StringComparison.OrdinalIgnoreCase))
            .Where(x => f.PlanCode.Length == 0 || x.Record.PlanCode.Equals(f.PlanCode, StringComparison.OrdinalIgnoreCase))
            .Where(x => f.BillingCycle.Length == 0 || x.Record.BillingCycle.Equals(f.BillingCycle, StringComparison.OrdinalIgnoreCase))
            .Where(x => (f.MinAmount is null || x.Checkout.Total >= f.MinAmount) && (f.MaxAmount is null || x.Checkout.Total <= f.MaxAmount))
            .Where(x => search.Length == 0 || new[] { x.Client?.Name, x.Client?.Code, x.Record.InvoiceNumber, x.Record.PaymentId, x.Record.ProviderOrderId }
                .Any(v => v?.Contains(search, StringComparison.OrdinalIgnoreCase) == true))
            .Select(x => (Row: new PlatformBillingPayment
            {
                Id = x.Record.Id,
                ClientTenantId = x.Record.ClientTenantId,
                ClientCode = x.Client?.Code ?? "",
                ClientName = x.Client?.Name ?? "",
                PlanName = x.Checkout.PlanName,
                BillingCycle = x.Record.BillingCycle,
                RecordedAt = x.Checkout.PaidAt ?? x.Checkout.CreatedAt,
                Status = x.Record.Status,
                InvoiceNumber = x.Record.InvoiceNumber,
                PaymentId = x.Record.PaymentId,
                Total = x.Checkout.Total,
                Captured = CapturedStatuses.Contains(x.Record.Status) ? x.Checkout.Total : 0,
                Refunded = x.Checkout.RefundedTotal ?? 0,
                EmailStatus = NoticeStatus(d, x.Record.Id, "Email"),
                SmsStatus = NoticeStatus(d, x.Record.Id, "SMS"),
            }, x.Checkout))
            .Where(x => f.From is null || DateOnly.FromDateTime(x.Row.RecordedAt + IndiaOffset) >= f.From)
            .Where(x => f.To is null || DateOnly.FromDateTime(x.Row.RecordedAt + IndiaOffset) <= f.To)
            .OrderByDescending(x => x.Row.RecordedAt)
            .ToList();
    }

    private static string NoticeStatus(SeedData d, Guid checkoutId, string channel)
        => d.PaymentNotifications.FirstOrDefault(n => n.CheckoutId == checkoutId && n.Channel == channel)?.Status ?? "Not queued";

    private static List<PlatformBillingGroup> Groups(IEnumerable<PlatformBillingPayment> rows, Func<PlatformBillingPayment, string> key)
        => rows.GroupBy(key).Select(g => new PlatformBillingGroup { Name = g.Key, Payments = g.Count(), Amount = g.Sum(r => r.Captured) }).ToList();

    private static string Number(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

    private static string Csv(string value)
        => value.IndexOfAny([',', '"', '\n', '\r']) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
}

/// <summary>A one-page PDF of plain text lines in a built-in font (characters outside ASCII become '?').</summary>
public static class SimplePdf
{
    public static byte[] Write(IEnumerable<string> lines)
    {
        var text = new StringBuilder("BT /F1 11 Tf 16 TL 56 780 Td\n");
        foreach (var line in lines)
            text.Append('(').Append(Escape(line)).Append(") Tj T*\n");
        text.Append("ET");
        string[] objects =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
        ];
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
        foreach (var offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
        pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    private static string Escape(string line) => new(line
        .Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")
        .Select(c => c is >= ' ' and <= '~' ? c : '?').ToArray());
}
