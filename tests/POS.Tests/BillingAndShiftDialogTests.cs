/*
 * Opens MudBlazor dialogs the way their callers do, through IDialogService inside a bUnit context.
 * It then clicks or types into the rendered markup and reads the DialogResult the caller would
 * receive. The constructor registers Mud services, loose JS interop, a CurrencyDisplayService and
 * an IAppShellProfile, and renders the popover and dialog providers that the dialogs are drawn
 * into. OpenAsync, Button and Snackbars are the shared helpers. Awaiting dialog.Result only
 * completes once a click has closed the dialog.
 */
using System.Net;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using MudBlazor;
using MudBlazor.Services;
using POS.Hybrid.Services;
using POS.Shared.Components.Dialogs;
using POS.Shared.Dtos;
using POS.Shared.Models;
using POS.Shared.Services;
using QRCoder;
using Xunit;

namespace POS.Tests;

/// <summary>The billing, shift and outlet QR dialogs, opened through the dialog service as their callers would.</summary>
public class BillingAndShiftDialogTests : IAsyncLifetime
{
    private readonly BunitContext _context = new();
    /// <summary>
    /// Every dialog renders inside this provider, so all markup queries go through it rather than
    /// through _context.
    /// </summary>
    private readonly IRenderedComponent<MudDialogProvider> _provider;

    public BillingAndShiftDialogTests()
    {
        _context.Services.AddMudServices();
        // Loose mode gives JS calls that have no setup, such as the clipboard and print helpers,
        // default results. It still records each call, so VerifyInvoke can find it later.
        _context.JSInterop.Mode = JSRuntimeMode.Loose;
        // The dialogs format amounts through this service. Its HTTP handler is built to answer OK
        // with an empty JSON object, and the tests expect rupee output such as ₹240.00.
        _context.Services.AddSingleton(new CurrencyDisplayService(new OwnerAdminApiClient(new FakeHttpClientFactory(new FakeHandler(HttpStatusCode.OK, "{}")), new SignedInAuth())));
        _context.Services.AddSingleton<IAppShellProfile>(new HybridAppShellProfile(new AppDeviceProfile(), new HybridAppIdentity()));
        // Dialogs that use MudBlazor popovers need this provider rendered in the same context.
        _context.Render<MudPopoverProvider>();
        _provider = _context.Render<MudDialogProvider>();
    }

    public Task InitializeAsync() => Task.CompletedTask;
    public async Task DisposeAsync() => await _context.DisposeAsync();

    /// <summary>
    /// ShowAsync runs on the provider's renderer dispatcher, so the dialog is added and rendered in
    /// a render-safe context. The title is empty, and the returned reference is the one whose
    /// Result each test awaits.
    /// </summary>
    private async Task<IDialogReference> OpenAsync<T>(DialogParameters<T> parameters) where T : IComponent
    {
        IDialogReference dialog = null!;
        await _provider.InvokeAsync(async () => dialog = await _context.Services.GetRequiredService<IDialogService>().ShowAsync<T>("", parameters));
        return dialog;
    }

    /// <summary>
    /// This matches a button's trimmed full text. First throws when no button matches, so a renamed
    /// label fails at the lookup.
    /// </summary>
    private AngleSharp.Dom.IElement Button(string text)
        => _provider.FindAll("button").First(b => b.TextContent.Trim() == text);

    /// <summary>
    /// Returns the messages of every snackbar shown so far, in the order they appeared.
    /// </summary>
    private IReadOnlyList<string> Snackbars() => _context.Services.GetRequiredService<ISnackbar>().ShownSnackbars.Select(s => s.Message).ToList();

    [Fact]
    public async Task Bill_options_hand_back_the_toggles_with_the_chosen_action_and_disable_what_cannot_apply()
    {
        // The bill has items and nothing parked. The expected state is a disabled offer button and
        // a disabled recall button whose label carries the count 0.
        var dialog = await OpenAsync(new DialogParameters<BillOptionsDialog> { { d => d.HasItems, true }, { d => d.ParkedCount, 0 } });

        Assert.True(Button("Offer / Coupon").HasAttribute("disabled"));
        Assert.True(Button("Recall 0").HasAttribute("disabled"));
        _provider.FindAll("button.bill-option-row").First(b => b.TextContent.Contains("Print later")).Click();
        Button("Hold").Click();

        var result = (BillOptionsDialog.BillOptionsResult)(await dialog.Result)!.Data!;
        // Record equality compares all four positional values: three toggles and the chosen
        // action.
        Assert.Equal(new BillOptionsDialog.BillOptionsResult(true, true, false, BillOptionsDialog.BillOptionAction.Hold), result);
    }

