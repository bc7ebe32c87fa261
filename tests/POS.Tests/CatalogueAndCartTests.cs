/*
 * Checks the non-visual rules behind the billing screens, with no rendering. These cover cart
 * quantity limits, catalogue caching and paging, name templates, order and repair settlement
 * checks, pairing-link parsing, workspace labels and currency formatting. The Product helper
 * builds active outlet-1 products named "P" followed by the id. Many checks assert the exact
 * message a rule throws.
 */
using System.Net;
using POS.Shared.Dtos;
using POS.Shared.Services;
using POS.Shared.Utilities;
using Xunit;

namespace POS.Tests;

/// <summary>The catalogue, cart, order, settlement, pairing, workspace and currency helpers.</summary>
public class CatalogueAndCartTests
{
    private static ProductDto Product(int id, int outletId = 1, bool active = true, int categoryId = 1) => new() { Id = id, OutletId = outletId, IsActive = active, CategoryId = categoryId, Name = $"P{id}" };

    [Fact]
    public void A_counter_cart_moves_one_unit_at_a_time_within_its_outlet()
    {
        var tea = Product(7);
        // Each call returns a draft, so two +1 steps chain into one line of quantity 2.
        var cart = new CounterCartDraft { OutletId = 1 }.ChangeQuantity(tea, null, 1).ChangeQuantity(tea, null, 1);
        Assert.Equal(2, Assert.Single(cart.Lines).Quantity);
        // Later steps still see two units on cart. Each call therefore returns a new draft and
        // leaves the original as it was.
        Assert.Empty(cart.ChangeQuantity(tea, null, -1).ChangeQuantity(tea, null, -1).Lines);

        // Only steps of +1 or −1 are accepted; a step of 2 is out of range.
        Assert.Throws<ArgumentOutOfRangeException>(() => cart.ChangeQuantity(tea, null, 2));
        Assert.Equal("This cart item belongs to another product or outlet.", Assert.Throws<InvalidOperationException>(() => cart.ChangeQuantity(Product(8, outletId: 2), null, 1)).Message);
        var retired = Product(7, active: false);
        // An inactive product can be decremented but not incremented. Taking one unit away gives
        // quantity 1.
        Assert.Throws<InvalidOperationException>(() => cart.ChangeQuantity(retired, null, 1));
        Assert.Equal(1, cart.ChangeQuantity(retired, null, -1).Lines[0].Quantity);
        cart.Submission = new CreateInvoiceDto { CommandId = cart.Id, OutletId = 1 };
        // Once Submission is set, every quantity change is refused until the checkout is
        // recovered.
        Assert.Equal("Recover the submitted checkout before changing quantities.", Assert.Throws<InvalidOperationException>(() => cart.ChangeQuantity(tea, null, 1)).Message);
    }

    [Fact]
    public async Task First_catalogue_pages_are_cached_for_twenty_seconds_and_category_views_come_from_a_whole_catalogue()
    {
        var now = DateTimeOffset.UtcNow;
        // The cache reads time through this lambda, so moving now forward ages its entries.
        var cache = new ProductCatalogPageCache(() => now);
        var fetches = 0;
        Task<ProductCatalogSearchResultDto> Fetch(CancellationToken _) { fetches++; return Task.FromResult(new ProductCatalogSearchResultDto { Page = 1, TotalPages = 1, TotalCount = 3, Items = [Product(1), Product(2, categoryId: 2), Product(3, active: false)] }); }
        var key = new ProductCatalogCacheKey { OutletId = 1, PageSize = 50 };

        await cache.GetFirstPageAsync(key, null, Fetch, default);
        // The category view is filtered from the cached whole catalogue by category id 2. It costs
        // no fetch and keeps only product 2.
        var category = await cache.GetFirstPageAsync(key with { CategoryId = 2 }, [2], Fetch, default);
        Assert.Equal(1, fetches);
        Assert.Equal([2], category.Items.Select(p => p.Id));
        now = now.AddSeconds(20);
        // At exactly 20 seconds the entry is stale and fetches again, making 2 fetches. Clear then
        // forces the third.
        await cache.GetFirstPageAsync(key, null, Fetch, default);
        cache.Clear();
        await cache.GetFirstPageAsync(key, null, Fetch, default);
        Assert.Equal(3, fetches);
    }

