/*
 * Renders small shared components in one bUnit context per test instance and checks their markup
 * and callbacks. The context is set up with MudBlazor, loose JS interop and a signed-in client
 * user. IAsyncLifetime lets xUnit dispose the context asynchronously once the test finishes.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using POS.Shared.Components.Shared;
using POS.Shared.Dtos;
using POS.Shared.Services;
using Xunit;

namespace POS.Tests;

/// <summary>The small shared widgets, rendered as a page would place them.</summary>
public class SmallWidgetTests : IAsyncLifetime
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets a fresh context.
    /// </summary>
    private readonly BunitContext _context = new();

    public SmallWidgetTests()
    {
        _context.Services.AddMudServices();
        _context.JSInterop.Mode = JSRuntimeMode.Loose;
        // Tenant 1, user type ClientUser and user id 2 make up the catalogue storage key used
        // below.
        _context.Services.AddSingleton<IClientAuthService>(new SignedInAuth(user: new AuthUserDto { UserId = 2, ClientTenantId = 1, UserType = "ClientUser" }));
    }

    public Task InitializeAsync() => Task.CompletedTask;
    public async Task DisposeAsync() => await _context.DisposeAsync();

    [Fact]
    public void Catalogue_display_choices_are_read_and_kept_per_user_and_outlet_in_local_storage()
    {
        // The key joins tenant 1, user type, user id 2 and outlet 3, so display choices are kept
        // per user and per outlet.
        const string key = "galdano.catalogue-display:1:ClientUser:2:3";
        // The stored JSON is returned only for a read of this exact key.
        _context.JSInterop.Setup<string?>("localStorage.getItem", key).SetResult("""{"CategoryImages":false,"ProductImages":true,"Initials":true}""");
        var changes = new List<CatalogueDisplayOptions>();
        var controls = _context.Render<CatalogueDisplayControls>(p => p.Add(x => x.OutletId, 3).Add(x => x.ValueChanged, changes.Add));

        // Loading from storage raises ValueChanged once, with CategoryImages false as stored.
        controls.WaitForAssertion(() => Assert.False(Assert.Single(changes).CategoryImages), Wait);
        // The third checkbox controls Initials.
        controls.FindAll("input[type=checkbox]")[2].Change(false);

        Assert.Equal(new CatalogueDisplayOptions { Initials = false }, changes.Last());
        // setItem receives the same key first and the full option set as JSON second.
        var saved = _context.JSInterop.VerifyInvoke("localStorage.setItem").Arguments;
        Assert.Equal([key, """{"CategoryImages":true,"ProductImages":true,"Initials":false}"""], saved);
    }

    [Fact]
    public void Notes_loaders_and_alerts_show_their_text_and_hide_when_there_is_none()
    {
        var note = _context.Render<ControlNote>(p => p.Add(x => x.Title, "Stock check").Add(x => x.Text, "Blocks sale below zero.").Add(x => x.Amber, true));
        // Amber adds the amber class next to control-note.
        Assert.Equal("control-note amber", note.Find("aside").ClassName);
        Assert.Equal("Blocks sale below zero.", note.Find("p").TextContent);

        var loader = _context.Render<GaldaNoLoader>(p => p.Add(x => x.Message, "Loading outlets...").Add(x => x.Compact, true));
        Assert.Equal("Loading outlets...", loader.Find("[role=status] span:not([class])").TextContent);
        // In compact mode the loader renders no small element.
        Assert.Empty(loader.FindAll("small"));

        // A hidden busy overlay renders nothing. A visible one shows its message in a strong
        // element.
        Assert.Empty(_context.Render<CustomOrderBusy>(p => p.Add(x => x.Visible, false)).Markup.Trim());
        Assert.Equal("Uploading photos", _context.Render<CustomOrderBusy>(p => p.Add(x => x.Visible, true).Add(x => x.Message, "Uploading photos")).Find("strong").TextContent);

        // A message made only of whitespace renders no alert.
        Assert.Empty(_context.Render<ApiUnavailableAlert>(p => p.Add(x => x.Message, " ")).Markup.Trim());
        Assert.Contains("The POS API could not be reached.", _context.Render<ApiUnavailableAlert>(p => p.Add(x => x.Message, "The POS API could not be reached.")).Find(".mud-alert").TextContent);
    }

    [Fact]
    public void The_label_stepper_shows_tenths_and_stops_at_its_limits()
    {
        var values = new List<int>();
        // Values are in tenths with Divisor 10, so 118 shows as 11.8mm. Stepping up by 5 from 118
        // would pass Max 120, so the raise stops at 120.
        var stepper = _context.Render<LabelValueStepper>(p => p
            .Add(x => x.Value, 118).Add(x => x.Min, 20).Add(x => x.Max, 120).Add(x => x.Step, 5).Add(x => x.Divisor, 10).Add(x => x.Suffix, "mm").Add(x => x.ValueChanged, values.Add));

        Assert.Equal("11.8mm", stepper.Find("strong").TextContent);
        stepper.FindAll("button")[1].Click();
        Assert.Equal([120], values);

        // Passing 120 back in, as a parent would, disables the increase button and shows 12mm with
        // no trailing zero.
        stepper.Render(p => p.Add(x => x.Value, 120));
        Assert.True(stepper.FindAll("button")[1].HasAttribute("disabled"));
        Assert.Equal("12mm", stepper.Find("strong").TextContent);
    }
}
