/*
 * Renders the public marketing, support, solution and terms pages through the app's Routes
 * component, and renders the mobile POS notice page on its own. The tests check links, branding
 * images, the billing toggle and navigation. The first test reuses the started program's services
 * through PlatformPagesTests.ContextOf. It moves between pages with the NavigationManager and
 * waits after each move for the new page's content before checking it.
 */
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using POS.Hybrid.Components;
using POS.Shared.Components.Pages;
using Xunit;

namespace POS.Tests;

[Collection("Device")]
public class PublicPagesTests
{
    [Fact]
    public async Task The_marketing_and_terms_pages_render_in_the_sign_in_layout_with_their_links()
    {
        using var scope = (await SignInTests.StartProgramAsync()).CreateScope();
        await using var context = PlatformPagesTests.ContextOf(scope.ServiceProvider);
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        // The route is set before Routes renders, so the first render is the pricing page.
        navigation.NavigateTo("/pricing");
        var routes = context.Render<Routes>();
        routes.WaitForAssertion(() => Assert.NotEmpty(routes.FindAll(".mkt-plan-card")), PlatformPagesTests.Wait);

        // Gathers every anchor href on the pricing page. The set must contain all the listed site
        // links and both plan contact links.
        var links = routes.FindAll("a").Select(a => a.GetAttribute("href")).ToHashSet();
        Assert.Superset(new HashSet<string?> {"/", "/solutions/restaurant-pos", "/solutions/retail-pos", "/solutions/inventory-management", "/solutions/gst-billing",
            "/solutions/multi-outlet-pos", "/pricing", "/support", "/contact", "/login", "/terms-and-conditions",
            "/contact?plan=TRIAL&cycle=Trial", "/contact?plan=BUSINESS&cycle=Annual" }, links);
        Assert.Equal("/branding/galdano-wordmark-dark.svg", routes.Find(".mkt-brand img").GetAttribute("src"));
        // No app navigation menu appears, as expected in the sign-in layout.
        Assert.Empty(routes.FindAll(".mud-navmenu"));

        // Switching to monthly changes the business plan link's cycle, while the trial link keeps
        // cycle=Trial.
        await routes.FindAll(".mkt-billing-toggle button").First(b => b.TextContent == "MONTHLY").ClickAsync(new());
        Assert.Contains("/contact?plan=BUSINESS&cycle=Monthly", routes.FindAll(".mkt-plan-action").Select(a => a.GetAttribute("href")));
        Assert.Contains("/contact?plan=TRIAL&cycle=Trial", routes.FindAll(".mkt-plan-action").Select(a => a.GetAttribute("href")));

        navigation.NavigateTo("/support");
        routes.WaitForAssertion(() => Assert.Contains("Customer support", routes.Find(".mkt-eyebrow").TextContent), PlatformPagesTests.Wait);
        // The plan cards are gone, which confirms the support page replaced the pricing page.
        Assert.Empty(routes.FindAll(".mkt-plan-card"));
        // An unknown solution slug still renders a solution page, and its eyebrow text mentions
        // restaurant.
        navigation.NavigateTo("/solutions/no-such-solution");
        routes.WaitForAssertion(() => Assert.Contains("restaurant", routes.Find(".mkt-eyebrow").TextContent, StringComparison.OrdinalIgnoreCase), PlatformPagesTests.Wait);

        navigation.NavigateTo("/terms-and-conditions");
        routes.WaitForAssertion(() => Assert.Equal("Terms and Conditions", routes.Find(".policy-page h1").TextContent), PlatformPagesTests.Wait);
        // The policy page's logo uses a relative path without the leading slash that the marketing
        // header uses.
        Assert.Equal("branding/galdano-wordmark-dark.svg", routes.Find(".policy-brand img").GetAttribute("src"));
        Assert.Contains("/privacy-policy", routes.FindAll("a").Select(a => a.GetAttribute("href")));
    }

    [Fact]
    public async Task The_mobile_pos_notice_checks_the_pos_again_or_offers_sign_in()
    {
        // Rendered without the program's services. Only MudBlazor and loose JS interop are needed.
        await using var context = new BunitContext();
        context.Services.AddMudServices();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        var page = context.Render<MobilePosUnavailablePage>();
        Assert.Contains("Retail billing is not enabled for this outlet", page.Find("h1").TextContent);
        Assert.Equal("/login", page.Find(".mobile-pos-unavailable-actions a").GetAttribute("href"));

        await page.FindAll("button").Single(b => b.TextContent.Contains("Check again")).ClickAsync(new());
        var navigation = context.Services.GetRequiredService<BunitNavigationManager>();
        Assert.EndsWith("/pos", navigation.Uri);
        // "Check again" forces a full reload of /pos and replaces the current history entry
        // instead of adding one.
        Assert.True(navigation.History.First().Options is { ForceLoad: true, ReplaceHistoryEntry: true });
    }
}