    [Fact]
    public async Task The_pager_adds_each_active_product_of_its_outlet_once_and_stops_after_the_last_page()
    {
        var pages = new Dictionary<int, ProductCatalogSearchResultDto>
        {
            [1] = new() { Page = 1, TotalPages = 2, TotalCount = 4, Items = [Product(1), Product(2, outletId: 2)] },
            [2] = new() { Page = 2, TotalPages = 2, TotalCount = 4, Items = [Product(1), Product(3), Product(4, active: false)] },
        };
        // Page 1 brings product 1 and product 2, which belongs to outlet 2. Page 2 repeats product
        // 1 and adds product 3 and the inactive product 4. The pager keeps only [1, 3], while
        // TotalCount still reports the server's 4.
        var pager = new ProductCatalogPager(1, (page, _) => Task.FromResult(pages[page]));

        Assert.True(await pager.LoadNextAsync());
        Assert.True(await pager.LoadNextAsync());
        Assert.False(await pager.LoadNextAsync());
        Assert.Equal([1, 3], pager.Items.Select(p => p.Id));
        Assert.Equal(4, pager.TotalCount);
        // The fetch answers a request for page 1 with a page numbered 2, and the pager throws.
        await Assert.ThrowsAsync<InvalidOperationException>(() => new ProductCatalogPager(1, (_, _) => Task.FromResult(pages[2])).LoadNextAsync());
    }

    [Fact]
    public void Display_names_follow_the_template_and_drop_empty_or_repeated_parts()
    {
        // Placeholders match regardless of case, and parts are joined with " - ".
        Assert.Equal("Acme - Cake - 1 kg", ProductDisplayNameFormatter.Format("{brand}-{product}-{variant}", "Cake", "1 kg", brand: "Acme"));
        // The "Not specified" food type is dropped. The category "cake" is dropped as a repeat of
        // the product "Cake", so the match ignores case.
        Assert.Equal("Cake", ProductDisplayNameFormatter.Format("{FoodType} - {Product} - {Category}", "Cake", foodType: "Not specified", category: "cake"));
        // A blank template falls back to the default.
        Assert.Equal("{Product} - {Variant}", ProductDisplayNameFormatter.NormalizeTemplate(" "));
        Assert.Equal("The product naming template must include {Product}.", Assert.Throws<ArgumentException>(() => ProductDisplayNameFormatter.Format("{Brand}-{Variant}", "Cake")).Message);
    }

    [Fact]
    public void A_custom_order_draft_becomes_a_request_only_with_a_valid_mobile_and_an_advance_within_the_total()
    {
        var draft = new NativeCustomOrderDraft { CustomerName = "Meera", Mobile = "+91 98765-43210", Flavour = "Chocolate", Price = 1000, Advance = 1210, DeliveryFee = 50, Discount = 20, Fulfilment = "HomeDelivery", Address1 = "12 MG Road", City = "Bengaluru", State = "KA", PostalCode = "560001", PromiseLocal = DateTime.Now.AddDays(1) };

        // The mobile is reduced to ten digits by stripping the +91 prefix, the space and the
        // hyphen. An advance of exactly 1210 is accepted here.
        var request = draft.Staff(Guid.NewGuid(), 4, 18, DateTime.UtcNow, pickup: true, delivery: true);
        Assert.Equal(("9876543210", 50m, "Custom Birthday cake"), (request.Mobile, request.DeliveryFee, request.DesignTitle));
        draft.Advance = 1210.01m;
        // An advance of 1210.01 is refused, so 1210 is the upper limit for these values.
        Assert.Equal("Check the order price, required advance and delivery charge.", Assert.Throws<InvalidOperationException>(() => draft.Staff(Guid.NewGuid(), 4, 18, DateTime.UtcNow, true, true)).Message);
        // Turning off delivery makes the HomeDelivery fulfilment invalid.
        Assert.Equal("Choose a fulfilment method enabled by this outlet.", Assert.Throws<InvalidOperationException>(() => draft.Staff(Guid.NewGuid(), 4, 18, DateTime.UtcNow, true, false)).Message);
        Assert.Equal("Enter a valid 10-digit Indian mobile starting with 6-9.", Assert.Throws<InvalidOperationException>(() => NativeCustomOrderDraft.MobileDigits("12345")).Message);
    }

