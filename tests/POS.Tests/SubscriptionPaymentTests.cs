/*
 * Tests the subscription payment panel and the hybrid portal launcher. The first test signs in as
 * the owner, swaps in a recording launcher, fetches the GROWTH plan and the billing status through
 * the API clients, renders the panel for an annual cycle, then clicks through and expects the
 * portal URL from the status to be opened. The second test checks which portal addresses the
 * launcher accepts.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using POS.Hybrid.Services;
using POS.Shared.Components;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>
/// Shares the Device collection, so it never runs alongside other tests that change device
/// Preferences.
/// </summary>
[Collection("Device")]
public class SubscriptionPaymentTests
{
    [Fact]
    public async Task The_payment_panel_shows_the_unpaid_checkout_and_continues_in_the_portal_the_api_names()
    {
        var (scope, context) = await PlatformPagesTests.SignInAsync("owner", "Owner@123");
        using var _ = scope;
        await using var __ = context;
        var launcher = new RecordingPortalLauncher();
        // Registered before rendering, so the panel resolves this recording instance instead of
        // the real launcher.
        context.Services.AddSingleton<ISubscriptionPortalLauncher>(launcher);
        var plan = (await scope.ServiceProvider.GetRequiredService<OwnerAdminApiClient>().GetSubscriptionPlansAsync()).Data!.First(p => p.Code == "GROWTH");
        var status = (await scope.ServiceProvider.GetRequiredService<SubscriptionBillingApiClient>().GetStatusAsync()).Data!;

        var panel = context.Render<SubscriptionPaymentPanel>(p => p.Add(x => x.Plan, plan).Add(x => x.Cycle, "Annual"));
        panel.WaitForAssertion(() => Assert.Contains("Awaiting payment", panel.Find(".billing-history").TextContent), PlatformPagesTests.Wait);
        panel.WaitForAssertion(() => Assert.Contains("India", panel.Find(".billing-location input").GetAttribute("value")), PlatformPagesTests.Wait);
        // Confirms the plan has no activated payment yet, so the panel is showing an unpaid
        // checkout.
        Assert.DoesNotContain(status.Payments, p => p.Status == "Activated" && p.PlanName == plan.Name);

        await panel.Find(".billing-primary").ClickAsync(new());
        // Expects exactly one opened address, equal to the portal URL the status API returned.
        panel.WaitForAssertion(() => Assert.Equal([status.PortalUrl], launcher.Opened), PlatformPagesTests.Wait);
    }

    [Fact]
    public async Task The_app_opens_the_portal_only_over_https_or_loopback_http()
    {
        var launcher = new HybridSubscriptionPortalLauncher();
        // A loopback HTTP address must open without throwing.
        await launcher.OpenAsync("http://127.0.0.1:5241/subscription");
        var refused = await Assert.ThrowsAsync<InvalidOperationException>(() => launcher.OpenAsync("http://billing.example/subscription"));
        Assert.StartsWith("The subscription portal must use HTTPS", refused.Message);
    }
}