    [Fact]
    public async Task The_bill_preview_copies_its_summary_and_says_when_the_browser_blocks_it()
    {
        var bill = new CurrentBillPreviewModel { OutletName = "Indiranagar", TableCode = "T4", GrandTotal = 240, Items = [new() { Name = "Tea", Quantity = 2, UnitPrice = 120, LineTotal = 240 }] };
        await OpenAsync(new DialogParameters<CurrentBillPreviewDialog> { { d => d.Bill, bill } });

        _provider.Find(".receipt-preview-actions button").Click();
        // The first click has no setup, so loose mode records the writeText call. Its first
        // argument is the summary text that was copied.
        var copied = (string)_context.JSInterop.VerifyInvoke("navigator.clipboard.writeText").Arguments[0]!;
        Assert.Contains("Table: T4", copied);
        Assert.Contains("2 x Tea - ₹240.00", copied);
        Assert.Contains("Grand total: ₹240.00", copied);

        // This setup makes the same call throw a JSException. The dialog is expected to report the
        // failure as a second snackbar rather than let it escape.
        _context.JSInterop.SetupVoid("navigator.clipboard.writeText", _ => true).SetException(new JSException("denied"));
        _provider.Find(".receipt-preview-actions button").Click();
        Assert.Equal(["Bill preview copied.", "Copy was blocked by the browser."], Snackbars());
    }

    [Fact]
    public async Task Serials_are_used_only_when_exactly_the_quantity_of_unique_values_is_entered()
    {
        var dialog = await OpenAsync(new DialogParameters<SerialCaptureDialog> { { d => d.ItemName, "Phone" }, { d => d.Quantity, 2 } });
        var field = _provider.Find("textarea");

        // 'IMEI-1' and 'imei-1' count as one value, which gives "1 of 2". Uniqueness therefore
        // ignores case.
        field.Input("IMEI-1\nimei-1");
        Assert.Contains("1 of 2 unique values", _provider.Markup);
        Assert.True(Button("Use serials").HasAttribute("disabled"));
        // Commas and semicolons also split values. Three values for a quantity of 2 keeps the
        // button disabled, because it needs exactly the quantity.
        field.Input("IMEI-1, IMEI-2; IMEI-3");
        Assert.True(Button("Use serials").HasAttribute("disabled"));
        field.Input("IMEI-1\nIMEI-2");
        Button("Use serials").Click();

        // The result is the entered values as a List<string>, in the order they were typed.
        Assert.Equal(["IMEI-1", "IMEI-2"], (List<string>)(await dialog.Result)!.Data!);
    }

    [Fact]
    public async Task Cancelling_an_order_needs_the_confirm_button_and_keeping_it_cancels_the_dialog()
    {
        var keep = await OpenAsync(new DialogParameters<CancelOrderConfirmDialog> { { d => d.OrderTitle, "Table T2" } });
        Assert.Contains("Table T2", _provider.Find(".cancel-order-token").TextContent);
        Button("Keep order").Click();
        Assert.True((await keep.Result)!.Canceled);

        // No OrderTitle is passed here. The confirm button still closes the dialog with true.
        var confirm = await OpenAsync(new DialogParameters<CancelOrderConfirmDialog>());
        Button("Cancel order").Click();
        Assert.Equal(true, (await confirm.Result)!.Data);
    }

    [Fact]
    public async Task A_staff_pin_takes_four_to_eight_digits_and_no_letters()
    {
        var dialog = await OpenAsync(new DialogParameters<StaffPinDialDialog>());
        // Three digits are below the four-digit minimum.
        foreach (var digit in "123") Button(digit.ToString()).Click();
        Assert.True(Button("Use PIN").HasAttribute("disabled"));

        // With these seven digits there are ten presses in all. The result is "12345678", so
        // presses past the eighth digit are dropped.
        foreach (var digit in "4567890") Button(digit.ToString()).Click();
        Button("Use PIN").Click();

        Assert.Equal("12345678", (await dialog.Result)!.Data);

        var typed = await OpenAsync(new DialogParameters<StaffPinDialDialog>());
        // Letters are dropped from typed input. "12a4" keeps "124", which is too short, while
        // "12a45" gives "1245".
        _provider.Find("input").Input("12a4");
        Assert.True(Button("Use PIN").HasAttribute("disabled"));
        _provider.Find("input").Input("12a45");
        Button("Use PIN").Click();
        Assert.Equal("1245", (await typed.Result)!.Data);
    }

