/*
 * Data shapes for SMS messaging: platform access grants, per-outlet switches, monthly quota and
 * spend, owner-facing usage summaries, provider routing and audit entries, along with customer
 * document views and SMS one-time-code requests. Most types hold only data; the logic lives in a
 * few computed properties (LowBalance, RemainingSegments) that derive state from their sibling
 * fields. Read and save shapes come in pairs: SmsServiceSettingsDto with SmsAccessSaveDto, and
 * SmsOperationsDto with SmsOperationsSaveDto. Each save shape carries a narrower set of fields
 * than the matching read shape.
 */
using System.ComponentModel.DataAnnotations;

namespace POS.Shared.Dtos;

/// <summary>
/// Combines tenant-level switches with per-module grants keyed by ModuleCode and per-outlet flags,
/// so one object describes access at tenant, module and outlet level.
/// </summary>
public sealed class SmsServiceSettingsDto
{
    public bool ScheduledGranted { get; set; }
    public bool ScheduledSubscriptionAllowed { get; set; }
    public bool AutomaticRemindersEnabled { get; set; }
    public int ClientTenantId { get; set; }
    public bool Granted { get; set; }
    public bool Enabled { get; set; }
    public bool SubscriptionAllowed { get; set; }
    public List<SmsModuleGrantDto> Modules { get; set; } = [];
    public List<SmsOutletSettingDto> Outlets { get; set; } = [];
}

public sealed class SmsModuleGrantDto
{
    public string ModuleCode { get; set; } = "";
    public bool Granted { get; set; }
}

/// <summary>
/// Holds only the tenant id, the two grant flags and the module grants, so Enabled,
/// SubscriptionAllowed, AutomaticRemindersEnabled and outlet flags from the settings shape cannot
/// be changed through it.
/// </summary>
public sealed class SmsAccessSaveDto
{
    public bool ScheduledGranted { get; set; }
    public int ClientTenantId { get; set; }
    public bool Granted { get; set; }
    public List<SmsModuleGrantDto> Modules { get; set; } = [];
}

public sealed class SmsOutletSettingDto
{
    public int OutletId { get; set; }
    public string Name { get; set; } = "";
    public bool Enabled { get; set; }
    public bool ScheduledEnabled { get; set; }
}

public sealed class CustomerDocumentDto
{
    public string Title { get; set; } = "";
    public string Number { get; set; } = "";
    public string ShopName { get; set; } = "";
    public DateTime Date { get; set; }
    public string Status { get; set; } = "";
    public string Device { get; set; } = "";
    public string ReportedIssue { get; set; } = "";
    public DateTime? ExpectedDeliveryAt { get; set; }
    /// <summary>
    /// CustomOrder and Estimate have no initializer, unlike the lists, so they stay null unless
    /// assigned; callers must null-check them before reading nested fields.
    /// </summary>
    public CustomerOrderDetailsDto CustomOrder { get; set; }
    public decimal Advance { get; set; }
    public List<CustomerDocumentLineDto> Lines { get; set; } = [];
    public CustomerRepairEstimateDto Estimate { get; set; }
    public List<CustomerRepairEventDto> RepairEvents { get; set; } = [];
    public bool IsFinal { get; set; }
    public decimal Subtotal { get; set; }
    public decimal Discount { get; set; }
    public decimal Tax { get; set; }
    public decimal Total { get; set; }
    public decimal Paid { get; set; }
    public decimal Balance { get; set; }
    public bool IsRefund { get; set; }
}

public sealed class CustomerOrderDetailsDto
{
    public string ApprovalStatus { get; set; } = "";
    public string DesignTitle { get; set; } = "";
    public string Flavour { get; set; } = "";
    public string CakeMessage { get; set; } = "";
    public string FulfilmentType { get; set; } = "";
    public decimal WeightKg { get; set; }
    public decimal DeliveryFee { get; set; }
    public List<CustomerDocumentOrderLineDto> Lines { get; set; } = [];
    public string ProofStatus { get; set; } = "";
    public List<CustomOrderPhoto> Proofs { get; set; } = [];
    public string InvoiceNumber { get; set; } = "";
    public DateTime UpdatedAtUtc { get; set; }
    public List<CustomOrderReceipt> Payments { get; set; } = [];
}

/// <summary>
/// This record and CustomerDocumentLineDto have identical members but are distinct types, so one
/// cannot be passed where the other is expected; being records, each compares by value across all
/// four fields.
/// </summary>
public sealed record CustomerDocumentOrderLineDto(string Description,
    decimal Quantity, decimal UnitPrice, decimal Total);

public sealed record CustomerDocumentLineDto(string Description,
    decimal Quantity, decimal UnitPrice, decimal Total);

public sealed class CustomerRepairEventDto
{
    public DateTime Date { get; set; }
    public string Status { get; set; } = "";
}

public sealed class SmsOtpRequestDto
{
    public string UserName { get; set; } = "";
    /// <summary>
    /// A request that omits Purpose gets "PasswordReset".
    /// </summary>
    public string Purpose { get; set; } = "PasswordReset";
}

public sealed class SmsOtpChallengeDto
{
    public Guid ChallengeId { get; set; }
    /// <summary>
    /// The default text reads the same whether or not the account has a mobile number, so the reply
    /// alone does not reveal that.
    /// </summary>
    public string Message { get; set; } =
        "If this account has a registered mobile number, a code will be sent shortly.";
}

