/*
 * Checks the stores that keep an unsent request on disk, or in browser storage, until its result
 * is confirmed. Most checks write with one instance and read with a fresh one over the same
 * temporary folder, so the data must live in files and not in memory. Across the stores, saving
 * identical contents again is accepted, but different contents under an id already held are
 * refused with an InvalidOperationException. The JavaScript recovery module is run under Node,
 * with localStorage kept in a JSON file between runs.
 */
using System.Diagnostics;
using System.Text.Json;
using Bunit;
using Microsoft.JSInterop;
using POS.Shared.Dtos;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>The offline stores: a saved request survives a new store instance and is never overwritten with other contents.</summary>
public class CommandStoreTests
{
    /// <summary>
    /// Each instance gets a fresh temporary folder, so every test starts with empty stores.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("pos-stores-").FullName;

    /// <summary>
    /// The command id and the invoice's CommandId are the same Guid.
    /// </summary>
    private static PendingBillingCommand Bill(Guid id, int outletId) => new() { Id = id, Invoice = new CreateInvoiceDto { CommandId = id, OutletId = outletId } };

    [Fact]
    public async Task A_billing_command_survives_a_restart_until_removed_and_keeps_its_first_contents()
    {
        var id = Guid.NewGuid();
        var saved = Bill(id, 1);
        await new FileBillingCommandStore(_folder).SaveAsync("1:ClientUser:2", saved);
        // A second instance saving identical contents under the same key is accepted.
        await new FileBillingCommandStore(_folder).SaveAsync("1:ClientUser:2", saved);

        var restarted = new FileBillingCommandStore(_folder);
        Assert.Equal(1, (await restarted.ReadAsync("1:ClientUser:2"))!.Invoice!.OutletId);
        // Commands are kept per key, so another key reads null.
        Assert.Null(await restarted.ReadAsync("1:ClientUser:3"));
        // The same id with a different outlet is refused.
        var refused = await Assert.ThrowsAsync<InvalidOperationException>(() => restarted.SaveAsync("1:ClientUser:2", Bill(id, 2)));
        Assert.Equal("The saved billing command cannot be overwritten with different contents. Recover the original request.", refused.Message);
        // A command with a different id is refused as well while one is held.
        await Assert.ThrowsAsync<InvalidOperationException>(() => restarted.SaveAsync("1:ClientUser:2", new PendingBillingCommand { Id = Guid.NewGuid(), Invoice = new CreateInvoiceDto() }));

        await restarted.RemoveAsync("1:ClientUser:2", id);
        // After removal by key and id, a fresh instance finds nothing.
        Assert.Null(await new FileBillingCommandStore(_folder).ReadAsync("1:ClientUser:2"));
    }

    [Fact]
    public async Task The_browser_billing_store_keeps_commands_through_the_recovery_module()
    {
        await using var context = new BunitContext();
        // The store loads this module by its import path, and the calls below are set up on it.
        var module = context.JSInterop.SetupModule("./_content/POS.Shared/billing-recovery.js");
        var command = Bill(Guid.NewGuid(), 1);
        module.Setup<PendingBillingCommand?>("read", "1:ClientUser:2").SetResult(command);
        module.SetupVoid("save", "1:ClientUser:2", command).SetVoidResult();
        // Any remove call throws. The store wraps the failure in an InvalidOperationException that
        // tells the user to recover the confirmed result.
        module.SetupVoid("remove", _ => true).SetException(new JSException("QuotaExceeded"));
        var store = new BrowserBillingCommandStore(context.JSInterop.JSRuntime);

        await store.SaveAsync("1:ClientUser:2", command);
        Assert.Same(command, await store.ReadAsync("1:ClientUser:2"));
        var failed = await Assert.ThrowsAsync<InvalidOperationException>(() => store.RemoveAsync("1:ClientUser:2", command.Id));

        Assert.Equal("The saved billing request could not be cleared. Recover its confirmed result before another bill.", failed.Message);
        // remove is called with the key and then the command id.
        Assert.Equal(command.Id, module.VerifyInvoke("remove").Arguments[1]);
    }

