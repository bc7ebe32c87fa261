/*
 * Exercises the custom cake order pages in bUnit against the running program's API clients, signed
 * in as the owner. OwnerAsync starts the program and signs in within a scope, and Pages hands that
 * scope's clients to a fresh render context, so components call the API with the same session.
 * Each test seeds or reads orders through CustomOrdersApiClient and drives one page through its
 * markup. It then rereads the order list to confirm the status the server recorded.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using POS.Shared.Components.Pages;
using POS.Shared.Dtos;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>Custom cake orders: the studio, the order workspace, the public booking and the customer's page.</summary>
[Collection("Device")]
public class CustomOrderTests
{
    /// <summary>Outlet 1's booking key in the stand-in's seed.json.</summary>
    private static readonly Guid Channel = Guid.Parse("6f1c2f0e-8a5b-4c39-9d4e-1b2a3c4d5e61");
    /// <summary>
    /// A generous limit for waits that depend on calls to the running API.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Returns an undisposed scope signed in with the seeded owner account; the caller owns it and
    /// disposes it with using.
    /// </summary>
    private static async Task<IServiceScope> OwnerAsync()
    {
        var scope = (await SignInTests.StartProgramAsync()).CreateScope();
        var login = await scope.ServiceProvider.GetRequiredService<IClientAuthService>().LoginAsync(new LoginRequestDto { UserName = "owner", Password = "Owner@123" });
        Assert.True(login!.IsSuccess, login.Message);
        return scope;
    }

    /// <summary>
    /// Copies the scope's already-resolved clients into the bUnit container as singletons, so
    /// rendered pages reuse the signed-in session instead of building clients of their own. Loose
    /// JS interop answers MudBlazor's script calls with defaults.
    /// </summary>
    private static BunitContext Pages(IServiceScope scope)
    {
        var context = new BunitContext();
        context.Services.AddMudServices();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        foreach (var type in new[] { typeof(IClientAuthService), typeof(CustomOrdersApiClient), typeof(OwnerAdminApiClient), typeof(ProductsApiClient), typeof(CustomerDocumentsApiClient) })
            context.Services.AddSingleton(type, scope.ServiceProvider.GetRequiredService(type));
        return context;
    }

    /// <summary>A counter order at outlet 1, priced before 5% tax, promised in the given days.</summary>
    private static async Task<CustomOrderSummary> CounterOrderAsync(CustomOrdersApiClient api, string name, int days = 3, decimal price = 1000)
    {
        // For example, days 3 promises the order for 15:00 local time three days from today.
        var draft = new NativeCustomOrderDraft { CustomerName = name, Mobile = "9845012345", Flavour = "Red velvet", Price = price, PromiseLocal = DateTime.Today.AddDays(days).AddHours(15) };
        Assert.True((await api.CreateAsync(1, draft.Staff(Guid.NewGuid(), 101, 5, DateTime.UtcNow, true, true))).IsSuccess);
        // The order is found by customer name, so each test must use a name no other order has; a
        // duplicate makes Single throw.
        return (await api.ListAsync(1)).Data!.Single(o => o.CustomerName == name);
    }

    /// <summary>
    /// Rereads outlet 1's list from the API, so the status reflects what the server stored rather
    /// than page state.
    /// </summary>
    private static async Task<string> StatusAsync(CustomOrdersApiClient api, Guid id) => (await api.ListAsync(1)).Data!.Single(o => o.Id == id).Status;

    [Fact]
    public async Task The_studio_board_shows_the_outlets_orders_and_saves_a_new_counter_order()
    {
        using var scope = await OwnerAsync();
        var api = scope.ServiceProvider.GetRequiredService<CustomOrdersApiClient>();
        // Read before rendering to give the number of cards the board should show.
        var orders = (await api.ListAsync(1)).Data!;
        await using var context = Pages(scope);

        var page = context.Render<CustomCakeOrdersPage>();
        page.WaitForAssertion(() => Assert.Equal(orders.Count, page.FindAll(".order-card").Count), Wait);
        Assert.All(orders, o => Assert.Contains(o.OrderNumber, page.Markup));

        page.Find(".primary-action").Click();
        page.WaitForElement(".order-drawer", Wait);
        // The name is typed in mixed case; the check below finds the order as STUDIO INTAKE.
        page.Find(".order-drawer input[placeholder='ENTER FULL NAME']").Input("Studio Intake");
        page.Find(".order-drawer input[placeholder='10-digit mobile number']").Input("9845011223");
        page.Find(".order-drawer button.continue").Click();
        // One more card shows that the board reloaded after the drawer saved.
        page.WaitForAssertion(() => Assert.Equal(orders.Count + 1, page.FindAll(".order-card").Count), Wait);
        Assert.Equal("Draft", (await api.ListAsync(1)).Data!.Single(o => o.CustomerName == "STUDIO INTAKE").Status);
    }

    [Fact]
    public async Task Saving_a_quote_in_the_workspace_makes_the_order_quoted()
    {
        using var scope = await OwnerAsync();
        var api = scope.ServiceProvider.GetRequiredService<CustomOrdersApiClient>();
        var order = await CounterOrderAsync(api, "Workspace Quote");
        await using var context = Pages(scope);

        var workspace = context.Render<CustomOrderWorkspace>(p => p.Add(x => x.Order, order).Add(x => x.OutletId, 1));
        workspace.WaitForElement(".workspace-tabs", Wait);
        workspace.FindAll(".workspace-tabs button").Single(b => b.TextContent == "Quote").Click();
        workspace.WaitForAssertion(() => Assert.Contains("Save quote", workspace.Markup), Wait);
        workspace.FindAll("button").Single(b => b.TextContent == "Save quote").Click();

        workspace.WaitForAssertion(() => Assert.Equal("Quoted", workspace.Find(".order-context span").TextContent), Wait);
        Assert.Equal("Quoted", await StatusAsync(api, order.Id));
    }

    [Fact]
    public async Task A_booking_sent_through_the_four_steps_appears_on_the_studio_board()
    {
        using var scope = await OwnerAsync();
        var api = scope.ServiceProvider.GetRequiredService<CustomOrdersApiClient>();
        await using var context = Pages(scope);

        // Navigation comes first, so the page finds the booking key in the URI when it
        // initialises.
        context.Services.GetRequiredService<NavigationManager>().NavigateTo($"/cake-order?key={Channel}");
        var page = context.Render<CakeOrderBookingPage>();
        // The button is looked up on every call because each re-render can replace the footer
        // button.
        IElement Next() => page.Find("footer.form-footer button.primary-button");
        page.WaitForElement(".booking-outlet", Wait);
        Assert.True(Next().HasAttribute("disabled"));
        page.Find(".wide-label input").Input("Meher");
        page.WaitForAssertion(() => Assert.False(Next().HasAttribute("disabled")), Wait);
        // Three clicks advance through the middle steps; the fourth, after the contact fields,
        // sends the booking.
        Next().Click();
        Next().Click();
        Next().Click();
        page.Find("input[placeholder='Your name']").Input("Online Booker");
        page.Find("input[placeholder='10-digit mobile']").Input("9876543210");
        Next().Click();

        page.WaitForElement(".success-screen", Wait);
        var booked = (await api.ListAsync(1)).Data!.Single(o => o.CustomerName == "Online Booker");
        // The name entered on the first step becomes the design title: Meher gives "Birthday cake
        // for Meher".
        Assert.Equal(("Enquiry", "Online", "Birthday cake for Meher"), (booked.Status, booked.Source, booked.DesignTitle));
    }

    [Fact]
    public async Task The_customer_accepting_the_quote_confirms_the_order_for_the_studio()
    {
        using var scope = await OwnerAsync();
        var api = scope.ServiceProvider.GetRequiredService<CustomOrdersApiClient>();
        var order = await CounterOrderAsync(api, "Customer Accepts");
        var detail = (await api.DetailsAsync(1, order.Id)).Data!;
        // Quoting through the API first puts the order in the state where the customer page offers
        // acceptance.
        Assert.True((await api.QuoteAsync(1, new(Guid.NewGuid(), order.Id, detail.UpdatedAtUtc, 1200, 600, 0, 101, "", ""))).IsSuccess);
        await using var context = Pages(scope);

        // The customer page is reached by the order's CustomerToken, not by its id.
        var page = context.Render<CustomOrderCustomerPage>(p => p.Add(x => x.Token, detail.CustomerToken));
        page.WaitForAssertion(() => Assert.Contains("Accept this quote", page.Markup), Wait);
        page.FindAll("button").Single(b => b.TextContent == "Accept this quote").Click();

        page.WaitForElement(".success", Wait);
        Assert.Equal("Confirmed", await StatusAsync(api, order.Id));
    }
}
