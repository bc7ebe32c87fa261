/*
 * Wraps pages in a MudBlazor shell with a custom theme and dialog, snackbar and popover hosts,
 * plus an optional test-environment banner and a maintenance notice. After the first render it
 * fetches the maintenance status once. It then starts a background loop that refreshes every ten
 * seconds and re-renders through InvokeAsync. Each successful fetch replaces the stored status and
 * reformats its start and end times through a JavaScript helper, falling back to a fixed UTC
 * format if the script throws. Dispose cancels the loop's token, which ends polling.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MudBlazor;
using MudBlazor.Utilities;
using Microsoft.JSInterop;
using POS.Shared.Dtos;
using POS.Shared.Services;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
namespace POS.Shared.Components.Layout
{
    public class AuthLayout : LayoutComponentBase, IDisposable
    {
        [Inject]
        private IAppShellProfile AppShellProfile { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private PlatformMaintenanceApiClient MaintenanceApi { get; set; }

        /// <summary>
        /// Null until the first successful fetch, which keeps the notice hidden. A failed or empty
        /// fetch leaves the previous status in place.
        /// </summary>
        private PlatformMaintenanceStatusDto _maintenance;
        /// <summary>
        /// Created only after the first refresh completes, so it is still null if the component is
        /// disposed before that point.
        /// </summary>
        private CancellationTokenSource _tickerCts;
        /// <summary>
        /// These defaults show until a status with the matching timestamp arrives. A label is only
        /// overwritten when its timestamp has a value, so a label from an earlier fetch persists if
        /// a later status omits that time.
        /// </summary>
        private string _startsAtLabel = "Schedule pending";
        private string _resumeAtLabel = "As scheduled";

        /// <summary>
        /// Light palette and corner radius handed to the theme provider below, applying to every
        /// page rendered inside this layout.
        /// </summary>
        private readonly MudTheme _theme = new()
        {
            PaletteLight = new PaletteLight
            {
                Primary = "#14532d",
                Secondary = "#0f766e",
                Tertiary = "#ea580c",
                Background = "#f5f5f4",
                Surface = "#ffffff",
                Success = "#15803d",
                Warning = "#c2410c"
            },
            LayoutProperties = new LayoutProperties
            {
                DefaultBorderRadius = "16px"
            }
        };

        /// <summary>
        /// The providers render ahead of Body so dialogs, snackbars and popovers opened by pages
        /// have a host. Sequence numbers are tied to their position in this method and must stay
        /// unique and stable for render diffing, so any added element needs its own new numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudBlazor.MudThemeProvider>(0);
            __builder.AddComponentParameter(1, "Theme", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.MudTheme>(_theme));
            __builder.CloseComponent();
            __builder.AddMarkupContent(2, "\r\n");
            __builder.OpenComponent<MudBlazor.MudDialogProvider>(3);
            __builder.CloseComponent();
            __builder.AddMarkupContent(4, "\r\n");
            __builder.OpenComponent<MudBlazor.MudSnackbarProvider>(5);
            __builder.CloseComponent();
            __builder.AddMarkupContent(6, "\r\n");
            __builder.OpenComponent<MudBlazor.MudPopoverProvider>(7);
            __builder.CloseComponent();
            // The banner appears only for the test profile. Its styles below are emitted either
            // way, and fix it centred at the top above most content with z-index 2100.
            if (AppShellProfile.IsTest)
            {
                __builder.OpenElement(8, "aside");
                __builder.AddAttribute(9, "class", "auth-test-marker");
                __builder.AddAttribute(10, "role", "status");
                __builder.AddAttribute(11, "b-cih0hl0cj5");
                __builder.OpenComponent<MudBlazor.MudIcon>(12);
                __builder.AddComponentParameter(13, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M5 13.18v4L12 21l7-3.82v-4L12 17l-7-3.82zM12 3 1 9l11 6 9-4.91V17h2V9L12 3z\"/>"));
                __builder.AddComponentParameter(14, "Size", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Small));
                __builder.CloseComponent();
                __builder.AddMarkupContent(15, "\r\n        ");
                __builder.AddMarkupContent(16, "<span b-cih0hl0cj5><strong b-cih0hl0cj5>GALDANO TEST</strong><small b-cih0hl0cj5>Isolated practice workspace · no live business data</small></span>");
                __builder.CloseElement();
            }
            __builder.AddMarkupContent(17, "<style b-cih0hl0cj5>\r\n    .auth-test-marker{position:fixed;z-index:2100;top:14px;left:50%;transform:translateX(-50%);display:flex;align-items:center;gap:10px;padding:9px 14px;border:1px solid rgba(251,191,36,.4);border-radius:16px;background:linear-gradient(135deg,rgba(120,53,15,.96),rgba(180,83,9,.96));color:#fff;box-shadow:0 16px 38px rgba(69,26,3,.28);backdrop-filter:blur(14px)}\r\n    .auth-test-marker span{display:grid;line-height:1.2}.auth-test-marker strong{font-size:10px;letter-spacing:.13em}.auth-test-marker small{font-size:10px;color:#ffedd5;white-space:nowrap}\r\n    @media(max-width:600px){.auth-test-marker{top:8px;width:calc(100% - 24px);justify-content:center}.auth-test-marker small{white-space:normal}}\r\n</style>");
            // Shown only once a status has loaded and it asks for notification. IsActive then
            // picks the in-progress or upcoming variant of the class, icon, heading, labels and
            // countdown.
            if (_maintenance?.ShouldNotify ?? false)
            {
                __builder.OpenElement(18, "aside");
                // When inactive, null is appended, leaving the class value as
                // "auth-maintenance-notice " with a trailing space. The "active" modifier is added
                // only while maintenance runs.
                __builder.AddAttribute(19, "class", "auth-maintenance-notice " + (_maintenance.IsActive ? "active" : null));
                __builder.AddAttribute(20, "role", "alert");
                __builder.AddAttribute(21, "b-cih0hl0cj5");
                __builder.OpenElement(22, "span");
                __builder.AddAttribute(23, "class", "auth-maintenance-icon");
                __builder.AddAttribute(24, "b-cih0hl0cj5");
                __builder.OpenComponent<MudBlazor.MudIcon>(25);
                __builder.AddComponentParameter(26, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_maintenance.IsActive ? "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><rect height=\"8.48\" transform=\"matrix(0.7071 -0.7071 0.7071 0.7071 -6.8717 17.6255)\" width=\"3\" x=\"16.34\" y=\"12.87\"/><path d=\"M17.5,10c1.93,0,3.5-1.57,3.5-3.5c0-0.58-0.16-1.12-0.41-1.6l-2.7,2.7L16.4,6.11l2.7-2.7C18.62,3.16,18.08,3,17.5,3 C15.57,3,14,4.57,14,6.5c0,0.41,0.08,0.8,0.21,1.16l-1.85,1.85l-1.78-1.78l0.71-0.71L9.88,5.61L12,3.49 c-1.17-1.17-3.07-1.17-4.24,0L4.22,7.03l1.41,1.41H2.81L2.1,9.15l3.54,3.54l0.71-0.71V9.15l1.41,1.41l0.71-0.71l1.78,1.78 l-7.41,7.41l2.12,2.12L16.34,9.79C16.7,9.92,17.09,10,17.5,10z\"/></g></g>" : "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11.99 2C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/><path d=\"M12.5 7H11v6l5.25 3.15.75-1.23-4.5-2.67z\"/>"));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(27, "\r\n        ");
                __builder.OpenElement(28, "div");
                __builder.AddAttribute(29, "class", "auth-maintenance-copy");
                __builder.AddAttribute(30, "b-cih0hl0cj5");
                __builder.AddMarkupContent(31, "<small b-cih0hl0cj5><i b-cih0hl0cj5></i> GALDANO SERVICE STATUS</small>\r\n            ");
                __builder.OpenElement(32, "strong");
                __builder.AddAttribute(33, "b-cih0hl0cj5");
                __builder.AddContent(34, _maintenance.IsActive ? "Scheduled maintenance is in progress" : "Scheduled maintenance is coming up");
                __builder.CloseElement();
                __builder.AddMarkupContent(35, "\r\n            ");
                __builder.OpenElement(36, "span");
                __builder.AddAttribute(37, "b-cih0hl0cj5");
                __builder.AddContent(38, _maintenance.Message);
                __builder.CloseElement();
                // The sign-out request is shown only before the window begins.
                if (!_maintenance.IsActive)
                {
                    __builder.AddMarkupContent(39, "<span b-cih0hl0cj5><strong b-cih0hl0cj5>Please finish active work and sign out before the maintenance window begins.</strong></span>");
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(40, "\r\n        ");
                __builder.OpenElement(41, "div");
                __builder.AddAttribute(42, "class", "auth-maintenance-resume");
                __builder.AddAttribute(43, "b-cih0hl0cj5");
                __builder.OpenElement(44, "small");
                __builder.AddAttribute(45, "b-cih0hl0cj5");
                __builder.AddContent(46, _maintenance.IsActive ? "EXPECTED TO RESUME" : "MAINTENANCE WINDOW");
                __builder.CloseElement();
                __builder.AddMarkupContent(47, "\r\n            ");
                __builder.OpenElement(48, "strong");
                __builder.AddAttribute(49, "b-cih0hl0cj5");
                __builder.AddContent(50, _maintenance.IsActive ? _resumeAtLabel : _startsAtLabel);
                __builder.CloseElement();
                __builder.AddMarkupContent(51, "\r\n            ");
                __builder.OpenElement(52, "span");
                __builder.AddAttribute(53, "b-cih0hl0cj5");
                // The countdown uses seconds from the last fetched status, so it only moves when a
                // poll lands, roughly every ten seconds. For example, SecondsUntilEnd of 5400
                // shows "About 1h 30m remaining".
                __builder.AddContent(54, _maintenance.IsActive ? "About " + FormatDuration(_maintenance.SecondsUntilEnd) + " remaining" : "Starts in " + FormatDuration(_maintenance.SecondsUntilStart));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(55, "\r\n        <span class=\"auth-maintenance-progress\" b-cih0hl0cj5></span>");
                __builder.CloseElement();
            }
            __builder.AddContent(56, Body);
            // The browser title is set only when the product name contains "Offline" in any letter
            // case. Otherwise the title is left to the pages.
            if (AppShellProfile.ProductName.Contains("Offline", StringComparison.OrdinalIgnoreCase))
            {
                __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(57);
                __builder.AddAttribute(58, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder2)
                {
                    __builder2.AddContent(59, "GaldaNo Offline");
                }
                );
                __builder.CloseComponent();
            }
        }

        /// <summary>
        /// Setup runs once, after the first render, because RefreshAsync calls into JavaScript. If
        /// that first fetch throws, the exception propagates before the token source is created, so
        /// polling never starts.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender)
            {
                return;
            }

            await RefreshAsync();
            _tickerCts = new CancellationTokenSource();
            var token = _tickerCts.Token;
            // PeriodicTimer waits ten seconds between ticks. Cancelling the token makes
            // WaitForNextTickAsync throw OperationCanceledException, which is caught so the loop
            // ends without surfacing an error.
            _ = Task.Run(async () =>
            {
                try
                {
                    using var ticker = new PeriodicTimer(TimeSpan.FromSeconds(10));
                    while (await ticker.WaitForNextTickAsync(token))
                    {
                        // Running the refresh and StateHasChanged through InvokeAsync puts field
                        // updates and rendering on the component's dispatcher, so they don't race
                        // a render in progress.
                        await InvokeAsync(async () =>
                        {
                            await RefreshAsync(token);
                            StateHasChanged();
                        });
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }, token);
            // OnAfterRenderAsync does not trigger another render by itself, so this one is needed
            // to show the status fetched above.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Updates state only when the call succeeds with data. The polling loop passes its token
        /// so Dispose can cancel an in-flight call, while the first call uses no token.
        /// </summary>
        private async Task RefreshAsync(CancellationToken cancellationToken = default)
        {
            var result = await MaintenanceApi.GetStatusAsync(cancellationToken);
            if (result.IsSuccess && result.Data is not null)
            {
                _maintenance = result.Data;
                await UpdateScheduleLabelsAsync();
            }
        }

        private async Task UpdateScheduleLabelsAsync()
        {
            if (_maintenance is null)
            {
                return;
            }

            // A blank time zone from the status falls back to "UTC" before it is handed to the
            // script.
            var timeZone = string.IsNullOrWhiteSpace(_maintenance.ScheduleTimeZone)
                ? "UTC"
                : _maintenance.ScheduleTimeZone;
            try
            {
                if (_maintenance.StartsAtUtc.HasValue)
                {
                    // SpecifyKind marks the value as UTC, so the round-trip "O" string ends in Z
                    // and the script reads it as UTC rather than local time.
                    _startsAtLabel = await JSRuntime.InvokeAsync<string>(
                        "posTime.formatUtc",
                        DateTime.SpecifyKind(_maintenance.StartsAtUtc.Value, DateTimeKind.Utc).ToString("O"),
                        timeZone);
                }

                if (_maintenance.EndsAtUtc.HasValue)
                {
                    _resumeAtLabel = await JSRuntime.InvokeAsync<string>(
                        "posTime.formatUtc",
                        DateTime.SpecifyKind(_maintenance.EndsAtUtc.Value, DateTimeKind.Utc).ToString("O"),
                        timeZone);
                }
            }
            catch (JSException)
            {
                // Only JSException is caught here. In this fallback the configured time zone is
                // ignored and each present timestamp is written as a 24-hour string with a literal
                // UTC suffix.
                if (_maintenance.StartsAtUtc.HasValue)
                {
                    _startsAtLabel = $"{_maintenance.StartsAtUtc.Value:dd MMM yyyy, HH:mm} UTC";
                }

                if (_maintenance.EndsAtUtc.HasValue)
                {
                    _resumeAtLabel = $"{_maintenance.EndsAtUtc.Value:dd MMM yyyy, HH:mm} UTC";
                }
            }
        }

        /// <summary>
        /// Negative input is clamped to zero, and only the two largest units are kept. For example,
        /// 90061 gives "1d 1h" (minutes are dropped), 3725 gives "1h 2m", 59 gives "0m 59s" and -5
        /// gives "0m 0s".
        /// </summary>
        private static string FormatDuration(long seconds)
        {
            var span = TimeSpan.FromSeconds(Math.Max(0, seconds));
            if (span.TotalDays >= 1)
            {
                return $"{(int)span.TotalDays}d {span.Hours}h";
            }
            if (span.TotalHours >= 1)
            {
                return $"{(int)span.TotalHours}h {span.Minutes}m";
            }
            return $"{Math.Max(0, span.Minutes)}m {span.Seconds}s";
        }

        /// <summary>
        /// Cancelling ends the loop at its next wait and cancels any refresh still using the token.
        /// The null checks cover disposal before the first render has created the source.
        /// </summary>
        public void Dispose()
        {
            _tickerCts?.Cancel();
            _tickerCts?.Dispose();
        }
    }
}
#pragma warning restore 1591
