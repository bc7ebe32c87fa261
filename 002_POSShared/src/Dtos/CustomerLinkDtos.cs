/*
 * Request and response shapes for a customer-facing link: a repair estimate, the decision on it,
 * and a review of that response with processing status and last error. It also covers a landing
 * header, a request carrying a mobile number, a verify request pairing ChallengeId with Code, a
 * grant expiry, a managed link entry and per-tenant, per-outlet portal settings. The types hold
 * only settable properties, and their strings start empty rather than null.
 */
namespace POS.Shared.Dtos;

public class CustomerRepairEstimateDto
{
    public decimal Amount { get; set; }
    public string Scope { get; set; } = string.Empty;
    public string Decision { get; set; } = string.Empty;
    // Starts set because the publish command takes its id from OperationId; the client renews it after success.
    public Guid OperationId { get; set; } = Guid.NewGuid();
}

public class CustomerEstimateDecisionDto
{
    public string Decision { get; set; } = string.Empty;
    /// <summary>
    /// Guid.NewGuid() runs for each new instance, so resending the same object repeats its
    /// OperationId while building a new one yields a different id.
    /// </summary>
    public Guid OperationId { get; set; } = Guid.NewGuid();
}

public class CustomerEstimateResponseReviewDto
{
    public decimal Amount { get; set; }
    public string Scope { get; set; } = string.Empty;
    public string Decision { get; set; } = string.Empty;
    public DateTime DecidedAt { get; set; }
    public string ProcessingStatus { get; set; } = string.Empty;
    public string LastError { get; set; } = string.Empty;
}

public class CustomerLinkLandingDto
{
    public string ShopName { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
}

public class CustomerLinkOtpRequestDto
{
    public string Mobile { get; set; } = string.Empty;
}

public class CustomerLinkVerifyDto
{
    public Guid ChallengeId { get; set; }
    public string Code { get; set; } = string.Empty;
}

public class CustomerLinkGrantDto
{
    public DateTime ExpiresAt { get; set; }
}

public class CustomerLinkManagedDto
{
    public string Code { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    /// <summary>
    /// Nullable, unlike CustomerLinkGrantDto.ExpiresAt, so a managed link entry can leave its
    /// expiry unset.
    /// </summary>
    public DateTime? ExpiresAt { get; set; }
}

public class CustomerPortalSettingsDto
{
    public int ClientTenantId { get; set; }
    public int OutletId { get; set; }
    public bool Enabled { get; set; }
}