    [Fact]
    public async Task The_recovery_module_keeps_a_request_across_page_loads_and_refuses_other_contents_under_its_id()
    {
        // The module is found by walking five folders up from the test output folder to the shared
        // project.
        var module = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../002_POSShared/wwwroot/billing-recovery.js"));
        var storage = Path.Combine(_folder, "localStorage.json");
        // Writes the script to a .mjs file, runs it with a node executable from the PATH, and
        // returns what it printed. The output is the JSON of the script's return value, or the
        // error message if it threw.
        string Run(string script)
        {
            // Each run is a new page load: localStorage is read from and written back to one file.
            var program = $$"""
                import fs from 'fs';
                const file = {{JsonSerializer.Serialize(storage)}};
                const data = fs.existsSync(file) ? JSON.parse(fs.readFileSync(file, 'utf8')) : {};
                globalThis.localStorage = { getItem: k => data[k] ?? null, setItem: (k, v) => { data[k] = String(v); }, removeItem: k => { delete data[k]; } };
                const store = await import({{JsonSerializer.Serialize(new Uri(module).AbsoluteUri)}});
                let out;
                try { out = JSON.stringify(await (async () => { {{script}} })()); } catch (e) { out = e.message; }
                fs.writeFileSync(file, JSON.stringify(data));
                console.log(out);
                """;
            var path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".mjs");
            File.WriteAllText(path, program);
            using var node = Process.Start(new ProcessStartInfo("node", path) { RedirectStandardOutput = true })!;
            // Standard output is read to the end before waiting for exit, so a full pipe buffer
            // cannot stall the child process.
            var output = node.StandardOutput.ReadToEnd().Trim();
            node.WaitForExit();
            return output;
        }

        // Saving 'a' twice is accepted; 'b' is then saved under the same key.
        Run("store.save('s', { id: 'a', outletId: 1 }); store.save('s', { id: 'a', outletId: 1 }); store.save('s', { id: 'b', outletId: 1 }); return true;");

