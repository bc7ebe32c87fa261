/*
 * Renders the products page in bUnit on the services of a started program, signed in as the owner,
 * and checks its behaviour against what the products API client reports directly. OwnerAsync
 * starts the program, logs in and builds a bUnit context whose unregistered services fall back to
 * that program's scope. RenderPage then hosts the page under an OWNER principal, with the popover
 * and dialog providers the editor and delete confirmation need. Each test drives the page through
 * row buttons, then reads the catalogue again through the same client to confirm the change
 * reached the API. Being in the Device collection, these tests run one at a time alongside the
 * other Device tests.
 */
using System.Security.Claims;
using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using POS.Shared.Components.Pages;
using POS.Shared.Dtos;
using POS.Shared.Services;
using SkiaSharp;
using Xunit;

namespace POS.Tests;

/// <summary>The products page with the program's services, signed in as the owner, against the stand-in.</summary>
[Collection("Device")]
public class ProductCatalogueTests
{
    /// <summary>
    /// Upper bound for each WaitForAssertion retry loop, since rendering and API calls finish
    /// asynchronously.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Returns the context and a products client resolved from the same scope, so the page and the
    /// test act for one signed-in session. The caller disposes the context; the scope is not
    /// disposed here.
    /// </summary>
    private static async Task<(BunitContext Context, ProductsApiClient Products)> OwnerAsync()
    {
        var scope = (await SignInTests.StartProgramAsync()).CreateScope();
        // The login runs before the context exists, so the services the page resolves from this
        // scope are already signed in.
        await scope.ServiceProvider.GetRequiredService<IClientAuthService>()
            .LoginAsync(new LoginRequestDto { UserName = "owner", Password = "Owner@123" });
        var context = new BunitContext();
        context.Services.AddMudServices();
        // Loose mode lets JS interop calls that have no setup return defaults instead of failing
        // the render.
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        // Services missing from the bUnit context, such as the API clients, resolve from the
        // program's scope.
        context.Services.AddFallbackServiceProvider(scope.ServiceProvider);
        return (context, scope.ServiceProvider.GetRequiredService<ProductsApiClient>());
    }

