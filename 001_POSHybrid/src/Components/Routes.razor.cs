/*
 * Root component for the hybrid app. It wraps everything in a div carrying the device and shell
 * CSS classes and a cascading auth state, and shows a loading card until the first render's
 * session restore finishes. After that first render it initialises outlet connectivity, polls the
 * auth service and auth state provider for a signed-in user, and passes any user it finds to the
 * connectivity service. Setting _sessionReady in a finally block and then calling StateHasChanged
 * swaps the loader for the router inside an error boundary. Pages marked AllowAnonymous skip the
 * authorization view.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using MudBlazor;
using POS.Hybrid.Services;
using POS.Shared.Components.Layout;
using POS.Shared.Components.Shared;
using POS.Shared.Components.Pages;
using POS.Shared.Services;

namespace POS.Hybrid.Components;

public class Routes : ComponentBase
{
    [Inject]
    private IAppShellProfile AppShellProfile { get; set; } = default!;

    [Inject]
    private IOutletConnectivityService OutletConnectivity { get; set; } = default!;

    [Inject]
    private AppDeviceProfile AppDeviceProfile { get; set; } = default!;

    [Inject]
    private AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;

    [Inject]
    private IClientAuthService AuthService { get; set; } = default!;

    /// <summary>
    /// Stays false until the restore attempt in OnAfterRenderAsync ends, whether it succeeded or
    /// failed. RenderSessionContent reads it to choose between the loader and the router.
    /// </summary>
    private bool _sessionReady;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "hybrid-root " + AppDeviceProfile.RootClass + " " + AppShellProfile.ShellClass);
        builder.OpenComponent<CascadingAuthenticationState>(2);
        // The session content goes in as ChildContent, so both the loader and the router sit
        // inside the cascading authentication state.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderSessionContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderSessionContent(RenderTreeBuilder builder)
    {
        if (!_sessionReady)
        {
            RenderLoader(builder);
            return;
        }

        builder.OpenComponent<AppErrorBoundary>(19);
        builder.AddAttribute(20, "ChildContent", (RenderFragment)RenderRouter);
        builder.CloseComponent();
    }

    private void RenderLoader(RenderTreeBuilder builder)
    {
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "app-route-loader");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "app-route-loader-card");
        builder.OpenComponent<MudProgressCircular>(8);
        builder.AddComponentParameter(9, "Indeterminate", true);
        builder.AddComponentParameter(10, "Color", Color.Primary);
        builder.AddComponentParameter(11, "Size", Size.Medium);
        builder.CloseComponent();
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "hybrid-loader-copy");
        builder.OpenElement(15, "strong");
        builder.AddContent(16, AppDeviceProfile.WorkspaceLabel);
        builder.CloseElement();
        // The status text is fixed markup, while the bold label above it comes from the device
        // profile.
        builder.AddMarkupContent(18, "<span>Restoring session...</span>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderRouter(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Router>(21);
        builder.AddComponentParameter(22, "AppAssembly", typeof(DashboardPage).Assembly);
        // Found is a two-level lambda: given RouteData, it returns a RenderFragment that calls
        // RenderRoute with the router's own builder. No NotFound content is set here.
        builder.AddAttribute(23, "Found", (RenderFragment<RouteData>)(routeData => routeBuilder => RenderRoute(routeBuilder, routeData)));
        builder.CloseComponent();
    }

    private static void RenderRoute(RenderTreeBuilder builder, RouteData routeData)
    {
        // Passing true for inherit means AllowAnonymous on a base page class also counts. Such
        // pages render through a plain RouteView with no authorization check.
        if (Attribute.IsDefined(routeData.PageType, typeof(AllowAnonymousAttribute), true))
        {
            builder.OpenComponent<RouteView>(24);
            builder.AddComponentParameter(25, "RouteData", routeData);
            builder.AddComponentParameter(26, "DefaultLayout", typeof(PosMainLayout));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<AuthorizeRouteView>(27);
        builder.AddComponentParameter(28, "RouteData", routeData);
        builder.AddComponentParameter(29, "DefaultLayout", typeof(PosMainLayout));
        // On any other page, a user who fails authorization sees RouteAuthFallback, and the
        // authentication state argument is ignored.
        builder.AddAttribute(30, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => fallbackBuilder =>
        {
            fallbackBuilder.OpenComponent<RouteAuthFallback>(31);
            fallbackBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Only the first render starts session restoration, and later renders return here at once.
        if (!firstRender || _sessionReady)
            return;

        try
        {
            // Connectivity is initialised before any user lookup, so UpdateCurrentDeviceUserAsync
            // below always runs after it.
            await OutletConnectivity.InitialiseAsync();

            POS.Shared.Dtos.AuthUserDto? currentUser = null;
            // Polls up to 4 times, waiting 250 ms after each miss, so the loader waits at most about
            // 1 s of delay plus call time before giving up on finding a user.
            for (var attempt = 0; attempt < 4; attempt++)
            {
                currentUser = await AuthService.GetCurrentUserAsync();
                var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
                // Polling stops as soon as either source reports a user. An authenticated
                // principal with a null currentUser still ends the loop, but then the device-user
                // update below is skipped.
                if ((authState.User.Identity?.IsAuthenticated ?? false) || currentUser is not null)
                    break;

                await Task.Delay(250);
            }

            if (currentUser is not null)
            {
                await OutletConnectivity.UpdateCurrentDeviceUserAsync(
                    currentUser.UserId,
                    currentUser.DisplayName,
                    currentUser.UserType,
                    currentUser.StaffUserId);
            }
        }
        catch (Exception)
        {
            // A failing connectivity or auth call is not rethrown, so the re-render below still runs
            // and the router shows with no restored user.
        }
        finally
        {
            _sessionReady = true;
        }

        // InvokeAsync runs StateHasChanged on the renderer's dispatcher. The render it triggers
        // sees _sessionReady as true and shows the router in place of the loader.
        await InvokeAsync(StateHasChanged);
    }
}
