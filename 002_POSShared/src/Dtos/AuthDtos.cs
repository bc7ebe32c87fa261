/*
 * Carry sign-in data: the request a device sends with credentials and app details, the result with
 * a session token and expiry, and the signed-in user. HybridAuthenticationStateProvider turns that
 * user's name, id, type, role and permission codes into claims.
 */
namespace POS.Shared.Dtos;

public class AuthUserDto
{
    public int UserId { get; set; }
    public int? StaffUserId { get; set; }
    /// <summary>
    /// When this is blank, the claims provider uses UserId as the name claim.
    /// </summary>
    public string? DisplayName { get; set; }
    public string UserType { get; set; } = string.Empty;
    public int? ClientTenantId { get; set; }
    public string ClientName { get; set; } = string.Empty;
    public string RoleCode { get; set; } = string.Empty;
    public string RoleName { get; set; } = string.Empty;
    /// <summary>
    /// Each code becomes one "permission" claim.
    /// </summary>
    public List<string> PermissionCodes { get; set; } = [];
    public List<int> OutletIds { get; set; } = [];
}

public class LoginRequestDto
{
    public string UserName { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string DeviceId { get; set; } = string.Empty;
    public string DeviceName { get; set; } = string.Empty;
    public string AppCode { get; set; } = string.Empty;
    public string AppVersion { get; set; } = string.Empty;
    public string Platform { get; set; } = string.Empty;
    public string HubRole { get; set; } = string.Empty;
}

public class LoginResultDto
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; } = string.Empty;
    public string? SessionToken { get; set; }
    public AuthUserDto? User { get; set; }
    public DateTime ExpiresAt { get; set; }
}
