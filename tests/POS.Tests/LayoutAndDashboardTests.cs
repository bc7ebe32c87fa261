/*
 * Covers the route fallback for anonymous and role-lacking users, the dashboard against figures
 * fetched straight from the cloud API, and the stock recovery notice. WithUser wraps content in a
 * cascading Task of AuthenticationState, so components see the chosen principal without an
 * authentication provider. The dashboard and notice tests sign in to the running program and
 * register its clients in a bUnit context. The notice's saved command comes from a mocked
 * billing-recovery.js module.
 */
using System.Net.Http.Json;
using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using MudBlazor.Services;
using POS.Shared.Components.Common;
using POS.Shared.Components.Pages;
using POS.Shared.Components.Shared;
using POS.Shared.Dtos;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

[Collection("Device")]
public class LayoutAndDashboardTests
{
    internal static RenderFragment WithUser(ClaimsPrincipal user, RenderFragment content) => builder =>
    {
        builder.OpenComponent<CascadingValue<Task<AuthenticationState>>>(0);
        builder.AddComponentParameter(1, "Value", Task.FromResult(new AuthenticationState(user)));
        builder.AddComponentParameter(2, "ChildContent", content);
        builder.CloseComponent();
    };

    [Fact]
    public void The_route_fallback_sends_a_visitor_to_sign_in_and_tells_a_user_without_the_role()
    {
        using var visitor = new BunitContext();
        visitor.Services.AddMudServices();
        visitor.JSInterop.Mode = JSRuntimeMode.Loose;
        // A ClaimsIdentity with no authentication type is unauthenticated, so the fallback sends
        // the visitor to /login.
        visitor.Render(WithUser(new ClaimsPrincipal(new ClaimsIdentity()), b => { b.OpenComponent<RouteAuthFallback>(0); b.CloseComponent(); }));
        Assert.EndsWith("/login", visitor.Services.GetRequiredService<NavigationManager>().Uri);

        using var cashier = new BunitContext();
        cashier.Services.AddMudServices();
        cashier.JSInterop.Mode = JSRuntimeMode.Loose;
        // Giving an authentication type makes this identity signed in. Holding only CASHIER, it
        // gets a message and stays off the login page.
        var signedIn = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.Role, "CASHIER")], "test"));
        var page = cashier.Render(WithUser(signedIn, b => { b.OpenComponent<RouteAuthFallback>(0); b.CloseComponent(); }));
        Assert.Contains("not authorised", page.Markup);
        Assert.DoesNotContain("/login", cashier.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task The_dashboard_shows_the_summary_the_cloud_api_computes()
    {
        var program = await SignInTests.StartProgramAsync();
        using var scope = program.CreateScope();
        var auth = scope.ServiceProvider.GetRequiredService<IClientAuthService>();
        var login = await auth.LoginAsync(new LoginRequestDto { UserName = "cashier", Password = "Cashier@123" });
        using var http = new HttpClient { BaseAddress = new Uri(TestHost.CloudApi) };
        // The cashier's session token calls the dashboard API directly to get the figures the page
        // should show.
        http.DefaultRequestHeaders.Authorization = new("Bearer", login!.SessionToken);
        var expected = (await http.GetFromJsonAsync<DashboardSummaryDto>("api/dashboard"))!;

        using var context = new BunitContext();
        context.Services.AddMudServices();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<DashboardApiClient>());
        context.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<CurrencyDisplayService>());
        var page = context.Render<DashboardPage>();

        // The expected amount goes through the same FormatAmount with INR, so the check does not
        // depend on currency formatting.
        page.WaitForAssertion(() => Assert.Contains(CurrencyDisplayService.FormatAmount(expected.TodaySales, "INR"), page.Find(".dashboard-today-sales").TextContent), TimeSpan.FromSeconds(10));
        Assert.Contains(expected.TodayInvoices.ToString(), page.Find(".dashboard-today-invoices").TextContent);
        Assert.Contains(expected.ActiveOutlets.ToString(), page.Find(".dashboard-active-outlets").TextContent);
        // Guards against a pass where both sides show zero invoices.
        Assert.True(expected.TodayInvoices > 0);
    }

    [Fact]
    public async Task A_saved_stock_request_shows_its_notice_and_stays_saved_when_the_retry_fails()
    {
        var program = await SignInTests.StartProgramAsync();
        using var scope = program.CreateScope();
        var auth = scope.ServiceProvider.GetRequiredService<IClientAuthService>();
        await auth.LoginAsync(new LoginRequestDto { UserName = "owner", Password = "Owner@123" });
        using var context = new BunitContext();
        context.Services.AddMudServices();
        context.Services.AddSingleton(auth);
        // InventoryApiClient is built in this container from the program's factory and signed-in
        // auth, so its retry goes to the running API.
        context.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<IHttpClientFactory>());
        context.Services.AddScoped<InventoryApiClient>();
        // Interop stays strict here. The module mock answers read and records its invocations for
        // the remove check below.
        var module = context.JSInterop.SetupModule("./_content/POS.Shared/billing-recovery.js");
        // read returns this saved POST to dispatch, whatever its arguments.
        module.Setup<PendingInventoryCommand?>("read", _ => true).SetResult(new PendingInventoryCommand
        {
            Id = Guid.NewGuid(), Method = "POST", Path = "dispatch", Request = System.Text.Json.JsonSerializer.SerializeToElement(new { quantity = 2 }), SavedAt = new DateTime(2026, 12, 1, 9, 30, 0, DateTimeKind.Utc)
        });

        var notice = context.Render<InventoryRecoveryNotice>();
        notice.WaitForAssertion(() => Assert.Contains("A stock request is awaiting confirmation.", notice.Markup));
        await notice.Find("button").ClickAsync(new());

        // The API answers the retry with 404, and the notice shows the status code.
        notice.WaitForAssertion(() => Assert.Contains("HTTP 404", notice.Markup));
        // No remove call means the saved request is kept after the failed retry.
        Assert.Empty(module.Invocations.Where(i => i.Identifier == "remove"));
        Assert.Contains("01 Dec", notice.Markup);
    }
}