        // read returns the first saved request, 'a'.
        Assert.Equal("""{"id":"a","outletId":1}""", Run("return store.read('s');"));
        // The thrown message is printed in place of a result.
        Assert.Equal("The saved request cannot be replaced with different contents. Recover the original request.", Run("store.save('s', { id: 'a', outletId: 2 });"));
        // Removing 'a' by its id makes 'b' the request that read returns.
        Assert.Equal("""{"id":"b","outletId":1}""", Run("store.remove('s', 'a'); return store.read('s');"));
        // With nothing left, read gives null, which JSON.stringify prints as "null".
        Assert.Equal("null", Run("store.remove('s', 'b'); return store.read('s');"));
    }

    [Fact]
    public async Task A_jobsheet_command_is_not_overwritten_with_a_different_request()
    {
        var store = new FileJobsheetCommandStore(_folder);
        var request = new JobsheetStatusUpdateDto { JobsheetId = 5, Status = "Ready for Delivery" };
        // SavedAt is fixed and the id comes from OperationId, so two commands built from the same
        // request differ only in their serialized body.
        PendingJobsheetCommand Command(object body) => new() { Id = request.OperationId, Method = "POST", Path = "status", Request = JsonSerializer.SerializeToElement(body), SavedAt = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc) };
        await store.SaveAsync("jobsheet:1:ClientUser:2", Command(request));

        // Changing the status changes the body, so a fresh store refuses the save and keeps the
        // first body.
        request.Status = "Delivered";
        var refused = await Assert.ThrowsAsync<InvalidOperationException>(() => new FileJobsheetCommandStore(_folder).SaveAsync("jobsheet:1:ClientUser:2", Command(request)));

        Assert.Equal("The saved jobsheet command cannot be overwritten with different contents. Recover the original request.", refused.Message);
        Assert.Equal("Ready for Delivery", (await new FileJobsheetCommandStore(_folder).ReadAsync("jobsheet:1:ClientUser:2"))!.Request.GetProperty("Status").GetString());
    }

    [Fact]
    public async Task A_counter_cart_is_kept_per_scope_until_cleared_and_a_cart_from_another_outlet_is_refused()
    {
        var product = new ProductDto { Id = 7, OutletId = 1, IsActive = true, Name = "Tea" };
        var cart = new CounterCartDraft { OutletId = 1 }.ChangeQuantity(product, null, 1).ChangeQuantity(product, null, 1);
        // The cart is stored under its scope key, which a fresh instance reads back.
        await new CounterCartStore(_folder).SaveAsync("1:2:1", cart);

        var restarted = new CounterCartStore(_folder);
        Assert.Equal(2, Assert.Single((await restarted.ReadAsync("1:2:1"))!.Lines).Quantity);
        await restarted.ClearAsync("1:2:1");
        Assert.Null(await restarted.ReadAsync("1:2:1"));

        // The line's product is switched to outlet 2. The save is accepted, but reading the cart
        // back is refused.
        cart.Lines[0].Product = new ProductDto { Id = 7, OutletId = 2 };
        await restarted.SaveAsync("1:2:1", cart);
        Assert.Equal("Saved cart is invalid. Retain app data and contact support.", (await Assert.ThrowsAsync<InvalidOperationException>(() => restarted.ReadAsync("1:2:1"))).Message);
    }

    [Fact]
    public async Task A_module_command_waits_for_its_own_id_before_another_can_be_saved()
    {
        var first = new PendingModuleCommand(Guid.NewGuid(), 1, "http://127.0.0.1:5090/", "api/inventory/receive", JsonSerializer.SerializeToElement(new { quantity = 3 }));
        await new ModuleCommandStore(_folder).SaveAsync("inventory:1:2", first);

        var restarted = new ModuleCommandStore(_folder);
        Assert.Equal(first.Id, (await restarted.ReadAsync("inventory:1:2"))!.Id);
        // While the first command is pending, a command with a new id under the same key is
        // refused.
        await Assert.ThrowsAsync<InvalidOperationException>(() => restarted.SaveAsync("inventory:1:2", first with { Id = Guid.NewGuid() }));
        // A copy with Authority changed is refused even under another key.
        await Assert.ThrowsAsync<InvalidOperationException>(() => restarted.SaveAsync("inventory:1:3", first with { Authority = "outlet-hub" }));
        // Removing with an id the store does not hold throws.
        await Assert.ThrowsAsync<InvalidOperationException>(() => restarted.RemoveAsync("inventory:1:2", Guid.NewGuid()));

        await restarted.RemoveAsync("inventory:1:2", first.Id);
        Assert.Null(await restarted.ReadAsync("inventory:1:2"));
    }

    [Fact]
    public async Task A_customer_order_request_is_kept_until_the_matching_receipt_arrives()
    {
        var draft = new NativeCustomOrderDraft { CustomerName = "Meera", Mobile = "+91 98765-43210", Flavour = "Chocolate", Celebrant = "Anu", Consent = true, PromiseLocal = DateTime.Now.AddDays(2) };
        // The customer request also carries the mobile reduced to ten digits.
        var request = draft.Customer(Guid.NewGuid(), DateTime.UtcNow, pickup: true, delivery: false);
        // The store takes no key and holds a single pending request.
        var pending = new PendingCustomerOrderRequest(Guid.NewGuid(), "http://127.0.0.1:5090/", request);
        await new CustomerOrderRequestStore(_folder).SaveAsync(pending);

        var restarted = new CustomerOrderRequestStore(_folder);
        Assert.Equal("9876543210", (await restarted.ReadAsync())!.Request.Mobile);
        // A request with a changed flavour is refused.
        await Assert.ThrowsAsync<InvalidOperationException>(() => restarted.SaveAsync(pending with { Request = request with { Flavour = "Vanilla" } }));
        // Only the request's own SubmissionId clears it; any other id throws.
        await Assert.ThrowsAsync<InvalidOperationException>(() => restarted.AcknowledgeAsync(Guid.NewGuid()));

        await restarted.AcknowledgeAsync(request.SubmissionId);
        Assert.Null(await restarted.ReadAsync());
    }
}
