/*
 * Opens the guest table menu for outlet 1, table T1, in bUnit with the program's menu client, then
 * adds items through the item cards. OpenMenuAsync renders the menu beside a popover provider and
 * clicks past the entry screen. AddButton finds an item's add button by its displayed name. The
 * order test checks both the confirmation markup and the record written to localStorage.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using POS.Shared.Components.Pages;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>The guest's table menu with the program's menu client, against the stand-in.</summary>
[Collection("Device")]
public class DigitalMenuTests
{
    /// <summary>
    /// Returns the context for the caller to dispose. MudPopoverProvider is rendered beside the
    /// page so the page's popovers have a host in the tree.
    /// </summary>
    private static async Task<(BunitContext Context, IRenderedComponent<IComponent> Page)> OpenMenuAsync()
    {
        var scope = (await SignInTests.StartProgramAsync()).CreateScope();
        var context = new BunitContext();
        context.Services.AddMudServices();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<DigitalMenusApiClient>());
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/digital-menu/outlet/1?table=T1");
        var page = context.Render(b =>
        {
            b.OpenComponent<MudPopoverProvider>(0);
            b.CloseComponent();
            b.OpenComponent<DigitalMenuPage>(1);
            b.AddComponentParameter(2, "OutletId", 1);
            b.CloseComponent();
        });
        page.WaitForElement(".entry-menu-button", TimeSpan.FromSeconds(10)).Click();
        return (context, page);
    }

    /// <summary>
    /// Polls until an item card whose strong text equals the name has an add button, capturing the
    /// button inside the predicate; a missing item fails after ten seconds.
    /// </summary>
    private static AngleSharp.Dom.IElement AddButton(IRenderedComponent<IComponent> page, string name)
    {
        AngleSharp.Dom.IElement? button = null;
        page.WaitForState(() => (button = page.FindAll("article.digital-menu-item")
            .FirstOrDefault(item => item.QuerySelector("strong")?.TextContent == name)?.QuerySelector(".add-item-button")) is not null,
            TimeSpan.FromSeconds(10));
        return button!;
    }

    [Fact]
    public async Task A_guest_orders_from_the_table_menu_and_the_order_is_kept_in_the_browser()
    {
        var (context, page) = await OpenMenuAsync();
        await using var _ = context;

        AddButton(page, "Cold Coffee").Click();
        // Two adds of one item give an ItemCount of 2, and the expected total of 240 is what the
        // menu charges for the pair.
        AddButton(page, "Cold Coffee").Click();
        page.FindAll("button").First(button => button.TextContent.Contains("Place Order")).Click();

        page.WaitForAssertion(() => Assert.Contains("Order sent", page.Markup), TimeSpan.FromSeconds(10));
        // Single asserts that the order was written to localStorage exactly once.
        var saved = context.JSInterop.Invocations["localStorage.setItem"].Single();
        Assert.Equal("pos:last-digital-menu-order", saved.Arguments[0]);
        Assert.Contains("\"TableCode\":\"T1\",\"ItemCount\":2,\"Total\":240", (string)saved.Arguments[1]!);
        Assert.Contains("Rs 240.00", page.Find(".confirmation-grid").TextContent);
    }

    [Fact]
    public async Task A_sold_out_item_cannot_be_added_while_one_in_stock_can()
    {
        var (context, page) = await OpenMenuAsync();
        await using var _ = context;

        Assert.True(AddButton(page, "Red Velvet Pastry").HasAttribute("disabled"));
        Assert.False(AddButton(page, "Butter Croissant").HasAttribute("disabled"));
    }
}
