/*
 * Starts the program, signs the owner account in, and renders CashCountReconciliationPanel in its
 * own bUnit context. That context is wired to the program's FinancialAccountsApiClient, so the
 * panel's posts reach the running API. The local Count helper fills the amount, reason and
 * confirmation checkbox and presses the filled button. Each outcome is then read from the last
 * snackbar. The Device collection keeps this test from running in parallel with other tests in
 * that collection.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using POS.Shared.Components.Pages;
using POS.Shared.Dtos;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>The cash count panel posting through the program's client to the cloud API stand-in.</summary>
[Collection("Device")]
public class CashCountReconciliationTests
{
    [Fact]
    public async Task A_physical_count_posts_the_variance_against_the_cash_ledger_once_a_reason_is_given()
    {
        var program = await SignInTests.StartProgramAsync();
        using var scope = program.CreateScope();
        // The login runs in the same scope that later supplies FinancialAccountsApiClient, so the
        // panel's requests carry that session.
        await scope.ServiceProvider.GetRequiredService<IClientAuthService>().LoginAsync(new LoginRequestDto { UserName = "owner", Password = "Owner@123" });
        await using var context = new BunitContext();
        context.Services.AddMudServices();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<FinancialAccountsApiClient>());
        context.Render<MudPopoverProvider>();
        // The ledger balance is 5250, which every count below is compared against.
        FinancialAccountDto[] accounts = [new() { Id = 1, OutletId = 1, Code = "CASH", Name = "Drawer", Balance = 5250, IsActive = true }];
        var panel = context.Render<CashCountReconciliationPanel>(p => p
            .Add(x => x.Accounts, accounts)
            .Add(x => x.Outlets, [(1, "Indiranagar")]));
        var snackbar = context.Services.GetRequiredService<ISnackbar>();

        void Count(decimal amount, string reason)
        {
            panel.Find(".cash-count-grid input[role=spinbutton]").Change(amount.ToString());
            panel.Find("textarea").Change(reason);
            panel.Find("input[type=checkbox]").Change(true);
            panel.Find("button.mud-button-filled").Click();
        }

        // A reason of a single space is treated as missing, so the validation message is shown and
        // nothing is posted.
        Count(5000, " ");
        Assert.Equal("Select the outlet cash account, enter the physical count and provide the audit reason.", snackbar.ShownSnackbars.Last().Message);
        Count(5000, "Counted by the manager at close");
        // The count of 5000 against the 5250 balance posts a shortage of 250. The result can only
        // be checked once the post has completed, so the check waits.
        panel.WaitForAssertion(() => Assert.Equal("Cash shortage of ₹250.00 posted with a balanced audit trail.", snackbar.ShownSnackbars.Last().Message), TimeSpan.FromSeconds(10));
        Assert.Contains("₹ 5,000.00", panel.Find(".cash-count-result").TextContent);
        // The same 5000 is now expected to match. The panel therefore compares against the ledger
        // after the first adjustment, not the 5250 it was given.
        Count(5000, "Recount");
        panel.WaitForAssertion(() => Assert.Equal("Physical cash already matches the ledger; no adjustment was posted.", snackbar.ShownSnackbars.Last().Message), TimeSpan.FromSeconds(10));
        Assert.Contains("matched", panel.Find(".cash-count-result").ClassName);
    }
}
