using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using POS.Shared.Dtos;

namespace POS.Hybrid.Services;

/// <summary>
/// Anonymous until the auth service reports a user. Claims: name, user id, user_type, the role code
/// (and SuperAdmin for a super admin) as roles, and each permission code as "permission".
/// </summary>
public sealed class HybridAuthenticationStateProvider : AuthenticationStateProvider
{
    private static readonly AuthenticationState Anonymous = new(new ClaimsPrincipal(new ClaimsIdentity()));
    private AuthenticationState _state = Anonymous;

    public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(_state);

    public void NotifyUserChanged(AuthUserDto? user)
    {
        _state = user is null ? Anonymous : new AuthenticationState(new ClaimsPrincipal(CreateIdentity(user)));
        NotifyAuthenticationStateChanged(Task.FromResult(_state));
    }

    private static ClaimsIdentity CreateIdentity(AuthUserDto user)
    {
        var claims = new List<Claim>
        {
            new(ClaimTypes.Name, string.IsNullOrWhiteSpace(user.DisplayName) ? user.UserId.ToString() : user.DisplayName),
            new(ClaimTypes.NameIdentifier, user.UserId.ToString()),
            new("user_type", user.UserType)
        };
        if (!string.IsNullOrWhiteSpace(user.RoleCode)) claims.Add(new Claim(ClaimTypes.Role, user.RoleCode));
        if (string.Equals(user.UserType, "SuperAdmin", StringComparison.OrdinalIgnoreCase))
            claims.Add(new Claim(ClaimTypes.Role, "SuperAdmin"));
        claims.AddRange(user.PermissionCodes.Select(code => new Claim("permission", code)));
        return new ClaimsIdentity(claims, "POS session");
    }
}
