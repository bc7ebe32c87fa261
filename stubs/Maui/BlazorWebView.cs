// Stand-in for MAUI's BlazorWebView: the web view is played by Kestrel on 127.0.0.1 with Blazor
// Server. It serves the host page for every non-file path, the static web assets (_content/...,
// _framework/...), and _framework/blazor.webview.js, a small script that starts blazor.server.js
// and adds the root components into their selectors. Open the printed address in a browser.
using System.Collections.ObjectModel;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Server;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Maui.Controls;
using Microsoft.UI.Xaml.Controls;

namespace Microsoft.AspNetCore.Components.WebView
{
    public sealed class BlazorWebViewInitializedEventArgs(WebView2 webView) : EventArgs
    {
        public WebView2 WebView { get; } = webView;
    }
}

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public sealed class RootComponent
    {
        public string Selector { get; set; } = string.Empty;
        public Type? ComponentType { get; set; }
    }

    public sealed class BlazorWebView : View
    {
        /// <summary>The root components of every started view, registered for JavaScript.</summary>
        internal static readonly Dictionary<string, Type> Registered = [];

        public string HostPage { get; set; } = string.Empty;
        public string StartPath { get; set; } = "/";
        public ObservableCollection<RootComponent> RootComponents { get; } = [];
        public event EventHandler<BlazorWebViewInitializedEventArgs>? BlazorWebViewInitialized;

        /// <summary>The address the view serves, once started.</summary>
        public Uri? Address { get; private set; }

        internal async Task StartAsync(WebApplication app, CancellationToken exit)
        {
            lock (Registered)
            {
                foreach (var root in RootComponents) Registered[root.ComponentType!.FullName!] = root.ComponentType;
            }
            var hostFile = HostPage.StartsWith("wwwroot/", StringComparison.Ordinal) ? HostPage["wwwroot/".Length..] : HostPage;
            var script = "(() => {\n  const roots = " + JsonSerializer.Serialize(RootComponents.Select(c => new { selector = c.Selector, id = c.ComponentType!.FullName })) + ";\n"
                + "  const s = document.createElement('script');\n"
                + "  s.src = '_framework/blazor.server.js';\n"
                + "  s.setAttribute('autostart', 'false');\n"
                + "  s.onload = async () => {\n"
                + "    await Blazor.start();\n"
                + "    for (const r of roots) await Blazor.rootComponents.add(document.querySelector(r.selector), r.id, {});\n"
                + "  };\n"
                + "  document.body.appendChild(s);\n"
                + "})();\n";
            app.UseStaticFiles();
            app.MapGet("/_framework/blazor.webview.js", () => Results.Text(script, "text/javascript"));
            app.MapBlazorHub();
            app.MapFallbackToFile(hostFile);
            app.Lifetime.ApplicationStopping.Register(() => Microsoft.UI.Xaml.Application.Current?.Exit());
            await app.StartAsync(exit);

            var listening = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
            Address = new Uri(new Uri(listening.Replace("[::]", "127.0.0.1")), StartPath);
            var panel = new Panel();
            var platformView = new WebView2();
            panel.Children.Add(platformView);
            await platformView.EnsureCoreWebView2Async();
            Handler = new ElementHandler(platformView);
            Console.WriteLine($"Open {Address.AbsoluteUri} in a browser.");
        }

        internal void RaiseInitialized()
            => BlazorWebViewInitialized?.Invoke(this, new BlazorWebViewInitializedEventArgs((WebView2)Handler!.PlatformView!));
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
        {
            services.AddServerSideBlazor();
            // Supplies [SupplyParameterFromQuery] values (e.g. ?key= on /cake-order), as the real
            // BlazorWebView does; AddServerSideBlazor alone does not register that provider.
            services.AddRazorComponents();
            services.AddOptions<CircuitOptions>().Configure(options =>
            {
                lock (Microsoft.AspNetCore.Components.WebView.Maui.BlazorWebView.Registered)
                {
                    foreach (var (identifier, type) in Microsoft.AspNetCore.Components.WebView.Maui.BlazorWebView.Registered)
                        options.RootComponents.RegisterForJavaScript(type, identifier);
                }
            });
            return services;
        }
    }
}
