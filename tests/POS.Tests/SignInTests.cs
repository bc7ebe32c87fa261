/*
 * These tests sign in through the app's real service container against the local API.
 * StartProgramAsync stores the API address in Preferences, builds a fresh container and
 * initialises connectivity before returning. A second call therefore acts as an app restart that
 * has to restore the session from device storage. Because Preferences and SecureStorage are
 * shared, the class is in the Device collection.
 */
using Bunit;
using Microsoft.Maui.Storage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using POS.Hybrid;
using POS.Hybrid.Components;
using POS.Shared.Dtos;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>Sign-in through the program's own service wiring against the cloud API stand-in.</summary>
[Collection("Device")]
public class SignInTests
{
    public static async Task<IServiceProvider> StartProgramAsync(string? cloudApi = null)
    {
        // Set before the container is built so the new services read this address. The next call
        // overwrites it, which lets callers switch between APIs.
        Preferences.Default.Set("pos.outlet.cloud-api-base-url", cloudApi ?? TestHost.CloudApi);
        var services = MauiProgram.CreateMauiApp().Services;
        await services.GetRequiredService<IOutletConnectivityService>().InitialiseAsync();
        return services;
    }

    [Fact]
    public async Task A_wrong_password_gets_the_api_message_and_the_right_one_signs_in_until_sign_out()
    {
        var services = await StartProgramAsync();
        using var scope = services.CreateScope();
        var auth = scope.ServiceProvider.GetRequiredService<IClientAuthService>();
        var state = services.GetRequiredService<AuthenticationStateProvider>();

        var refused = await auth.LoginAsync(new LoginRequestDto { UserName = "owner", Password = "not-it" });
        var accepted = await auth.LoginAsync(new LoginRequestDto { UserName = "owner", Password = "Owner@123" });
        var principal = (await state.GetAuthenticationStateAsync()).User;

        Assert.False(refused!.IsSuccess);
        Assert.Equal("The user name or password is incorrect.", refused.Message);
        Assert.True(accepted!.IsSuccess);
        Assert.True(principal.IsInRole("OWNER"));
        Assert.Equal(ClientSessionModes.CloudAuthenticated, auth.SessionStatus.Mode);
        // The token must be kept in secure storage and never in plain preferences.
        Assert.Equal(accepted.SessionToken, await SecureStorage.Default.GetAsync("pos.session.token"));
        Assert.Equal("", Preferences.Default.Get("pos.session.token", ""));

        // A new container restores the same user from the stored token.
        using (var restart = (await StartProgramAsync()).CreateScope())
        {
            var restored = await restart.ServiceProvider.GetRequiredService<IClientAuthService>().GetCurrentUserAsync();
            Assert.Equal(accepted.User!.UserId, restored!.UserId);
        }

        await auth.LogoutAsync();
        // After sign-out, a restart must find no stored user, and the original provider reports no
        // authenticated user.
        using var afterSignOut = (await StartProgramAsync()).CreateScope();
        Assert.Null(await afterSignOut.ServiceProvider.GetRequiredService<IClientAuthService>().GetCurrentUserAsync());
        Assert.False((await state.GetAuthenticationStateAsync()).User.Identity!.IsAuthenticated);
    }

    [Fact]
    public async Task A_session_restore_that_throws_still_gives_way_to_the_router()
    {
        using var scope = (await StartProgramAsync()).CreateScope();
        await using var context = PlatformPagesTests.ContextOf(scope.ServiceProvider);
        // Replaces the program's auth service with one whose session restore throws. The router
        // must still render the pricing page rather than stay on "Restoring session".
        context.Services.AddSingleton<IClientAuthService>(new UnreadableSessionAuth());
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/pricing");

        var routes = context.Render<Routes>();

        routes.WaitForAssertion(() => Assert.NotEmpty(routes.FindAll(".mkt-plan-card")), PlatformPagesTests.Wait);
        Assert.DoesNotContain("Restoring session", routes.Markup);
    }
}