    [Fact]
    public void A_repair_is_settled_for_its_exact_balance_or_marked_outstanding_and_a_cancelled_one_returns_the_advance()
    {
        // Parts total 700 with a 200 advance, leaving 500 due.
        JobsheetWorkflowDto Flow(string status) => new() { Jobsheet = new() { Id = 5, Status = status, AdvanceAmount = 200 }, RepairItems = [new() { Quantity = 1, UnitPrice = 700, LineTotal = 700 }], PartsTotal = 700, TotalDue = 500 };

        // The payments 300 + 200 settle the 500 exactly, and CashAmount is 300.
        Assert.Equal(300, NativeJobsheetSettlement.Create(Flow("Ready for Delivery"), 300, 200, false, false, "").CashAmount);
        Assert.True(NativeJobsheetSettlement.Create(Flow("Ready for Delivery"), 300, 0, true, false, "").IsOutstanding);
        // 300 alone leaves 200 unpaid with neither outstanding nor bargain chosen.
        Assert.Equal("Settle the exact balance, or choose outstanding or bargain for the unpaid amount.", Assert.Throws<InvalidOperationException>(() => NativeJobsheetSettlement.Create(Flow("Ready for Delivery"), 300, 0, false, false, "")).Message);
        // 300.005 throws even with the outstanding flag set, while 300 does not.
        Assert.Throws<InvalidOperationException>(() => NativeJobsheetSettlement.Create(Flow("Ready for Delivery"), 300.005m, 0, true, false, ""));
        // A cancelled jobsheet returns the 200 advance.
        Assert.Equal(200, NativeJobsheetSettlement.Create(Flow("Cancelled"), 0, 0, false, false, "").ReturnAmount);
    }

    [Fact]
    public void An_outlet_hub_pairing_link_needs_hub_session_and_code_and_keeps_only_a_network_address()
    {
        Assert.True(OutletHubPairingUri.TryParse("galdano://hub-pair?hub=H1&session=S9&code=1234&url=http%3A%2F%2F192.168.1.5%3A5000", out var link));
        // The url parameter is URL-decoded and given a trailing slash, and the app code defaults
        // to CAPTAIN.
        Assert.Equal(new OutletHubPairingLink("H1", "http://192.168.1.5:5000/", "S9", "1234", "CAPTAIN"), link);
        Assert.True(OutletHubPairingUri.TryParse("galdano://hub-pair?hub=H1&session=S9&code=1234&url=http://127.0.0.1:5000&app=pos", out link));
        // A loopback url is kept as an empty address, and app=pos is upper-cased to POS.
        Assert.Equal(("", "POS"), (link!.LocalApiBaseUrl, link.AppCode));
        // A three-digit code is refused, and so is a link on a different scheme.
        Assert.False(OutletHubPairingUri.TryParse("galdano://hub-pair?hub=H1&session=S9&code=123", out _));
        Assert.False(OutletHubPairingUri.TryParse("https://hub-pair?hub=H1&session=S9&code=1234", out _));
    }

    [Fact]
    public void The_workspace_label_names_the_outlet_once_chosen_and_tells_listeners_once_per_change()
    {
        var identity = new WorkspaceIdentityService();
        var changes = 0;
        identity.Changed += () => changes++;

        identity.SetIdentity(" Demo Bakery ", "Indiranagar");
        identity.SetClient("Demo Bakery");
        // The client name is trimmed. Setting the same client again raises no second Changed
        // event.
        Assert.Equal(("Demo Bakery / Indiranagar", 1), (identity.Label, changes));
        identity.SetOutlet(null);
        // Clearing the outlet drops the "/ outlet" part and raises one more change.
        Assert.Equal(("Demo Bakery", 2), (identity.Label, changes));
    }

    [Fact]
    public async Task Amounts_are_shown_in_the_outlet_currency_from_the_api_with_unknown_codes_kept_as_rupees()
    {
        var handler = new FakeHandler(HttpStatusCode.OK, """{"currencyCode":"usd"}""");
        var currency = new CurrencyDisplayService(new OwnerAdminApiClient(new FakeHttpClientFactory(handler), new SignedInAuth()));

        await currency.LoadAsync();
        // The lower-case code "usd" is still recognised.
        Assert.Equal("$1,234.50", currency.Format(1234.5m));
        Assert.Equal("/api/owner-admin/settings/currency", handler.LastRequest!.RequestUri!.AbsolutePath);
        var unknown = new CurrencyDisplayService(new OwnerAdminApiClient(new FakeHttpClientFactory(new FakeHandler(HttpStatusCode.OK, """{"currencyCode":"XYZ"}""")), new SignedInAuth()));
        await unknown.LoadAsync();
        // An unrecognised code from the API falls back to rupee formatting.
        Assert.Equal("₹1.00", unknown.Format(1));
        // INR uses Indian digit grouping: 12,34,567.
        Assert.Equal("₹12,34,567.00", CurrencyDisplayService.FormatAmount(1234567, "inr"));
        // Per-currency decimals are applied. JPY has none, so 1234.5 rounds to 1,235, and KWD
        // shows three. A code passed straight to FormatAmount that is not recognised is printed as
        // the code, a space and two decimals.
        Assert.Equal(["¥1,235", "د.ك1.500", "XYZ 2.00"], new[] { CurrencyDisplayService.FormatAmount(1234.5m, "JPY"), CurrencyDisplayService.FormatAmount(1.5m, "KWD"), CurrencyDisplayService.FormatAmount(2, "XYZ") });
    }
}