public sealed class SmsPreferenceDto
{
    public int OutletId { get; set; }
    public string TemplateCode { get; set; } = "";
    /// <summary>
    /// Defaults to true, so a preference sent without Enabled counts as switched on.
    /// </summary>
    public bool Enabled { get; set; } = true;
}

public sealed class SmsOperationsDto
{
    public bool ScheduledIncluded { get; set; }
    public int ClientTenantId { get; set; }
    public int MonthlySegments { get; set; }
    public decimal? SegmentPrice { get; set; }
    public decimal MonthlySpendLimit { get; set; }
    public int UsedSegments { get; set; }
    public decimal ReservedCost { get; set; }
    /// <summary>
    /// True when the plan is unconfigured (zero segments, no price or zero spend limit) or when
    /// either usage reaches 80%. Example: MonthlySegments 1000 with UsedSegments 800 gives 800
    /// &gt;= 800, so true; with UsedSegments 799, limit 500 and ReservedCost 399 it is false, since
    /// 399 &lt; 400.
    /// </summary>
    public bool LowBalance => MonthlySegments == 0 || SegmentPrice is null ||
        MonthlySpendLimit == 0 || UsedSegments >= MonthlySegments * .8m ||
        ReservedCost >= MonthlySpendLimit * .8m;
    public List<SmsModuleGrantDto> PlanModules { get; set; } = [];
    public string PlanCode { get; set; } = "";
    public List<SmsPreferenceDto> Preferences { get; set; } = [];
    public List<SmsAuditDto> Audit { get; set; } = [];
}

public sealed class SmsOperationsSaveDto
{
    public int ClientTenantId { get; set; }
    public decimal MonthlySpendLimit { get; set; }
    public List<SmsPreferenceDto> Preferences { get; set; } = [];
}

public sealed class SmsPlanLimitDto
{
    public string PlanCode { get; set; } = "";
    /// <summary>
    /// NotMapped keeps Entity Framework from binding PlanModules and ScheduledIncluded to columns;
    /// only PlanCode, MonthlySegments and SegmentPrice take part in mapping.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Schema.NotMapped]
    public List<SmsModuleGrantDto> PlanModules { get; set; }
    [System.ComponentModel.DataAnnotations.Schema.NotMapped]
    public bool? ScheduledIncluded { get; set; }
    public int MonthlySegments { get; set; }
    public decimal? SegmentPrice { get; set; }
}

public sealed class SmsTestRequestDto
{
    public int ClientTenantId { get; set; }
    public int? OutletId { get; set; }
}

public sealed class SmsOwnerUsageDto
{
    public bool Enabled { get; set; }
    public bool SubscriptionAllowed { get; set; }
    public bool ProviderAvailable { get; set; }
    public int MonthlySegments { get; set; }
    public int UsedSegments { get; set; }
    /// <summary>
    /// Clamped at zero, so overuse never shows as negative: 100 monthly with 130 used gives 0, not
    /// -30.
    /// </summary>
    public int RemainingSegments => Math.Max(0, MonthlySegments - UsedSegments);
    public decimal MonthlySpendLimit { get; set; }
    public decimal ReservedCost { get; set; }
    public string PlanCode { get; set; } = "";
    public List<SmsOwnerScopeDto> Scopes { get; set; } = [];
    public List<SmsOwnerMessageDto> Messages { get; set; } = [];
}

/// <summary>
/// Nests outlet, then module, then notification; Enabled exists only at the outlet and notification
/// levels, and modules are identified only by Name.
/// </summary>
public sealed class SmsOwnerScopeDto
{
    public int OutletId { get; set; }
    public string Name { get; set; } = "";
    public bool Enabled { get; set; }
    public List<SmsOwnerModuleDto> Modules { get; set; } = [];
}

public sealed class SmsOwnerModuleDto
{
    public string Name { get; set; } = "";
    public List<SmsOwnerNotificationDto> Notifications { get; set; } = [];
}

public sealed class SmsOwnerNotificationDto
{
    public string Name { get; set; } = "";
    public bool Enabled { get; set; }
}

/// <summary>
/// HasApiKey is a separate property from ApiKey, so it can report that a key exists while ApiKey is
/// empty; nothing here keeps the two in step.
/// </summary>
public sealed class SmsProviderConfigDto
{
    public bool Enabled { get; set; }
    public string Provider { get; set; } = "MSG91";
    public List<string> AvailableProviders { get; set; } = [];
    public string ApiKey { get; set; } = "";
    public bool HasApiKey { get; set; }
    public bool LocalOverride { get; set; }
    public List<SmsProviderRouteDto> Routes { get; set; } = [];
}

public sealed class SmsProviderRouteDto
{
    public string Code { get; set; } = "";
    public string ProviderTemplateId { get; set; } = "";
    public bool Enabled { get; set; }
    /// <summary>
    /// Each route lists its variable names as an ordered array, defaulting to empty rather than
    /// null.
    /// </summary>
    public string[] VariableNames { get; set; } = [];
}

public sealed class SmsSetupDto
{
    public string Header { get; set; } = "";
    public string PublicBaseUrl { get; set; } = "";
    public bool CanManageRegistration { get; set; }
}

public sealed class SmsAuditDto
{
    public DateTime CreatedAt { get; set; }
    public string Action { get; set; } = "";
    public string Detail { get; set; } = "";
}

public sealed class SmsOwnerMessageDto
{
    public string TemplateCode { get; set; } = "";
    public string Mobile { get; set; } = "";
    public string Status { get; set; } = "";
}
