// Stand-in for MAUI hosting (MauiApp, MauiAppBuilder): the services are an ASP.NET Core
// WebApplicationBuilder's, because the web view is played by Kestrel with Blazor Server.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Hosting;

public interface IFontCollection
{
    IFontCollection AddFont(string filename, string? alias = null);
}

public sealed class MauiAppBuilder : IFontCollection
{
    internal MauiAppBuilder(WebApplicationBuilder web) => Web = web;

    internal WebApplicationBuilder Web { get; }

    public IServiceCollection Services => Web.Services;

    public IConfiguration Configuration => Web.Configuration;

    /// <summary>Font files are the native shell's; the page's CSS decides the fonts here.</summary>
    public IFontCollection AddFont(string filename, string? alias = null) => this;

    public MauiApp Build() => new(Web.Build());
}

public sealed class MauiApp
{
    internal MauiApp(WebApplication web) => Web = web;

    internal WebApplication Web { get; }

    public IServiceProvider Services => Web.Services;

    /// <summary>
    /// Settings (command line, environment, appsettings): Maui:Port (default 5080),
    /// Maui:DataFolder (Preferences and SecureStorage files) and Maui:Preferences:KEY=VALUE
    /// (written into Preferences at start).
    /// </summary>
    public static MauiAppBuilder CreateBuilder()
    {
        var web = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = Environment.GetCommandLineArgs().Skip(1).ToArray(),
            ContentRootPath = AppContext.BaseDirectory,
            ApplicationName = Microsoft.UI.Xaml.Application.Current?.GetType().Assembly.GetName().Name
        });
        web.WebHost.UseStaticWebAssets();
        web.WebHost.UseUrls($"http://127.0.0.1:{web.Configuration["Maui:Port"] ?? "5080"}");
        EssentialsFiles.Folder = web.Configuration["Maui:DataFolder"] ?? EssentialsFiles.Folder;
        foreach (var setting in web.Configuration.GetSection("Maui:Preferences").GetChildren())
            Preferences.Default.Set(setting.Key, setting.Value ?? string.Empty);
        return new MauiAppBuilder(web);
    }
}

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder) where TApp : Microsoft.Maui.Controls.Application
    {
        builder.Services.AddSingleton<TApp>();
        builder.Services.AddSingleton<Microsoft.Maui.Controls.Application>(sp => sp.GetRequiredService<TApp>());
        return builder;
    }

    public static MauiAppBuilder ConfigureFonts(this MauiAppBuilder builder, Action<IFontCollection> configure)
    {
        configure(builder);
        return builder;
    }
}
