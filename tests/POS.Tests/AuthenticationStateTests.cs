/*
 * Puts HybridAuthenticationStateProvider through four states in turn: signed out, a client
 * cashier, a super-admin, and signed out again. For each state it checks the ClaimsPrincipal the
 * provider builds: the name, the roles, the user_type claim and one permission claim per
 * permission code.
 */
using POS.Hybrid.Services;
using POS.Shared.Dtos;
using Xunit;

namespace POS.Tests;

public class AuthenticationStateTests
{
    [Fact]
    public async Task Claims_carry_the_role_user_type_and_permissions_the_pages_test()
    {
        var provider = new HybridAuthenticationStateProvider();
        Assert.False((await provider.GetAuthenticationStateAsync()).User.Identity!.IsAuthenticated);

        provider.NotifyUserChanged(new AuthUserDto { UserId = 3, DisplayName = "Ravi", UserType = "ClientUser", RoleCode = "CASHIER", PermissionCodes = ["masters.products.manage"] });
        // Each principal is captured before the next NotifyUserChanged call. The assertions below
        // therefore check what each user produced, not the provider's latest user.
        var cashier = (await provider.GetAuthenticationStateAsync()).User;
        provider.NotifyUserChanged(new AuthUserDto { UserId = 1, UserType = "SuperAdmin", RoleCode = "SUPERADMIN", PermissionCodes = ["*"] });
        var admin = (await provider.GetAuthenticationStateAsync()).User;
        // Passing null signs the user out again. The last assertion expects an unauthenticated
        // identity after it.
        provider.NotifyUserChanged(null);

        Assert.Equal("Ravi", cashier.Identity!.Name);
        Assert.True(cashier.IsInRole("CASHIER"));
        Assert.False(cashier.IsInRole("SuperAdmin"));
        Assert.True(cashier.HasClaim("permission", "masters.products.manage"));
        Assert.True(admin.IsInRole("SuperAdmin"));
        Assert.Equal("SuperAdmin", admin.FindFirst("user_type")!.Value);
        Assert.True(admin.HasClaim("permission", "*"));
        Assert.False((await provider.GetAuthenticationStateAsync()).User.Identity!.IsAuthenticated);
    }
}
