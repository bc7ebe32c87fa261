using System.Net;
using Xunit;

namespace POS.Tests;

[Collection("Device")]
public class HostStartTests
{
    [Fact]
    public async Task The_program_start_serves_the_host_page_and_the_blazor_scripts()
    {
        var port = TestHost.FreePort();
        Environment.SetEnvironmentVariable("Maui__Port", port.ToString());
        Environment.SetEnvironmentVariable("Logging__LogLevel__Default", "Warning");
        var run = Task.Run(POS.Hybrid.WinUI.Program.Main);
        var address = $"http://127.0.0.1:{port}/";
        TestHost.WaitUntilAnswering(address);
        using var http = new HttpClient { BaseAddress = new Uri(address) };

        var hostPage = await http.GetStringAsync("login");
        var server = await http.GetAsync("_framework/blazor.server.js");
        var webView = await http.GetStringAsync("_framework/blazor.webview.js");
        Microsoft.UI.Xaml.Application.Current!.Exit();
        await run.WaitAsync(TimeSpan.FromSeconds(30));

        Assert.Contains("<div id=\"app\">", hostPage);
        Assert.Contains("_framework/blazor.webview.js", hostPage);
        Assert.Equal(HttpStatusCode.OK, server.StatusCode);
        Assert.Contains("POS.Hybrid.Components.Routes", webView);
    }
}