    [Fact]
    public async Task Opening_a_shift_uses_the_total_of_the_counted_denominations_with_repeated_notes_in_one_row()
    {
        var dialog = await OpenAsync(new DialogParameters<OpenShiftDialog> { { d => d.OutletName, "Indiranagar" }, { d => d.CanEditOpeningCash, true } });
        Button("Count Denominations").Click();
        // The counter opens asynchronously, so the check waits for it. With nothing counted, Use
        // Total starts disabled.
        _provider.WaitForAssertion(() => Assert.True(Button("Use Total").HasAttribute("disabled")), TimeSpan.FromSeconds(5));

        // Awaited so each change has been handled before the next; the counter's Use Total closes it.
        Task Count(string pieces) => _provider.FindAll(".denom-entry-v2 input").Last().ChangeAsync(new() { Value = pieces });
        // The first row starts on ₹500.00, as the expected notes show: 3 × 500 = 1500.
        await Count("3");
        await Button("Add Row").ClickAsync(new());
        // This picks ₹100.00 for the new row.
        await _provider.FindAll(".denom-picker-v2 button").First(b => b.TextContent == "₹100.00").ClickAsync(new());
        await Count("2");
        await Button("Add Row").ClickAsync(new());
        // This row stays on ₹100.00. The expected notes merge 2 + 1 into one "₹100.00 x 3" entry,
        // which adds 300 for a total of 1800.
        await Count("1");
        await Button("Add Row").ClickAsync(new());
        await Button("Use Total").ClickAsync(new());
        // The summary updates only after the counter closes, so the check waits for the total to
        // appear.
        _provider.WaitForAssertion(() => Assert.Contains("1800.00", _provider.Find(".open-shift-summary-v2").TextContent), TimeSpan.FromSeconds(5));
        Button("Open Shift").Click();

        var result = (OpenShiftDialog.OpenShiftDialogResult)(await dialog.Result)!.Data!;
        Assert.Equal(1800m, result.OpeningCash);
        // The notes list each denomination row as "denomination x pieces = subtotal", separated by
        // commas.
        Assert.Equal("Opening denominations: ₹500.00 x 3 = 1500.00, ₹100.00 x 3 = 300.00", result.Notes);
    }

    [Fact]
    public async Task Closing_a_shift_shows_the_cash_difference_before_it_is_confirmed()
    {
        var shift = new ShiftSummaryDto { OutletName = "Indiranagar", ShiftNumber = "S-7", OpeningCash = 1000, CashSales = 4000, ExpectedCash = 5000 };
        var dialog = await OpenAsync(new DialogParameters<ShiftCloseConfirmDialog> { { d => d.Shift, shift }, { d => d.ClosingCash, 4950m } });

        // The difference is ClosingCash minus ExpectedCash: 4950 − 5000 = −50, shown as ₹-50.00.
        Assert.Contains("Cash difference: ₹-50.00", _provider.Find(".mud-alert").TextContent);
        Button("Confirm & Close Shift").Click();

        Assert.Equal(true, (await dialog.Result)!.Data);
    }

    [Fact]
    public async Task The_outlet_qr_code_draws_the_menu_link_and_copies_it()
    {
        const string link = "http://127.0.0.1:5080/digital-menu/outlet/1?table=T1";
        await OpenAsync(new DialogParameters<OutletQrCodeDialog> { { d => d.MenuUrl, link } });

        // The heading takes the table value T1 from the link's query string.
        Assert.Contains("Table T1 QR", _provider.Markup);
        // The expected image is built independently with QRCoder at ECC level Q and module size 6.
        // The using statement disposes the QR data.
        using var data = new QRCodeGenerator().CreateQrCode(link, QRCodeGenerator.ECCLevel.Q);
        var drawn = _provider.Find("img[alt='Digital menu QR code']").GetAttribute("src")!;
        // The dialog's img src is a base64 SVG data URI. Slicing off the prefix and decoding the
        // rest must give exactly the SVG built here.
        Assert.Equal(new SvgQRCode(data).GetGraphic(6), System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(drawn["data:image/svg+xml;base64,".Length..])));

        Button("Copy Link").Click();
        // The link is copied through posPrint.copyText, not through navigator.clipboard as in the
        // bill preview.
        Assert.Equal(link, _context.JSInterop.VerifyInvoke("posPrint.copyText").Arguments[0]);
        Assert.Equal(["Digital menu link copied."], Snackbars());
    }
}
