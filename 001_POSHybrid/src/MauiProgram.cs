/*
 * Builds the MAUI app by registering the Blazor web view, MudBlazor with its snackbar settings,
 * authorization core, the hybrid connectivity, auth and profile services, a named API HTTP client
 * and the shared POS services, then building. Where a hybrid class backs an interface, the
 * concrete singleton is registered first and the interface resolves through it, so both names give
 * one instance.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MudBlazor.Services;
using POS.Hybrid.Components;
using POS.Hybrid.Services;
using POS.Shared.Services;
using POS.Shared.Components.Shared;
using System.Net.NetworkInformation;

namespace POS.Hybrid;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
			});

		builder.Services.AddMauiBlazorWebView();

		builder.Services.AddMudServices(config =>
		{
			config.SnackbarConfiguration.PositionClass = Defaults.Classes.Position.BottomCenter;
			// With PreventDuplicates set, a snackbar is not shown again while an identical one is
			// still displayed. NewestOnTop false keeps older messages above newer ones.
			config.SnackbarConfiguration.PreventDuplicates = true;
			config.SnackbarConfiguration.NewestOnTop = false;
		});

		builder.Services.AddAuthorizationCore();
		builder.Services.AddSingleton<HybridOutletConnectivityService>();
		// Forwarding to the concrete registration means that injecting either
		// HybridOutletConnectivityService or the interface yields the same singleton.
		builder.Services.AddSingleton<IOutletConnectivityService>(sp => sp.GetRequiredService<HybridOutletConnectivityService>());
		builder.Services.AddSingleton<IDeviceUpdateService, NoDeviceUpdateService>();
		builder.Services.AddTransient<HybridOutletEndpointHandler>();
		// Every request made through the "POS.Api" client passes through
		// HybridOutletEndpointHandler, which is registered as transient above so that the client
		// factory can create it for each handler pipeline.
		builder.Services.AddHttpClient("POS.Api", client =>
		{
			client.BaseAddress = new Uri(GetApiBaseUrl());
			client.Timeout = TimeSpan.FromSeconds(30);
		}).AddHttpMessageHandler<HybridOutletEndpointHandler>();
		builder.Services.AddSingleton<AppDeviceProfile>();
		builder.Services.AddSingleton<HybridAppIdentity>();
		builder.Services.AddSingleton<IAppShellProfile, HybridAppShellProfile>();
		builder.Services.AddSingleton<ISubscriptionPortalLauncher, HybridSubscriptionPortalLauncher>();
		builder.Services.AddSingleton<HybridAuthSessionState>();
		builder.Services.AddSingleton<HybridAuthenticationStateProvider>();
		// The same forwarding applies here, so AuthenticationStateProvider and
		// HybridAuthenticationStateProvider share one instance.
		builder.Services.AddSingleton<AuthenticationStateProvider>(sp => sp.GetRequiredService<HybridAuthenticationStateProvider>());
		builder.Services.AddScoped<IClientAuthService, HybridClientAuthService>();
		builder.Services.AddPosSharedServices();

		return builder.Build();
	}

	/// <summary>
	/// The base URL always comes from HybridApiDefaults.CloudBaseUrl, and no other source is read
	/// here.
	/// </summary>
	private static string GetApiBaseUrl()
	{
		return HybridApiDefaults.CloudBaseUrl;
	}
}