    private static IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> RenderPage(BunitContext context)
    {
        // Page authorisation comes from this principal, which holds only an OWNER role claim. It
        // is separate from the API login.
        var owner = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.Role, "OWNER")], "test"));
        return context.Render(LayoutAndDashboardTests.WithUser(owner, b =>
        {
            // The providers render before the page, so the MudBlazor popovers and dialogs it opens
            // have a host. Sequence numbers 0–2 only order the render frames.
            b.OpenComponent<MudPopoverProvider>(0);
            b.CloseComponent();
            b.OpenComponent<MudDialogProvider>(1);
            b.CloseComponent();
            b.OpenComponent<ProductsPage>(2);
            b.CloseComponent();
        }));
    }

    /// <summary>The row's action buttons: stock by outlet, edit, delete.</summary>
    private static IElement RowButton(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page, string name, int index)
        => page.FindAll(".product-row").Single(row => row.QuerySelector("strong")!.TextContent == name)
            .QuerySelectorAll(".product-actions button")[index];

    [Fact]
    public async Task The_owner_sees_the_outlet_catalogue_and_saves_a_price_through_the_editor()
    {
        var (context, products) = await OwnerAsync();
        await using var _ = context;
        // Baseline catalogue for outlet 1, read straight from the API, used to check that every
        // product appears on the page.
        var expected = (await products.GetAllAsync(outletId: 1)).Data!;

        var page = RenderPage(context);
        page.WaitForAssertion(() => Assert.All(expected, product => Assert.Contains(product.Name, page.Markup)), Wait);
        RowButton(page, "Sourdough Loaf", 1).Click();
        // Change raises the input's change event, which commits 185 as the price.
        page.WaitForElement(".product-edit-price input").Change("185");
        page.Find(".product-edit-save").Click();

        // "Last saved" appears after the save round-trip. The price is then read back through the
        // API to prove it was stored.
        page.WaitForAssertion(() => Assert.Contains("Last saved", page.Markup), Wait);
        Assert.Equal(185m, (await products.GetAllAsync("Sourdough", outletId: 1)).Data!.Single().SellingPrice);
    }

    [Fact]
    public async Task A_product_without_a_name_is_refused_by_the_editor()
    {
        var (context, products) = await OwnerAsync();
        await using var _ = context;
        var page = RenderPage(context);
        page.WaitForAssertion(() => Assert.Contains("Butter Croissant", page.Markup), Wait);

        RowButton(page, "Butter Croissant", 1).Click();
        // Input that is only whitespace must fail the required-name check.
        page.WaitForElement(".product-edit-name input").Input("  ");
        page.Find(".product-edit-save").Click();

        page.WaitForAssertion(() => Assert.Contains("The Name field is required.", page.Markup), Wait);
        // The save button is still present, which shows the editor stayed open.
        Assert.NotEmpty(page.FindAll(".product-edit-save"));
        // Exactly one product still has the original name, so the blank name was not written.
        Assert.Single((await products.GetAllAsync("Butter Croissant", outletId: 1)).Data!);
    }

    [Fact]
    public async Task Delete_asks_first_keeping_the_product_on_cancel_and_removing_it_on_confirm()
    {
        var (context, products) = await OwnerAsync();
        await using var _ = context;
        // Created through the API so that the delete runs on a product of its own rather than on
        // seeded data.
        var temporary = (await products.SaveAndReturnAsync(new ProductUpsertDto { Name = "Day-old Bun", OutletId = 1, CategoryId = 2, SellingPrice = 15 })).Data!;
        var page = RenderPage(context);
        page.WaitForAssertion(() => Assert.Contains("Day-old Bun", page.Markup), Wait);

        RowButton(page, "Day-old Bun", 2).Click();
        // The confirmation dialog renders asynchronously, so the click is retried inside
        // WaitForAssertion until the button exists.
        page.WaitForAssertion(() => page.FindAll("button").Single(b => b.TextContent == "Keep Product").Click(), Wait);
        page.WaitForAssertion(() => Assert.DoesNotContain("Keep Product", page.Markup), Wait);
        // Cancelling must leave the product in the API's catalogue.
        Assert.Contains((await products.GetAllAsync(outletId: 1)).Data!, p => p.Id == temporary.Id);

        RowButton(page, "Day-old Bun", 2).Click();
        // The second time round the delete is confirmed, and the product must disappear from both
        // the page and the API.
        page.WaitForAssertion(() => page.FindAll("button").Single(b => b.TextContent == "Delete Product").Click(), Wait);
        page.WaitForAssertion(() => Assert.DoesNotContain("Day-old Bun", page.Markup), Wait);
        Assert.DoesNotContain((await products.GetAllAsync(outletId: 1)).Data!, p => p.Id == temporary.Id);
    }

    [Fact]
    public async Task A_png_saved_through_the_photo_client_comes_back_as_a_verified_jpeg_thumbnail()
    {
        var (context, products) = await OwnerAsync();
        await using var _ = context;
        var photos = context.Services.GetRequiredService<CataloguePhotosApiClient>();
        var product = (await products.GetAllAsync("Butter Croissant", outletId: 1)).Data!.Single();
        // A 900×600 PNG of noise: far over the thumbnail limit as sent.
        using var bitmap = new SKBitmap(900, 600);
        // A fixed seed makes the noise, and so the PNG size, the same on every run. ORing in
        // 0xFF000000 sets alpha to full, so each pixel is opaque.
        var random = new Random(7);
        for (var y = 0; y < bitmap.Height; y++)
            for (var x = 0; x < bitmap.Width; x++) bitmap.SetPixel(x, y, new SKColor((uint)random.Next() | 0xFF000000));
        var png = bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
        // Noise barely compresses, which guarantees the upload is over the thumbnail limit.
        Assert.True(png.Length > CataloguePhotoDto.MaxBytes);

        // ExpectedSha256 carries the product's current image hash. The save returns the new hash,
        // and the next call uses it to fetch the stored photo.
        var hash = (await photos.SaveAsync("products", product.Id, new() { ExpectedSha256 = product.ImageSha256, ContentBase64 = Convert.ToBase64String(png) })).Data!;
        var photo = (await photos.GetAsync("products", product.Id, hash)).Data!;

        // The photo read back passes VerifiedBytes and is between 4 bytes and MaxBytes, so what
        // was stored is smaller than the PNG sent.
        Assert.InRange(photo.VerifiedBytes().Length, 4, CataloguePhotoDto.MaxBytes);
    }
}
